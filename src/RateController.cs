/*
 * Shows a rate-the-app prompt with a localized message and button labels, falling back to built-in
 * English when a translation is missing or empty. Rating saves the "rated" flag, opens the store
 * page and closes the prompt; declining only closes it.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class RateController : MonoBehaviour
{
    public Text MessageText;
    public Button RateBtn;
    public Button CancelBtn;

    // Use this for initialization
    void Start()
    {
        RateBtn.onClick.AddListener(Rate);
        CancelBtn.onClick.AddListener(Dismiss);

        var rate_us = LeanLocalization.GetTranslationText("rate_us");
        if (string.IsNullOrEmpty(rate_us))
        {
            rate_us = "If you like X Drum, would you mind taking a moment to rate it?";
        }
        SetMessage(rate_us);

        var rate = LeanLocalization.GetTranslationText("rate");
        if (string.IsNullOrEmpty(rate))
        {
            rate = "Rate";
        }
        RateBtn.GetComponentInChildren<Text>().text = rate;

        var noThanks = LeanLocalization.GetTranslationText("no_thanks");
        if (string.IsNullOrEmpty(noThanks))
        {
            noThanks = "No, thanks";
        }
        CancelBtn.GetComponentInChildren<Text>().text = noThanks;
    }

    void Rate()
    {
        // The flag is written before the store page opens, so it is set even if the app goes to
        // the background right after.
        PlayerPrefs.SetInt("rated", 1);
        Application.OpenURL("http://play.google.com/store/apps/details?id=com.callavik.xdrum");
        Dismiss();
    }

    void Dismiss()
    {

        // The prompt is deactivated and then destroyed, so each instance is used once; showing the
        // prompt again needs a new instance.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    public void SetMessage(string msg)
    {
        MessageText.text = msg;
    }

}
