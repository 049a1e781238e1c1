// Stand-in for Lean Localization's LeanLocalizedText: shows its phrase's translation, or its
// fallback text when there is none, with its args put in place of {0}, {1}..., in the Text on
// the same GameObject.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
    public class LeanLocalizedText : MonoBehaviour
    {
        public string PhraseName;
        public string FallbackText;

        private readonly List<string> args = new List<string>();

        public void SetArg(string value, int index)
        {
            while (args.Count <= index)
            {
                args.Add(null);
            }
            args[index] = value;
            UpdateLocalization();
        }

        private void OnEnable()
        {
            UpdateLocalization();
        }

        private void Start()
        {
            UpdateLocalization();
        }

        private void UpdateLocalization()
        {
            string text = LeanLocalization.GetTranslationText(PhraseName) ?? FallbackText;
            Text target = GetComponent<Text>();
            if (text == null || target == null)
            {
                return;
            }
            for (int i = 0; i < args.Count; i++)
            {
                text = text.Replace("{" + i + "}", args[i]);
            }
            target.text = text;
        }
    }
}
