// Stand-in for Android.Net.Uri: an immutable URI reference parsed the way Android's Uri.parse does (without
// validation): scheme up to the first ':', "//authority", path, "?query", "#fragment".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.OS;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string uriString;
        private readonly int ssi;

        private Uri(string uriString)
        {
            // A null string throws ArgumentNullException here, where Android's Uri.parse throws
            // NullPointerException.
            this.uriString = uriString ?? throw new ArgumentNullException(nameof(uriString));
            ssi = uriString.IndexOf(':');
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public bool IsHierarchical => ssi == -1 || (uriString.Length > ssi + 1 && uriString[ssi + 1] == '/');

        public bool IsOpaque => !IsHierarchical;

        public string EncodedAuthority
        {
            get
            {
                if (!(uriString.Length > ssi + 2 && uriString[ssi + 1] == '/' && uriString[ssi + 2] == '/'))
                    return null;
                var end = ssi + 3;
                while (end < uriString.Length && "/\\?#".IndexOf(uriString[end]) < 0)
                    end++;
                return uriString.Substring(ssi + 3, end - ssi - 3);
            }
        }

        public string Host
        {
            get
            {
                var authority = EncodedAuthority;
                if (authority == null)
                    return null;
                var userInfoSeparator = authority.LastIndexOf('@');
                var portSeparator = authority.IndexOf(':', userInfoSeparator + 1);
                var host = portSeparator == -1 ? authority.Substring(userInfoSeparator + 1)
                    : authority.Substring(userInfoSeparator + 1, portSeparator - userInfoSeparator - 1);
                return Decode(host);
            }
        }

        public string EncodedPath
        {
            get
            {
                if (ssi > -1 && (ssi + 1 == uriString.Length || uriString[ssi + 1] != '/'))
                    return null;
                int pathStart;
                if (uriString.Length > ssi + 2 && uriString[ssi + 1] == '/' && uriString[ssi + 2] == '/')
                {
                    pathStart = ssi + 3;
                    while (pathStart < uriString.Length)
                    {
                        var c = uriString[pathStart];
                        if (c == '?' || c == '#')
                            return "";
                        if (c == '/' || c == '\\')
                            break;
                        pathStart++;
                    }
                }
                else
                    pathStart = ssi + 1;
                var pathEnd = pathStart;
                while (pathEnd < uriString.Length && uriString[pathEnd] != '?' && uriString[pathEnd] != '#')
                    pathEnd++;
                return uriString.Substring(pathStart, pathEnd - pathStart);
            }
        }

        public string Path => Decode(EncodedPath);

        public string EncodedQuery
        {
            get
            {
                var qsi = uriString.IndexOf('?', Math.Max(ssi, 0));
                if (qsi == -1)
                    return null;
                var fsi = uriString.IndexOf('#', Math.Max(ssi, 0));
                if (fsi == -1)
                    return uriString.Substring(qsi + 1);
                return fsi < qsi ? null : uriString.Substring(qsi + 1, fsi - qsi - 1);
            }
        }

        /// <summary>The first value of the query parameter, decoded with '+' as a space; "" when it has no value, null
        /// when absent. Throws for an opaque URI.</summary>
        public string GetQueryParameter(string key)
        {
            // Android throws UnsupportedOperationException here; this stub throws its base type
            // RuntimeException with the same message.
            if (IsOpaque)
                throw new Java.Lang.RuntimeException("This isn't a hierarchical URI.");
            // Android throws NullPointerException for a null key; this stub throws
            // ArgumentNullException.
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            var query = EncodedQuery;
            if (query == null)
                return null;
            var encodedKey = Encode(key);
            var start = 0;
            while (true)
            {
                var nextAmpersand = query.IndexOf('&', start);
                var end = nextAmpersand != -1 ? nextAmpersand : query.Length;
                var separator = query.IndexOf('=', start);
                if (separator > end || separator == -1)
                    separator = end;
                if (separator - start == encodedKey.Length && string.CompareOrdinal(query, start, encodedKey, 0, encodedKey.Length) == 0)
                    return separator == end ? "" : Decode(query.Substring(separator + 1, end - separator - 1), true);
                if (nextAmpersand == -1)
                    return null;
                start = nextAmpersand + 1;
            }
        }

        /// <summary>Percent-encodes all but letters, digits and "_-!.~'()*".</summary>
        private static string Encode(string s)
        {
            if (s == null)
                return null;
            var encoded = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                var c = (char)b;
                if (b < 0x80 && (char.IsAsciiLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0))
                    encoded.Append(c);
                else
                    encoded.Append('%').Append(b.ToString("X2"));
            }
            return encoded.ToString();
        }

        private static string Decode(string s, bool convertPlus = false)
        {
            if (s == null)
                return null;
            if (convertPlus)
                s = s.Replace('+', ' ');
            var bytes = new List<byte>();
            var text = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '%' && i + 2 < s.Length && IsHex(s[i + 1]) && IsHex(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                    continue;
                }
                if (bytes.Count > 0)
                {
                    text.Append(Encoding.UTF8.GetString(bytes.ToArray()));
                    bytes.Clear();
                }
                text.Append(s[i]);
            }
            if (bytes.Count > 0)
                text.Append(Encoding.UTF8.GetString(bytes.ToArray()));
            return text.ToString();
        }

        private static bool IsHex(char c) => char.IsAsciiHexDigit(c);

        public override bool Equals(object obj) => obj is Uri other && other.uriString == uriString;

        public override int GetHashCode() => uriString.GetHashCode();

        public override string ToString() => uriString;
    }
}
