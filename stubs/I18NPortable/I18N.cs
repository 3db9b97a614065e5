// Stand-in for the I18NPortable package (not served here): only what FentaRel calls.
// Locale files are resources named *.Locales.<locale>.txt, of `key = value` lines.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace I18NPortable
{
    public class PortableLanguage
    {
        public string Locale { get; set; }
    }

    public interface II18N
    {
        List<PortableLanguage> Languages { get; }
        PortableLanguage Language { get; set; }
        string this[string pKey] { get; }
        II18N SetFallbackLocale(string pLocale);
        II18N Init(Assembly pAssembly);
        string Translate(string pKey);
    }

    public class I18N : II18N
    {
        public static II18N Current { get; } = new I18N();

        private readonly Dictionary<string, Dictionary<string, string>> gTexts = new Dictionary<string, Dictionary<string, string>>();
        private string gFallbackLocale;

        public List<PortableLanguage> Languages { get; } = new List<PortableLanguage>();

        public PortableLanguage Language { get; set; }

        public string this[string pKey]
        {
            get { return Translate(pKey); }
        }

        public II18N SetFallbackLocale(string pLocale)
        {
            gFallbackLocale = pLocale;
            return this;
        }

        /// <summary>
        /// Loads every locale file embedded in pAssembly and starts in the fallback locale.
        /// </summary>
        public II18N Init(Assembly pAssembly)
        {
            gTexts.Clear();
            Languages.Clear();
            foreach (var vName in pAssembly.GetManifestResourceNames().Where(vName => vName.Contains(".Locales.") && vName.EndsWith(".txt")))
            {
                var vLocale = Path.GetExtension(Path.GetFileNameWithoutExtension(vName)).TrimStart('.');
                using (var vReader = new StreamReader(pAssembly.GetManifestResourceStream(vName)))
                {
                    gTexts[vLocale] = vReader.ReadToEnd().Split('\n')
                        .Select(vLine => vLine.Split(new[] { '=' }, 2))
                        .Where(vPair => vPair.Length == 2)
                        .ToDictionary(vPair => vPair[0].Trim(), vPair => vPair[1].Trim());
                }
                Languages.Add(new PortableLanguage { Locale = vLocale });
            }
            // Unlike the real I18NPortable Init, which picks the device's language when a locale
            // file exists for it and falls back only otherwise, this stub ignores the device's
            // culture.
            Language = Languages.FirstOrDefault(vLanguage => vLanguage.Locale == gFallbackLocale);
            return this;
        }

        /// <summary>
        /// The text of pKey in the current language, else the key itself.
        /// </summary>
        public string Translate(string pKey)
        {
            string vText;
            if (Language != null && gTexts[Language.Locale].TryGetValue(pKey, out vText))
            {
                return vText;
            }
            return pKey;
        }
    }

    public static class I18NExtensions
    {
        public static string Translate(this string pKey)
        {
            return I18N.Current.Translate(pKey);
        }
    }
}
