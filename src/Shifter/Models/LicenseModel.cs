namespace Shifter.Models
{
    /// <summary>
    /// A licence installed on the device, as read from its licence code. Dates are milliseconds
    /// since the Unix epoch; an EndDate of 0 means the licence does not expire.
    /// </summary>
    public class LicenseModel
    {
        public string LicenseName { get; set; }
        public string LicenseType { get; set; }
        public int Version { get; set; }
        public string Issuer { get; set; }
        public string LicensePermission { get; set; }
        public string LicenseCode { get; set; }
        public string Unit { get; set; }
        public long StartDate { get; set; }
        public long EndDate { get; set; }
        public string Desc { get; set; }
        public string SerialNumber { get; set; }
        public long InsertedAt { get; set; }
    }
}
