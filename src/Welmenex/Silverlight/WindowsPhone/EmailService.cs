using System;
using Microsoft.Phone.Tasks;

namespace Welmenex.Silverlight.WindowsPhone
{
	/// <summary>
	/// Helper to show the compose email task.
	/// </summary>
	public class EmailService
	{
		private readonly EmailComposeTask emailComposeTask;

		/// <summary>
		/// Gets or sets the email addressee.
		/// </summary>
		/// <value>The email addressee.</value>
		public string Addressee { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailService"/> class.
		/// </summary>
		public EmailService()
		{
            Addressee = "feedback@mail.example";
			emailComposeTask = new EmailComposeTask();
		}

		/// <summary>
		/// Shows the email compose task.
		/// </summary>
		/// <param name="subject">The subject.</param>
		/// <param name="body">The body.</param>
		public void ShowTask(string subject, string body)
		{			
			// Four blank lines keep the user's text apart from the diagnostics block appended
			// below it.
			body += Environment.NewLine;
			body += Environment.NewLine;
			body += Environment.NewLine;
			body += Environment.NewLine;
			// Reads the manifest, device properties and storage, so this can throw before the task
			// is shown.
			body += SystemInformation.Dump();

			emailComposeTask.To = Addressee;
			emailComposeTask.Subject = subject;
			emailComposeTask.Body = body;
			// Opens the system compose screen; the user still decides whether to send.
			emailComposeTask.Show();
		}
	}
}
