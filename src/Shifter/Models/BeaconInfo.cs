/*
 * A plain property bag for a beacon: its scalar settings are kept as strings, and four
 * string-keyed dictionaries hold URL, parameter and statistics values.
 */
using System.Collections.Generic;

namespace Shifter.Models;
public class BeaconInfo
{
	public string Operation { get; set; }
	public string TXValue { get; set; }
	public string LabelId { get; set; }
	public string AdvInterval { get; set; }
	public string Alias { get; set; }
	public IDictionary<string, string> Url { get; set; }
	public IDictionary<string, string> AccParams { get; set; }
	public IDictionary<string, string> AccStatistics { get; set; }
	public IDictionary<string, string> ActivityParams { get; set; }
}
