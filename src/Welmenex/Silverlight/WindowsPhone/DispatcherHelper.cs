/*
 * Queues work onto the UI thread's dispatcher, either at once or after a delay timed by a
 * DispatcherTimer. The delayed form first posts to the dispatcher and only then creates and starts
 * the timer, so the timer is always created on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Welmenex.Silverlight.WindowsPhone
{
    static class DispatcherHelper
    {
        internal static void BeginInvoke(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }

        internal static void BeginInvokeDelayed(int milliseconds, Action action)
        {
            // Values below 1 ms run the action on the first dispatcher pass, with no timer. For
            // 200, a timer fires about 200 ms after the posted work runs, stops itself and then
            // runs the action once.
            BeginInvoke(() =>
                            {
                                if (milliseconds < 1)
                                {
                                    action.Invoke();
                                    return;
                                }
                                DispatcherTimer timer = new DispatcherTimer()
                                                        {
                                                            Interval = TimeSpan.FromMilliseconds(milliseconds)
                                                        };
                                timer.Tick += (s, e) =>
                                              {
                                                  timer.Stop();
                                                  timer = null;
                                                  action.Invoke();
                                              };
                                timer.Start();
                            });
        }
    }
}
