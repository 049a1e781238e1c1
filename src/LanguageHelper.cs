/*
 * The device language as its two-letter ISO 639-1 code, for the servers' language parameter.
 * Both Chinese variants give "zh"; an unknown language gives "en".
 */
using UnityEngine;

namespace XDrum.Language
{
    public class LanguageHelper
    {
        /// <summary>
        /// Reads Application.systemLanguage on every call and maps it through one switch, so the
        /// class holds no state and calls need no order; each result is two lowercase letters.
        /// </summary>
        public static string Get2LetterISOCodeFromSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans: return "af";
                case SystemLanguage.Arabic: return "ar";
                case SystemLanguage.Basque: return "eu";
                case SystemLanguage.Belarusian: return "be";
                case SystemLanguage.Bulgarian: return "bg";
                case SystemLanguage.Catalan: return "ca";
                case SystemLanguage.Chinese: return "zh";
                case SystemLanguage.ChineseSimplified: return "zh";
                case SystemLanguage.ChineseTraditional: return "zh";
                case SystemLanguage.Czech: return "cs";
                case SystemLanguage.Danish: return "da";
                case SystemLanguage.Dutch: return "nl";
                // English is named even though the default also gives "en", so removing this case
                // would not change the result.
                case SystemLanguage.English: return "en";
                case SystemLanguage.Estonian: return "et";
                case SystemLanguage.Faroese: return "fo";
                case SystemLanguage.Finnish: return "fi";
                case SystemLanguage.French: return "fr";
                case SystemLanguage.German: return "de";
                case SystemLanguage.Greek: return "el";
                case SystemLanguage.Hebrew: return "he";
                case SystemLanguage.Hungarian: return "hu";
                case SystemLanguage.Icelandic: return "is";
                case SystemLanguage.Indonesian: return "id";
                case SystemLanguage.Italian: return "it";
                case SystemLanguage.Japanese: return "ja";
                case SystemLanguage.Korean: return "ko";
                case SystemLanguage.Latvian: return "lv";
                case SystemLanguage.Lithuanian: return "lt";
                // Norwegian gives "no", the general Norwegian code, rather than the Bokmål "nb" or
                // Nynorsk "nn" codes.
                case SystemLanguage.Norwegian: return "no";
                case SystemLanguage.Polish: return "pl";
                case SystemLanguage.Portuguese: return "pt";
                case SystemLanguage.Romanian: return "ro";
                case SystemLanguage.Russian: return "ru";
                // Serbo-Croatian maps to the single code "sh" rather than to a separate code for
                // each language.
                case SystemLanguage.SerboCroatian: return "sh";
                case SystemLanguage.Slovak: return "sk";
                case SystemLanguage.Slovenian: return "sl";
                case SystemLanguage.Spanish: return "es";
                case SystemLanguage.Swedish: return "sv";
                case SystemLanguage.Thai: return "th";
                case SystemLanguage.Turkish: return "tr";
                case SystemLanguage.Ukrainian: return "uk";
                case SystemLanguage.Vietnamese: return "vi";
                // SystemLanguage.Unknown and every value without a case above fall back to "en".
                // To serve a new language, add its case here, because nothing else maps the enum.
                // For example, a device set to a language missing from this list sends "en" as the
                // servers' language parameter.
                default: return "en";
            }
        }
    }
}
