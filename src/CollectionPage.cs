/*
 * Lists the collected songs each time the page is enabled, rebuilding the list from
 * SQLiteSingleton's collection. It creates one ItemView copy per song under Content and fills in
 * its Item. Built-in songs (preload_song 0) use songUrl directly as their path, while downloaded
 * ones are looked up in SONGS_FOLDER. The VIP and reward-ad flags come from songsPage, matched by
 * song name and author. Each Item gets this page as its callback, so updateItemView can remove it
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 收藏页面：显示时列出收藏的歌曲，取消收藏时移除该歌曲
/// </summary>
public class CollectionPage : MonoBehaviour, UpdateItemViewInterface
{
    public GameObject ItemView;
    public ScrollRect scrollRect;
    public ContentSizeFitter Content;
    //VIP 锁和视频广告标记从曲谱页面的配置表里查
    public SongsPage songsPage;

    void OnEnable()
    {
        CreatList(SQLiteSingleton.getInstance().GetSongInfoCollectList());
    }

    void CreatList(List<SongInfo> songInfos)
    {
        // Existing rows are destroyed first so that re-enabling the page does not duplicate them.
        // A normalized position of 1 scrolls back to the top.
        var items = Content.GetComponentsInChildren<Item>();
        foreach (var item in items)
            Destroy(item.gameObject);
        scrollRect.verticalNormalizedPosition = 1;
        foreach (var info in songInfos)
        {
            var itemObj = Instantiate(ItemView);
            itemObj.transform.SetParent(Content.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;
            // ItemView must have a child named "Text", or Find returns null and this line throws.
            itemObj.transform.Find("Text").GetComponent<Text>().text = info.songName;
            var item = itemObj.GetComponent<Item>();
            item.songName = info.songName;
            item.author_name = info.author_name;
            item.isShowCollectionIcon = true;
            if (info.preload_song == 0)
            {
                //内置歌曲的 key 就是 StreamingAsset 中的路径
                item.fileRelativePath = info.songUrl;
                item.isNotFromStreamingAsset = false;
            }
            else
            {
                //下载的歌曲以下载地址的文件名保存在 Songs/ 中
                item.fileRelativePath = SongsPage.SONGS_FOLDER + info.songUrl.Substring(info.songUrl.LastIndexOf('/') + 1);
                item.isNotFromStreamingAsset = true;
                item.urlload_song = info.songUrl;
            }
            item.preload_song = info.preload_song;
            item.reward_ad_song = songsPage.CheckCollectedSongIsVideoAd(info.songName, info.author_name);
            item.vip_song = songsPage.CheckCollectedSongIsLocked(info.songName, info.author_name);
            item.mFileType = Item.FILE_SONG;
            item.setUpdateItemViewInterface(this);
            itemObj.SetActive(true);
        }
        Content.SetLayoutVertical();
    }

    //取消收藏后移除该歌曲
    public void updateItemView(string songUrl)
    {
        foreach (var item in Content.GetComponentsInChildren<Item>())
        {
            // Both branches yield the song's original songUrl: fileRelativePath for built-in
            // songs, urlload_song for downloaded ones. Every matching row is removed, duplicates
            // included.
            string songUrlKey = item.preload_song == 0 ? item.fileRelativePath : item.urlload_song;
            if (songUrlKey == songUrl)
                Destroy(item.gameObject);
        }
        Content.SetLayoutVertical();
    }
}
