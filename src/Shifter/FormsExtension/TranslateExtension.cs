using ShifterApp.Translation;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Shifter.FormsExtension
{
    /// <summary>
    /// XAML markup extension that looks up Text as a translation key.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text
        {
            set;
            get;
        }

        public string Format
        {
            set;
            get;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key gives an empty string. The service provider is not used, so code may
            // pass null.
            if (Text == null)
                return "";
            // Format is added to the end of the translated text; when it is null, nothing is
            // added.
            return ResourceLoader.Instance[Text] + Format;
        }
    }
}
