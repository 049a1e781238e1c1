/*
 * Sets up a subscription panel that shows the localized monthly price. It hides the trial text,
 * the policy text and the restore button, and moves the price text and subscribe button down by
 * 100 and 120 units. Closing plays the hide animation, then deactivates and destroys the panel
 * after 0.45 s.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SubscribePanelController : MonoBehaviour
{
    public Button closeButton;
    public Button restoreButton;
    public LeanLocalizedText LocalPriceText;
    public Text PremiumText;
    public Text Try7DaysText;
    public GameObject PolicyText;
    public GameObject SubscribeBtn;

    // Use this for initialization
    void Start()
    {
        closeButton.onClick.AddListener(OnBackBtnClick);

        LocalPriceText.PhraseName = "one_month";
        LocalPriceText.FallbackText = "{0} PER MONTH";
        // The price from SubscribeController fills placeholder {0}, so it still appears through
        // the fallback when the "one_month" phrase is missing.
        LocalPriceText.SetArg(SubscribeController.mLocalizedPrice,0);

        Try7DaysText.gameObject.SetActive(false);
        PolicyText.gameObject.SetActive(false);
        restoreButton.gameObject.SetActive(false);

        var lpPosition = LocalPriceText.gameObject.transform.position;
        LocalPriceText.gameObject.transform.position = new Vector3(lpPosition.x, lpPosition.y - 100f, lpPosition.z);
        var btnPosition = SubscribeBtn.transform.position;
        SubscribeBtn.transform.position = new Vector3(btnPosition.x, btnPosition.y - 120f, btnPosition.z);
    }

    public void OpenTermsLink(string id, string text, int index)
    {
        Debug.Log("click link: " + index);

        //index 0:private link ; 1:terms link
        if (index == 0)
        {
            Application.OpenURL("http://www.vendor.example/privacy_xdrum.html");
        }
        else
        {
            Application.OpenURL("http://www.vendor.example/terms_xdrum.html");
        }
    }

    public void OnBackBtnClick()
    {
        GetComponent<Animator>().SetBool("Show", false);
        // The delay lets the hide animation play before the object is removed. Invoke finds
        // OnHideAnimationEnd by name, so renaming that method stops the panel from closing.
        Invoke("OnHideAnimationEnd", 0.45f);
    }

    public void OnHideAnimationEnd()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
