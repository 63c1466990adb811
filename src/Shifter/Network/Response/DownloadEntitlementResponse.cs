/*
 * A JSON response with a serial number under "sn" and a list of code strings under "codeList".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shifter.Network.Response
{
	public class DownloadEntitlementResponse
	{
		[JsonProperty(PropertyName = "sn")]
		public string SerialNumber { get; set; }

		[JsonProperty(PropertyName = "codeList")]
		public List<string> CodeList { get; set; }

	}
}
