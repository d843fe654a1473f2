/*
 * A UI text that shows keyString in the current language, as LanguageManager.FindValue gives it
 * (from the song-name table when isSongName is set). It shows it again whenever keyString changes
 * and, while enabled, whenever LanguageManager.Localize runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    public class LocalizationText : Text
    {
        public string keyString = "";
        public bool isSongName;

        string shownKey;

        void OnEnable()
        {
            SimpleSingleton<LanguageManager>.Instance.RegisterLocalize(Refresh, true);
            Refresh();
        }

        void OnDisable()
        {
            SimpleSingleton<LanguageManager>.Instance.RegisterLocalize(Refresh, false);
        }

        void LateUpdate()
        {
            if (keyString != shownKey)
                Refresh();
        }

        void Refresh()
        {
            shownKey = keyString;
            text = SimpleSingleton<LanguageManager>.Instance.FindValue(keyString, isSongName);
        }
    }
}
