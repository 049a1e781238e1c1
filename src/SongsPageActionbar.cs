/*
 * Switches the song page between four tabs: featured, hot, hot this month and collection. Each
 * handler shows its own panel and hides the other three. It paints the chosen tab's background
 * with FocusColor and the rest with NormalColor, and swaps the collection icon sprite. Start opens
 * the featured tab, so one panel is visible from the first frame.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 曲谱页面 标题操作
/// </summary>
public class SongsPageActionbar : MonoBehaviour
{
    /// <summary>
    /// The four panels below (feature, hot, hotMonth, collection) are shown one at a time by the
    /// handlers.
    /// </summary>
    public GameObject feature;
    public GameObject hot;
    public GameObject hotMonth;
    public GameObject collection;//收藏按钮 UI
    public Image collectionImage;//收藏按钮 UI icon
    public Sprite collectionSelectSprite;//收藏按钮 选择 icon
    public Sprite collectionUnSelectSprite;//收藏按钮没有选择 icon

    /// <summary>
    /// Only three tabs have a background; the collection tab shows its focus through
    /// collectionImage's sprite.
    /// </summary>
    public GameObject featureBg;
    public GameObject hotMonthBg;

    public GameObject hotBg;

    public Color FocusColor;
    public Color NormalColor;

    // Start is called before the first frame update
    void Start()
    {
        OnFeature();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnFeature()
    {
        // Only feature and hot are checked for null; the handlers still use the other fields, so
        // all of them must be assigned.
        if (feature != null && hot != null)
        {
            hot.SetActive(false);
            hotMonth.SetActive(false);
            feature.SetActive(true);
            collection.SetActive(false);
            featureBg.transform.GetComponent<Image>().color = FocusColor;
            hotBg.transform.GetComponent<Image>().color = NormalColor;
            hotMonthBg.transform.GetComponent<Image>().color = NormalColor;
            // Leaving the collection tab always resets its icon to the unselected sprite.
            collectionImage.sprite = collectionUnSelectSprite;
        }
    }

    public void OnHotMonth()
    {
        if (feature != null && hot != null)
        {
            hotMonth.SetActive(true);
            hot.SetActive(false);
            feature.SetActive(false);
            collection.SetActive(false);
            hotMonthBg.transform.GetComponent<Image>().color = FocusColor;
            hotBg.transform.GetComponent<Image>().color = NormalColor;
            featureBg.transform.GetComponent<Image>().color = NormalColor;
            collectionImage.sprite = collectionUnSelectSprite;
        }
    }
    public void OnHot()
    {
        if (feature != null && hot != null)
        {
            hot.SetActive(true);
            hotMonth.SetActive(false);
            feature.SetActive(false);
            collection.SetActive(false);
            featureBg.transform.GetComponent<Image>().color = NormalColor;
            hotMonthBg.transform.GetComponent<Image>().color = NormalColor;
            hotBg.transform.GetComponent<Image>().color = FocusColor;
            collectionImage.sprite = collectionUnSelectSprite;

        }
    }

    public void onCollection()
    {
        if (feature != null && hot != null)
        {
            collection.SetActive(true);
            hot.SetActive(false);
            hotMonth.SetActive(false);
            feature.SetActive(false);
            featureBg.transform.GetComponent<Image>().color = NormalColor;
            hotMonthBg.transform.GetComponent<Image>().color = NormalColor;
            hotBg.transform.GetComponent<Image>().color = NormalColor;
            // This is the only handler that sets the selected sprite, and every other handler
            // clears it.
            collectionImage.sprite = collectionSelectSprite;
        }
    }
}
