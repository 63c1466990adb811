using System.IO;

namespace Shifter.Models
{
	/// <summary>
	/// A single e-mail attachment whose content is provided as a stream.
	/// </summary>
	public class EmailAttachment
	{
		/// <summary>
		/// Gets or sets the name of the file.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Gets or sets the type of the content.
		/// </summary>
		public string ContentType { get; set; }

		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		public Stream Content { get; set; }
	}
}
