/*
 * Shows an endlessly scrolling list of popular songs fetched page by page from a web service.
 * Start creates the local song folder and requests page 1. Reaching the bottom of the scrollbar
 * requests the next page, or the same page again if the previous request failed. DownloadSongsList
 * parses the JSON reply into the WalkBandHotData classes, and on code 200 CreatList adds one Item
 * per song under Content with its title, local file path and download URL. isDownloading blocks
 * overlapping requests. lastTimeLoadSuccess stays false from the start of a request until it
 * succeeds, which lets OnEnable retry an interrupted or failed page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;
using System.IO;
using System.Text;
using UnityEngine.UI;
using Lean.Localization;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using XDrum.Language;

#region json data format
/// <summary>
/// JsonUtility fills public fields by name, so these field names must match the reply's keys; the
/// song list sits two levels deep as data.data.
/// </summary>
[Serializable]
public class WalkBandHotData
{
    public int code;
    public HottestHistoryData data;
}

[Serializable]
public class HottestHistoryData
{
    public List<HottestData> data;
}
[Serializable]
public class HottestData
{
    public string commenterSns;
    public string likecount;
    public string desc;
    public string u_type;
    public string commcount;
    public string regtype;
    public string playcount;
    public string sns_id;
    public string type;
    public string commend;
    public string p_path;
    public string id;
    public string user_name;
    public string name;
    public string pic_name;
    public string commenter;
    public string putime;
    public string user_id;
    public string comment;
    public string user_pic;
    public string commenterUrl;
}
#endregion json data format

public class HottestHistoryPage : MonoBehaviour
{
    public GameObject ItemView;
    public ScrollRect scrollRect;
    /// <summary>
    /// Sent unchanged as the type query parameter of every list request.
    /// </summary>
    public int TypeHot;
    public Scrollbar scrollbar;
    public ContentSizeFitter Content;
    public const string SONGS_FOLDER = "Songs/";
    string URL_LIST_HOTTEST = "http://hotlist.example/walkband/get_hot?";
    string URL_SONG_HOTTEST = "http://songfiles.example/";

    int currentPage = 1;
    /// <summary>
    /// The page size is fixed at 15. For example, TypeHot 1, a system language code of EN and page
    /// 2 give the query type=1&amp;language=en&amp;pn=2&amp;ps=15.
    /// </summary>
    string BuildUrl(int pageNumber)
    {
        string countrycode = LanguageHelper.Get2LetterISOCodeFromSystemLanguage().ToLower();
        return URL_LIST_HOTTEST + "type=" + TypeHot + "&language=" + countrycode + "&pn=" + pageNumber + "&ps=15";
    }
    bool isDownloading;
    bool lastTimeLoadSuccess;
    void Awake()
    {
        // Awake runs before the first OnEnable, so setting this true keeps enabling from starting
        // a request; Start issues the first one.
        lastTimeLoadSuccess = true;
    }
    // Start is called before the first frame update
    void Start()
    {
        scrollbar.onValueChanged.AddListener(ScrollChanged);
        string SONGS_FOLDER_PATH = Application.persistentDataPath + "/" + SONGS_FOLDER;
        if (!Directory.Exists(SONGS_FOLDER_PATH))
        {
            Directory.CreateDirectory(SONGS_FOLDER_PATH);
        }
        currentPage = 1;
        StartCoroutine(DownloadSongsList(BuildUrl(currentPage)));
    }
    private void OnEnable()
    {
        if (!lastTimeLoadSuccess)
        {
            Debug.Log("resume last time loading");
            StartCoroutine(DownloadSongsList(BuildUrl(currentPage)));
        }
    }

    private void OnDisable()
    {
        dismissloadingAnimation();
        // A download stopped with the page is released here; OnEnable makes it again.
        if (isDownloading)
        {
            m_webRequest.Dispose();
        }
    }

    private void ScrollChanged(float arg0)
    {
        // A value of 0.001 or less counts as the bottom. The isDownloading check keeps scrolling
        // during a request from starting a second one.
        if (scrollbar.value <= 0.001f && !isDownloading)
        {
            Debug.Log("滚动到底部 ");
            // The page number advances only after a successful load, so a failed page is requested
            // again.
            if (lastTimeLoadSuccess)
            {
                currentPage++;
            }
            StartCoroutine(DownloadSongsList(BuildUrl(currentPage)));
        }
        else if (scrollbar.value >= 0.999f)
        {
            Debug.Log("滚动到顶部 ");
        }
    }

    void CreatList(List<HottestData> songData)
    {
        foreach (var hottest in songData)
        {
            GameObject itemObj = GameObject.Instantiate(ItemView);
            itemObj.transform.SetParent(Content.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;
            Item item = itemObj.GetComponent<Item>();
            item.isShowCollectionIcon = true;

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            // Kept because hottest.name is rewritten below and the fallback needs the value as
            // received.
            string plainName = hottest.name;
            try
            {
                // Decodes the name as URL-safe Base64: '-' and '_' become '+' and '/', and '='
                // padding brings the length to a multiple of 4, so a 10-character name gets '=='.
                // A remainder of 1 cannot be valid and makes FromBase64String throw.
                hottest.name = hottest.name.Replace("-", "+");
                hottest.name = hottest.name.Replace("_", "/");
                int mod4 = hottest.name.Length % 4;
                if (mod4 > 0)
                {
                    hottest.name += new string('=', 4 - mod4);
                }
                byte[] debase64 = System.Convert.FromBase64String(hottest.name);
                string name = encoding.GetString(debase64);
                item.songName = name;
                itemObj.transform.Find("Title").GetComponent<Text>().text = name;

                // The song is saved under the last segment of p_path, so a/b/song.mid becomes
                // Songs/song.mid; ToFileName still replaces any backslashes.
                int index = hottest.p_path.LastIndexOf("/", StringComparison.OrdinalIgnoreCase);
                if (index != -1)
                {
                    string rightfilepath = ToFileName(hottest.p_path.Substring(index + 1));
                    item.fileRelativePath = SONGS_FOLDER + rightfilepath;
                }
                else
                {
                    item.fileRelativePath = SONGS_FOLDER + ToFileName(name) + ".mid";
                }
                Debug.Log("save song name is: " + item.fileRelativePath);

            }
            catch (Exception e)
            {
                // Any failure while decoding or building the path falls back to the raw name for
                // the title and for a .mid file name.
                Debug.LogWarning("Exception " + e);
                Debug.LogWarning("hottest.name=" + hottest.name);
                item.songName = plainName;
                itemObj.transform.Find("Title").GetComponent<Text>().text = plainName;
                item.fileRelativePath = SONGS_FOLDER + ToFileName(plainName) + ".mid";
            }

            itemObj.transform.Find("AuthorName").GetComponent<LeanLocalizedText>().SetArg(hottest.user_name, 0);
            // The author name is read back from the Text component after SetArg, so it holds
            // whatever that label shows rather than the bare user_name.
            item.author_name = itemObj.transform.Find("AuthorName").GetComponent<Text>().text;
            item.urlload_song = URL_SONG_HOTTEST + hottest.p_path;
            item.isNotFromStreamingAsset = true;
            item.preload_song = 1;
            item.vip_song = false;
            item.mFileType = Item.FILE_SONG;
            item.reward_ad_song = true;
            itemObj.SetActive(true);
        }

        // Forces the vertical layout now; on later pages ScrollToNextPage then moves the view a
        // short way down.
        Content.SetLayoutVertical();
        if (currentPage > 1)
        {
            StartCoroutine(ScrollToNextPage());
        }
    }

    private static string ToFileName(string name)
    {
        // Returns null unchanged; otherwise both slash kinds become '_' so the name stays a single
        // path segment.
        return name == null ? name : name.Replace('/', '_').Replace('\\', '_');
    }

    IEnumerator ScrollToNextPage()
    {
        // Waiting for the end of the frame lets the new items be laid out before the scroll
        // position is read.
        yield return new WaitForEndOfFrame();
        if (scrollRect.verticalNormalizedPosition > 0.02f)
        {
            // Moves 0.015 of the normalized range at 0.07 per second, about 0.21 seconds. It does
            // so only when the view is not already within 0.02 of the bottom.
            float length = 0.015f;
            float Speed = 0.07f;
            while (length > 0f)
            {
                float moveLength = Speed * Time.deltaTime;
                length -= moveLength;
                scrollRect.verticalNormalizedPosition -= moveLength;
                yield return null;
            }
        }
    }

    GameObject loadingAnimation;
    UnityWebRequest m_webRequest;
    public IEnumerator DownloadSongsList(string url)
    {
        // Cleared before the request and set again only on code 200, so an error, a bad reply or a
        // disabled page all leave the page marked for retry.
        lastTimeLoadSuccess = false;
        isDownloading = true;
        showloadingAnimation();
        Debug.LogWarning("DownloadSongs= " + url);
        // The request is also held in m_webRequest so that OnDisable can reach it.
        using (UnityWebRequest webRequest = m_webRequest = UnityWebRequest.Get(url))
        {
            // UnityWebRequest.timeout is in seconds.
            webRequest.timeout = 30;
            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("DownloadSongs: Error: " + webRequest.error);
            }
            else if (this.isActiveAndEnabled)
            {
                // Items are built only if the page is still active and enabled when the reply
                // arrives.
                WalkBandHotData walkBandData;
                try
                {
                    walkBandData = JsonUtility.FromJson<WalkBandHotData>(webRequest.downloadHandler.text);
                }
                catch (Exception e)
                {
                    Debug.Log("DownloadSongs: Error: " + e.Message);
                    // An unparsable reply becomes an empty object with code 0, so it takes the
                    // error branch below.
                    walkBandData = new WalkBandHotData();
                }
                if (walkBandData.code == 200)
                {
                    HottestHistoryData hottestHistoryData = walkBandData.data;
                    int songCount = hottestHistoryData.data.Count;
                    CreatList(hottestHistoryData.data);
                    Debug.Log("Get Songs: " + songCount);
                    lastTimeLoadSuccess = true;
                }
                else
                {
                    Debug.Log("DownloadSongs: Error code: " + walkBandData.code);
                }
            }
            // Runs after both the error and success branches, reopening the bottom-scroll trigger
            // for the next request.
            isDownloading = false;
            dismissloadingAnimation();
        }
    }

    void showloadingAnimation()
    {
        if (loadingAnimation == null)
        {
            // The loadingAnimation child is looked up once and cached.
            loadingAnimation = transform.Find("loadingAnimation").gameObject;
        }
        loadingAnimation.SetActive(true);
    }
    void dismissloadingAnimation()
    {
        // The null check covers OnDisable running before any download has shown the animation.
        if (loadingAnimation != null && loadingAnimation.activeInHierarchy)
        {
            loadingAnimation.SetActive(false);
        }
    }
}
