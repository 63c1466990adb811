namespace Shifter.Models
{
	/// <summary>
	/// A stored settings row holding an ID and whether the user has accepted the terms.
	/// </summary>
	public class Settings
	{
        /// <summary>
        /// Gets or sets the I d.
        /// </summary>
        /// <value>The I d.</value>
		public int ID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:Shifter.Models.Settings"/>
        /// accepted terms.
        /// </summary>
        /// <value><c>true</c> if accepted terms; otherwise, <c>false</c>.</value>
		public bool AcceptedTerms { get; set; }
	}
}
