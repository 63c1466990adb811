namespace Shifter.Util
{
    /// <summary>
    /// The app's stored settings, kept in the platform preferences.
    /// </summary>
    public static class PreferenceManager
    {
        public static string GetString(string key, string defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public static void SetString(string key, string value)
        {
            if (value == null)
                Preferences.Remove(key);
            else
                Preferences.Set(key, value);
        }

        public static bool GetBoolean(string key, bool defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public static void SetBoolean(string key, bool value)
        {
            Preferences.Set(key, value);
        }
    }
}
