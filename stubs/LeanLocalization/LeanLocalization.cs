// Stand-in for Lean Localization's manager: phrases are looked up in its own phrase table,
// which is empty because no translations ship, so every lookup answers null.
using System.Collections.Generic;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        private static readonly Dictionary<string, string> phrases = new Dictionary<string, string>();

        public static string GetTranslationText(string phraseName)
        {
            string text;
            return phraseName != null && phrases.TryGetValue(phraseName, out text) ? text : null;
        }
    }
}
