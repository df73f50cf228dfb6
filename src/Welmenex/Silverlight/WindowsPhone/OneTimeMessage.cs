using System;
using System.IO;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;

namespace Welmenex.Silverlight.WindowsPhone
{
    internal static class OneTimeMessage
    {
        /// <summary>
        /// Shown ids are kept as one text file, each after a line break, and matched whole between
        /// line breaks.
        /// </summary>
        private const string Path = "OneTimeMessages.txt";

        public static void ShowToast(int delayMilliseconds, int visibleMilliseconds, string message)
        {
            // Uses the message text itself as its id, so changing the wording shows it again.
            ShowToast(delayMilliseconds, visibleMilliseconds, message, message);
        }

        public static void ShowToast(int delayMilliseconds, int visibleMilliseconds, string message, string id)
        {
            // The toast is built on the dispatcher after the delay; a failure to show returns
            // false so the id is not stored and the message can appear again later.
            DispatcherHelper.BeginInvokeDelayed(delayMilliseconds, () => Show(msg =>
            {
                try
                {
                    var toast = new ToastPrompt
                    {
                        Message = msg,
                        MillisecondsUntilHidden = visibleMilliseconds,
                        TextWrapping = System.Windows.TextWrapping.Wrap,
                    };
                    toast.Show();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }

            }, message, id));
        }

        public static void Show(Func<string, bool> messageHandler, string message, string id)
        {
            try
            {
                //Read already shown message IDs from isolated storage
                string contents;
                // OpenOrCreate lets the first run read an empty file instead of failing.
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                using (var stream = iso.OpenFile(Path, FileMode.OpenOrCreate, FileAccess.Read))
                using (var streamReader = new StreamReader(stream))
                    contents = streamReader.ReadToEnd();

                //Check if message ID has been shown before
                if (!(contents + "\r\n").Contains("\r\n" + id + "\r\n"))
                {
                    //Issue message handler for displaying the message
                    bool messageHandled = false;
                    if (messageHandler != null)
                        messageHandled = messageHandler(message);

                    //If the message has been handled, add the message ID to the list and save it to isolated storage
                    if (messageHandled)
                    {
                        // The id is only recorded after the handler reports success.
                        contents = contents + "\r\n" + id;

                        using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                        using (var stream = iso.OpenFile(Path, FileMode.Create, FileAccess.Write))
                        using (var streamWriter = new StreamWriter(stream))
                            streamWriter.Write(contents);
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
