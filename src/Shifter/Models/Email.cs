using System.Collections.Generic;

namespace Shifter.Models
{
	/// <summary>
	/// An outgoing e-mail with its recipients, CC list, subject, body and attachments.
	/// </summary>
	public class Email
	{
		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		public string Message { get; set; }
		/// <summary>
		/// Gets or sets the attachments.
		/// </summary>
		public List<EmailAttachment> Attachments { get; set; } 
		/// <summary>
		/// Gets or sets the recipients.
		/// </summary>
		public List<string> Recipients { get; set; }
		/// <summary>
		/// Gets or sets the recipients cc.
		/// </summary>
		public List<string> RecipientsCc { get; set; }
		/// <summary>
		/// Gets or sets the subject.
		/// </summary>
		public string Subject { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the message is HTML.
		/// </summary>
		public bool IsHTML { get; set; }
	}
}
