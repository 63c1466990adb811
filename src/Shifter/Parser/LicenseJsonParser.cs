/*
 * Turns a JSON response into a dictionary of license models keyed by license name, converting each
 * "codeList" entry through the common utility service and logging any failure instead of throwing.
 */
using Newtonsoft.Json.Linq;
using Shifter.DependencyInterface;
using Shifter.Models;
using ShifterApp.Helpers;

namespace Shifter.Parser;

public static class LicenseJsonParser
{
    public static Dictionary<string, LicenseModel> Parse(string responseString)
    {
        Dictionary<string, LicenseModel> licenseDict = new();
        try
        {
            var jObject = JObject.Parse(responseString);

            var serialNumber = (string)jObject["sn"];
            
            foreach (var item in (JArray)jObject["codeList"])
            {
                LicenseModel model = ServiceHelper.GetService<ICommonUtil>().ConvertUriToLicenseModel(item.ToString());
                string? key = model.LicenseName;
                // When two entries share a license name, the later one replaces the earlier.
                if (licenseDict.ContainsKey(key))
                {
                    licenseDict.Remove(key);
                }
                licenseDict.Add(key, model);
            }
        }
        catch (Exception ex)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("--------- Error Processing json content: " + ex.Message);
        }
        // After a failure this holds whatever entries were added before it, possibly none.
        return licenseDict;
    }
}
