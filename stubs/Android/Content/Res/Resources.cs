// Stand-in for Android.Content.Res.Resources: the app package's resources. The app carries them as an APK would:
// its assembly embeds AndroidManifest.xml and res/** (see ShifterApp.csproj), and its Resource class (made by aapt)
// gives each resource's id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private static Resources app;
        private readonly Assembly assembly;
        private readonly Dictionary<int, (string Type, string Name)> names = new Dictionary<int, (string, string)>();
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        private Resources(Assembly assembly)
        {
            this.assembly = assembly;
            var manifest = XDocument.Load(assembly.GetManifestResourceStream("AndroidManifest.xml"));
            PackageName = (string)manifest.Root.Attribute("package");

            var resource = assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0);
            foreach (var nested in resource?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                var type = nested.Name switch { "Attribute" => "attr", "Dimension" => "dimen", _ => char.ToLowerInvariant(nested.Name[0]) + nested.Name.Substring(1) };
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    names[(int)field.GetValue(null)] = (type, field.Name);
            }

            foreach (var values in assembly.GetManifestResourceNames().Where(n => n.StartsWith("res/values/") && n.EndsWith(".xml")))
                foreach (var s in XDocument.Load(assembly.GetManifestResourceStream(values)).Root.Elements("string"))
                    strings[(string)s.Attribute("name")] = Unescape(s.Value);
        }

        /// <summary>The resources of the app: the loaded assembly that embeds an AndroidManifest.xml.</summary>
        internal static Resources App => app ??= new Resources(
            AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains("AndroidManifest.xml"))
            ?? throw new InvalidOperationException("No loaded assembly embeds an AndroidManifest.xml"));

        internal string PackageName { get; }

        /// <summary>The id of "name", "type/name" or "package:type/name"; 0 when the package has no such resource.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var package = defPackage;
            var colon = name.IndexOf(':');
            if (colon >= 0)
            {
                package = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            if (package != null && package != PackageName)
                return 0;
            return names.FirstOrDefault(e => e.Value.Type == defType && e.Value.Name == name).Key;
        }

        public string GetString(int id)
        {
            var name = Name(id);
            if (name.Type != "string" || !strings.TryGetValue(name.Name, out var value))
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return value;
        }

        /// <summary>The string formatted as Java's String.format does with %s, %d, %f, %n$ and %%.</summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            var format = GetString(id);
            var next = 0;
            // Only an optional "n$" index and precision are read; width and flags are left in the
            // text, where Java's String.format honours them.
            return Regex.Replace(format, @"%(?:(\d+)\$)?(?:\.(\d+))?([sdf%n])", m =>
            {
                if (m.Groups[3].Value == "%")
                    return "%";
                if (m.Groups[3].Value == "n")
                    return "\n";
                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                // A missing argument prints "null" here; Java's String.format throws
                // MissingFormatArgumentException.
                var arg = formatArgs != null && index < formatArgs.Length ? formatArgs[index]?.ToString() : null;
                if (arg == null)
                    return "null";
                if (m.Groups[3].Value == "f" && double.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d))
                    return d.ToString("F" + (m.Groups[2].Success ? m.Groups[2].Value : "6"), System.Globalization.CultureInfo.InvariantCulture);
                return arg;
            });
        }

        /// <summary>A value as a layout gives it: "@string/x" becomes that string, other text stays.</summary>
        internal string Resolve(string value)
            => value != null && value.StartsWith("@string/") ? GetString(GetIdentifier(value.Substring(8), "string", null)) : value;

        /// <summary>The id a layout attribute "@+id/x" or "@id/x" names.</summary>
        internal int IdOf(string value) => GetIdentifier(value.Substring(value.IndexOf('/') + 1), "id", null);

        /// <summary>The layout file of a layout id.</summary>
        internal XDocument Layout(int id)
        {
            var name = Name(id);
            var stream = name.Type == "layout" ? assembly.GetManifestResourceStream("res/layout/" + name.Name + ".xml") : null;
            return stream == null ? throw new NotFoundException("Resource ID #0x" + id.ToString("x")) : XDocument.Load(stream);
        }

        private (string Type, string Name) Name(int id)
            => names.TryGetValue(id, out var name) ? name : throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));

        private static string Unescape(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                value = value.Substring(1, value.Length - 2);
            var text = new StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    text.Append(value[i] switch { 'n' => '\n', 't' => '\t', _ => value[i] });
                }
                else
                    text.Append(value[i]);
            }
            return text.ToString();
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(int color)
        {
            DefaultColor = color;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color.ToArgb());
    }
}
