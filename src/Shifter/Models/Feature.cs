/*
 * A JSON model that maps the keys "feature", "accessLevel" and "appName" to a feature's name,
 * integer access level and app name.
 */
using Newtonsoft.Json;

namespace Shifter.Models
{
	public class Feature
	{
        [JsonProperty(PropertyName = "feature")]
        public string FeatureName { get; set; }

        [JsonProperty(PropertyName = "accessLevel")]
        public int AccessLevel { get; set; }

        [JsonProperty(PropertyName = "appName")]
        public string AppName { get; set; }

	}
}
