namespace Shifter.Models
{
    /// <summary>
    /// One row of the auto-calibration summary: a category with its left and right values.
    /// </summary>
    public class SummaryDataModel
    {
        public string Category { get; set; }
        public string LeftData { get; set; }
        public string RightData { get; set; }

        public SummaryDataModel(string category)
        {
            Category = category;
        }
    }
}
