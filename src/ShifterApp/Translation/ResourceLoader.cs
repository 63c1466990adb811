using System.Globalization;
using System.Resources;

namespace ShifterApp.Translation
{
    /// <summary>
    /// Looks up the app's strings by key in the given culture. The last one constructed is the one
    /// Instance hands out.
    /// </summary>
    public class ResourceLoader
    {
        private readonly ResourceManager resourceManager;
        private readonly CultureInfo culture;

        public static ResourceLoader Instance { get; private set; }

        public ResourceLoader(ResourceManager resourceManager, CultureInfo culture)
        {
            this.resourceManager = resourceManager;
            this.culture = culture;
            Instance = this;
        }

        /// <summary>
        /// A key the resources do not hold gives null.
        /// </summary>
        public string this[string key] => resourceManager.GetString(key, culture);
    }
}
