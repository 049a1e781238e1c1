/*
 * Shows the song catalog as a scrolling list of items. Start reads a JSON array of songs from
 * Firebase Remote Config, choosing Chinese or English by system language and falling back to
 * SongsConfig.SongList. It wraps the array in an object and parses it, then CreatList builds one
 * row per entry. Each row's Item gets a bundled path or a download path and URL, based on the
 * entry's local flag. The parsed list stays in _songsList so the lock and video ad checks can look
 * songs up by name later.
 */
using System.Collections.Generic;
using System.IO;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wrapper with a single list field, because JsonUtility cannot parse a top-level JSON array.
/// </summary>
public class SongData<T>
{
    public List<T> list;
}

[System.Serializable]
public class Data
{
    public string name;
    /// <summary>
    /// 0 means the song ships under Loops in streaming assets; any other value means it lives in
    /// the persistent Songs folder and has a download URL.
    /// </summary>
    public int local;
    /// <summary>
    /// 1 marks a locked VIP song; 2 marks a song that plays after a rewarded video.
    /// </summary>
    public int vip;
    /// <summary>
    /// Any value other than 0 shows the row's NewTag.
    /// </summary>
    public int isNew;
}

public class SongsPage : MonoBehaviour
{
    public GameObject ItemView;
    public ScrollRect scrollRect;
    public ContentSizeFitter Content;

    public const string SONGS_FOLDER = "Songs/";
    //从字段里解析的结果
    private SongData<Data> _songsList;
    public static string URL_DOWNLOAD = "http://media.example/midi/";

    // Start is called before the first frame update
    void Start()
    {
        var dataSavePath = Application.persistentDataPath + "/" + SONGS_FOLDER;
        // Makes sure the download folder exists before any song is saved into it.
        if (!Directory.Exists(dataSavePath))
            Directory.CreateDirectory(dataSavePath);
        //从RemoteCofig中获取json字符串
        string value;
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            value = FirebaseRemoteConfig.GetValue("songs_list_cn").StringValue;
        }
        else
        {
            value = FirebaseRemoteConfig.GetValue("songs_list_en").StringValue;
        }
        if (string.IsNullOrEmpty(value)) value = SongsConfig.SongList;
        // A catalog of "[{...}]" becomes "{ "list": [{...}]}", which matches SongData's list
        // field.
        value = "{ \"list\": " + value + "}";
        _songsList = JsonUtility.FromJson<SongData<Data>>(value);
        CreatList(_songsList.list);
    }

    void CreatList(List<Data> songData)
    {
        var items = Content.GetComponentsInChildren<Item>();
        foreach (var item in items)
            Destroy(item.gameObject);
        scrollRect.verticalNormalizedPosition = 1;
        foreach (var data in songData)
        {
            var itemObj = Instantiate(ItemView);
            itemObj.transform.SetParent(Content.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;
            itemObj.transform.Find("Text").GetComponent<Text>().text = data.name;
            itemObj.transform.Find("NewTag").gameObject.SetActive(data.isNew != 0);
            var item = itemObj.GetComponent<Item>();
            item.songName = data.name;
            item.isShowCollectionIcon = true;
            if (data.local == 0)
            {
                // Bundled songs are placed under the last entry of SongsConfig's
                // SecondaryDirectorys.
                var songsDirectory = SongsConfig.Instance().SecondaryDirectorys[SongsConfig.Instance().SecondaryDirectorys.Length - 1];
                item.fileRelativePath = "Loops/" + songsDirectory + "/" + data.name + ".mid";
                item.isNotFromStreamingAsset = false;
            }
            else
            {
                item.fileRelativePath = SONGS_FOLDER + data.name + ".mid";
                item.isNotFromStreamingAsset = true;
                item.urlload_song = URL_DOWNLOAD + data.name + ".mid";
            }
            // The raw local flag is passed on as preload_song, so Item sees the same 0 or other
            // value.
            item.preload_song = data.local;
            //广告的处理是 vip=2 的才用广告 或者 android 26 及以上版本的 local=1 但是不是 vip=1 的

            item.reward_ad_song = RewardVideoSongController(data);

            item.vip_song = data.vip == 1;
            item.mFileType = Item.FILE_SONG;//0 类型 是 songs
            // Activated last, after the row's path and flags are set.
            itemObj.SetActive(true);
        }
        Content.SetLayoutVertical();
    }

    public bool CheckCollectedSongIsLocked(string songName, string author_name)
    {
        bool isLocked = false;
        // Any song with a non-empty author is treated as not locked and is not looked up in the
        // catalog.
        if (author_name != null && author_name.Length > 0)
        {
            return isLocked;
        }
        //如果  配置表 没有获取成功 则 返回 false
        if (_songsList == null || _songsList.list.Count == 0)
        {
            return isLocked;
        }
        // The first entry with a matching name decides; a name not in the catalog counts as
        // unlocked.
        foreach (var data in _songsList.list)
        {
            if (data.name.Equals(songName))
            {
                isLocked = data.vip == 1;
                break;
            }
        }
        return isLocked;
    }

    public bool CheckCollectedSongIsVideoAd(string songName, string author_name)
    {
        bool isVideoAd = false;
        // Here a non-empty author means the opposite: the song always needs a video ad.
        if (author_name != null && author_name.Length > 0)
        {
            isVideoAd = true;
            return isVideoAd;
        }
        //如果  配置表 没有获取成功 则 返回 false
        if (_songsList == null || _songsList.list.Count == 0)
        {
            return isVideoAd;
        }
        foreach (var data in _songsList.list)
        {
            if (data.name.Equals(songName))
            {
                isVideoAd = RewardVideoSongController(data);
                break;
            }
        }
        return isVideoAd;

    }

    /// <summary>
    /// On SDK 26 or later, vip 2 needs an ad, and so does a downloadable song that is not VIP. On
    /// SDK 28 with vip 0 and local 1 the result is true; on SDK 25 the same entry gives false. A
    /// VIP entry with vip 1 never gets an ad.
    /// </summary>
    public static bool RewardVideoSongController(Data data)
    {   
        if(GetSDKInt() >= 26) //安卓 8.0 以上
        {
            return data.vip == 2 || ((data.local == 1) && (data.vip != 1));
        }
        else
        {
            return data.vip == 2;
        }

    }

    private static int GetSDKInt()
    {
        // Reads Build.VERSION.SDK_INT through the Android Java bridge and disposes the class
        // handle afterwards.
        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            return version.GetStatic<int>("SDK_INT");
    }

}
