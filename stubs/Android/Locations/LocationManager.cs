// Stand-in for android.location.LocationManager (Android.Locations.LocationManager): which location providers are on,
// from the phone's settings: "location": { "gps": true, "network": false } (no "location" section: all on).
using System.Text.Json.Nodes;
using Android.Content;
using Android.Runtime;

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        private LocationManager()
        {
        }

        public static LocationManager FromContext(Context context)
        {
            return new LocationManager();
        }

        public bool IsProviderEnabled(string provider)
        {
            if (PhoneHost.Settings["location"] is not JsonObject location)
                return true;
            return location[provider] is JsonNode enabled && (bool)enabled;
        }
    }
}
