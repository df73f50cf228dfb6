// Stand-in for the runtime's UI thread (System.Windows.Threading): one thread runs the queued work
// in order, timers tick there, and an exception that escapes goes to Application.UnhandledException.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>Called with the exception when the app ends on one that was left unhandled.</summary>
        internal static Action<Exception> Ended;

        private readonly Queue<Action> queue = new Queue<Action>();
        private bool busy = true;
        private bool stopped;
        private TaskCompletionSource<MessageBoxResult> box;
        private readonly Thread thread;

        internal Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        /// <summary>
        /// Returns nothing, where Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                Action work;
                lock (queue)
                {
                    while (queue.Count == 0 && !stopped)
                    {
                        busy = false;
                        Monitor.PulseAll(queue);
                        Monitor.Wait(queue);
                    }
                    if (stopped)
                        return;
                    busy = true;
                    work = queue.Dequeue();
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    if (Application.Current == null || !Application.Current.Report(e))
                    {
                        Ended?.Invoke(e);
                        Stop();
                    }
                }
            }
        }

        internal void Stop()
        {
            lock (queue)
            {
                stopped = true;
                busy = false;
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>Waits until the queue is empty, a message box waits for its answer, or the app ended.</summary>
        internal void WaitIdle()
        {
            lock (queue)
                while ((busy || queue.Count > 0) && box == null && !stopped)
                    Monitor.Wait(queue);
        }

        internal bool Asking
        {
            get { lock (queue) return box != null; }
        }

        internal MessageBoxResult Ask()
        {
            var question = new TaskCompletionSource<MessageBoxResult>();
            lock (queue)
            {
                box = question;
                Monitor.PulseAll(queue);
            }
            return question.Task.Result;
        }

        internal void Answer(MessageBoxResult result)
        {
            TaskCompletionSource<MessageBoxResult> question;
            lock (queue)
            {
                question = box;
                box = null;
            }
            question.SetResult(result);
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;
        private Timer timer;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        /// <summary>
        /// Calling Start again makes a new timer without disposing the old one; Tick handlers run
        /// on the UI thread, as with the runtime's timer.
        /// </summary>
        public void Start()
        {
            timer = new Timer(_ => dispatcher.BeginInvoke(() =>
            {
                if (timer != null)
                    Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
