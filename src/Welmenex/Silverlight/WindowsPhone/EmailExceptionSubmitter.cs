/*
 * Turns an exception into a message on screen and, if the user agrees, an email draft that
 * contains the exception text. HandleException decides right away whether the exception counts as
 * handled and returns that to the caller, while every dialog is queued on the UI dispatcher and
 * shown later. The app can replace the static texts and the per-type dictionary before any error
 * occurs, as the app's static constructor does for the subject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using Microsoft.Phone.Tasks;
using TaskResult = Microsoft.Phone.Tasks.TaskResult;

namespace Welmenex.Silverlight.WindowsPhone
{
    public static class EmailExceptionSubmitter
    {
        /// <summary>
        /// Sets a default for every text. The dictionary starts empty, so no exception type has its
        /// own message until one is added.
        /// </summary>
        static EmailExceptionSubmitter()
        {
            MessageBoxCaption = "Oops!";
            PlatformErrorText = "One of those ugly platform errors occured. Please reboot your phone and open the app again. If this error doesn't disappear, please uninstall and reinstall the app (it's free).";
            QuestionSendEmail = "An error occured. Would you like to send an email with error infos so this can be fixed?\r\n";
            EmailBodyPrefix = "Please describe what you did right before the error occured. Provide as much information as you can.";
            EmailSubject = "App Error";
            ExceptionSpecificTexts = new Dictionary<Type, string>();
        }

        public static string MessageBoxCaption { get; set; }
        public static string PlatformErrorText { get; set; }
        public static string QuestionSendEmail { get; set; }
        public static string EmailBodyPrefix { get; set; }
        public static string EmailSubject { get; set; }

        /// <summary>
        /// Looked up by the exception's exact runtime type, so a derived type does not match an
        /// entry made for its base class.
        /// </summary>
        public static Dictionary<Type, string> ExceptionSpecificTexts { get; set; }

        /// <summary>
        /// Returns true for every exception except OutOfMemoryException. The result is fixed before
        /// any dialog appears.
        /// </summary>
        public static bool HandleException(Exception exception)
        {
            // A ReflectionTypeLoadException is reported as handled and shows nothing at all.
            if (exception is ReflectionTypeLoadException)
            {
                return true;
            }
            // Computed before the work is queued, so the return value does not wait for the
            // dialogs.
            bool memoryFull = exception is OutOfMemoryException;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                          {
                                                              // Any failure while showing the dialogs or the email
                                                              // task is swallowed here, so reporting cannot raise
                                                              // a second error from this code.
                                                              try
                                                              {
                                                                  if (ExceptionSpecificTexts.ContainsKey(exception.GetType()))
                                                                  {
                                                                      MessageBox.Show(ExceptionSpecificTexts[exception.GetType()], MessageBoxCaption, MessageBoxButton.OK);
                                                                  }
                                                                  else
                                                                  {
                                                                      string exceptionText = exception.ToString();
                                                                      // The library check is a text search over the whole
                                                                      // exception string, stack trace included. Only a
                                                                      // null reference whose text names one of the three
                                                                      // listed libraries is dropped without a message.
                                                                      if (!(exception is NullReferenceException) ||
                                                                          !(exceptionText.Contains("Coding4Fun.Phone") || exceptionText.Contains("Clarity.Phone") || exceptionText.Contains("Microsoft.Advertising.Mobile")))
                                                                          // don't send NullReference which seems to be an ADRotator, Coding4Fun or Clarity error
                                                                      {
                                                                          // Missing-method and type-load errors get the fixed
                                                                          // platform text, with no offer to send an email.
                                                                          if (exception is MissingMethodException || exception is TypeLoadException)
                                                                          {
                                                                              MessageBox.Show(PlatformErrorText, MessageBoxCaption, MessageBoxButton.OK);
                                                                          }
                                                                          else
                                                                          {
                                                                              MessageBoxResult answer = MessageBox.Show(QuestionSendEmail, MessageBoxCaption,
                                                                                                                   MessageBoxButton.OKCancel);
                                                                              // Only OK on this question opens the email draft;
                                                                              // Cancel ends the handling here.
                                                                              if (answer == MessageBoxResult.OK)
                                                                              {
                                                                                  StringBuilder bodySb = new StringBuilder();
                                                                                  bodySb.AppendLine(EmailBodyPrefix);
                                                                                  // The body becomes the prefix line, then a line with
                                                                                  // three dots, then two blank lines, then the full
                                                                                  // exception text with its stack trace.
                                                                                  bodySb.AppendLine("..." + Environment.NewLine + Environment.NewLine);
                                                                                  bodySb.Append(exceptionText);

                                                                                  new EmailService().ShowTask(EmailSubject, bodySb.ToString());
                                                                              }
                                                                          }
                                                                      }
                                                                  }
                                                              }
                                                              catch
                                                              {
                                                              }
                                                          });
            return !memoryFull;
        }
    }
}
