/*
 * Animates a loading indicator by swapping between two sprites every half second while the object
 * is enabled, and shows caller-supplied text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour
{
    public Image mImage;
    public Text mText;
    public Sprite mLoadImage1;
    public Sprite mLoadImage2;

    private bool mIndex;
    private bool mRefresh;

    IEnumerator RefreshCourtine()
    {
        while (mRefresh)
        {
            yield return new WaitForSeconds(0.5f);
            mIndex = !mIndex;
            mImage.sprite = mIndex ? mLoadImage2 : mLoadImage1;
        }
    }

    void OnEnable()
    {
        mRefresh = true;
        // Resetting mIndex on each enable means the first swap, 0.5 s later, always shows
        // mLoadImage2.
        mIndex = false;
        StartCoroutine(RefreshCourtine());
    }

    void OnDisable()
    {
        mRefresh = false;
    }

    public void SetText(string text)
    {
        mText.text = text;
    }
}
