/*
 * Represents one entry in a song, loop, recording or file-browser list and reacts to taps on it.
 * Start picks the lock badge, finds an optional load listener and hooks the item's Button to
 * OnItemClicked. OnItemClicked checks the lock and the AR drum kit, then dispatches on mFileType.
 * Depending on the type it loads a MIDI file, browses a directory, or fetches a remote song
 * through the DownloadSongs coroutine, sometimes after a rewarded ad. loadSongs notifies the
 * listener, hands the file to MidiPlayer, starts playback and closes the panel. OnEnable and
 * OnCollectSongToSQLiter read and toggle the stored collection state and best score through the
 * SQLite singleton, using one shared key rule.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using AudioSynthesis.Midi;
using UnityEngine.Android;
using System;
using Lean.Localization;
using System.Collections.Generic;
using Firebase.RemoteConfig;

/// <summary>
/// The HideInInspector fields are filled by the code that builds the list, for example
/// LoopsPage.CreatList. Start reads them, so they must be set before the item's first frame.
/// </summary>
public class Item : MonoBehaviour
{

    public LoopsPanel loopsPanel;

    public MidiPlayer MidiPlayer;

    public MenuController menuController;

    /// <summary>
    /// Path given to loadSongs. For remote songs it is also appended to
    /// Application.persistentDataPath to find the cached copy. A .mid ending, in any case, marks a
    /// MIDI file in OnItemClicked.
    /// </summary>
    [HideInInspector]
    public string fileRelativePath;
    /// <summary>
    /// 0 means the song is already local and is keyed by fileRelativePath. Any other value means it
    /// is fetched from urlload_song and keyed by that URL in the database.
    /// </summary>
    [HideInInspector]
    public int preload_song;
    /// <summary>
    /// When set for a non-VIP user, a song not yet downloaded is fetched only after a rewarded ad
    /// pays out. The flag is cleared once the reward is granted.
    /// </summary>
    [HideInInspector]
    public bool reward_ad_song;
    [HideInInspector]
    public string urlload_song;
    [HideInInspector]
    public bool vip_song;

    /// <summary>
    /// Values of mFileType; each selects one branch of the switch in OnItemClicked.
    /// </summary>
    public const int FILE_SONG = 0;
    public const int FILE_LOOP = 1;
    public const int FILE_RECORD = 2;
    public const int FILE_FILESYSTEM = 3;

    //一个Item只可以表示一首歌
    [HideInInspector]
    public int mFileType;       //识别type
    [HideInInspector]
    public int fileViewPosition;        //界面位置，用于标记当前是根页面还是子页面

    public Image playOrCollection;      //播放与收藏按钮
    public Sprite playIcon;             //播放icon
    public Sprite collectIcon;          //收藏icon
    public Sprite collectedIcon;        //已收藏icon

    [HideInInspector]
    public bool isNotFromStreamingAsset;    //是否不是在StreamingAsset中

    [HideInInspector]
    public bool isShowCollectionIcon;      //是否是显示收藏图标，如果显示收藏图标就是矿建音乐界面，如果显示收藏按钮就是设置界面

    //以下为给收藏按钮的数据
    [HideInInspector]
    public string songName;
    [HideInInspector]
    public string author_name;
    /// <summary>
    /// Optional callback told the song key after un-collecting. It is set through
    /// setUpdateItemViewInterface.
    /// </summary>
    private UpdateItemViewInterface mUpdateItemViewInterface;

    public Image VipLockImage;
    public Sprite LockSprite;
    public Sprite VideoAdSprite;

    /// <summary>
    /// Notified just before any song loads. Start takes it from a BeatpadController object if one
    /// exists, and a ScoreModeMenuController on menuController replaces it.
    /// </summary>
    private IItemLoadListener mItemLoadListener;

    /// <summary>
    /// Created by ShowLoadingView and destroyed by DismissLoadingView; it is null while no loading
    /// view is shown.
    /// </summary>
    private GameObject loadingPanel;

    public interface IItemLoadListener
    {
        void OnBeforeLoadSong(Item item);
    }

    private void Start()
    {
        // Badge precedence: a locked MIDI shows the lock sprite. Otherwise a reward-ad song for a
        // non-VIP user shows the video sprite until its file exists in persistent storage. Every
        // other case hides the badge.
        if (VipController.IsMidiLocked(mFileType, fileRelativePath, vip_song))
        {
            VipLockImage.sprite = LockSprite;
            VipLockImage.gameObject.SetActive(true);
        }
        else if (reward_ad_song && !VipController.IsVip())
        {
            // Uses the same path as startLoadSongs, so a song downloaded earlier starts without
            // the video badge.
            if (!File.Exists(Application.persistentDataPath + "/" + fileRelativePath))
            {
                //没有下载过
                VipLockImage.sprite = VideoAdSprite;
                VipLockImage.gameObject.SetActive(true);
            }
            else
            {
                VipLockImage.gameObject.SetActive(false);
            }
        }
        else
        {
            VipLockImage.gameObject.SetActive(false);
        }

        //请在Beatpad界面使用BeatpadController获取beatPadController
        GameObject beatpadController = GameObject.Find("BeatpadController");
        if (beatpadController != null)
        {
            mItemLoadListener = beatpadController.GetComponent<BeatpadController>();
        }
        //请在付费项目使用付费项目ScoreModeMenuController
        ScoreModeMenuController scoreModeMenuController = menuController.GetComponent<ScoreModeMenuController>();
        if (scoreModeMenuController != null)
        {
            mItemLoadListener = scoreModeMenuController;
        }

        //监理点击事件
        transform.GetComponent<Button>().onClick.AddListener(OnItemClicked);

    }


    public void OnItemClicked()
    {
        Debug.Log("PATH 1: " + fileRelativePath);
        // A locked item only opens the subscribe panel and loads nothing.
        if (VipController.IsMidiLocked(mFileType, fileRelativePath, vip_song))
        {
            menuController.ShowSubscribePanel();
            return;
        }
        // For MIDI paths in the ARMode scene, playback is refused while the drum kit object is
        // inactive. Elsewhere, current playback is stopped and menuController is registered as a
        // MidiPlayer callback before the new file loads.
        if(fileRelativePath.EndsWith(".mid",StringComparison.OrdinalIgnoreCase)){
            if(SceneManager.GetActiveScene().name == "ARMode" && !MidiPlayer.drumkitController.gameObject.activeInHierarchy){
                Debug.LogWarning("Doesn't detect Drum kit!");
                string translatedValue = LeanLocalization.GetTranslationText("ar_alert_content");
                // Falls back to fixed English text when the key has no translation; the same
                // pattern recurs for every alert below.
                if(String.IsNullOrEmpty(translatedValue)){
                    translatedValue = "Drum kit is not ready! Please find a floor and project a drum kit on it.";
                }
                if(menuController != null){
                    menuController.ShowAlertDialog(translatedValue);
                }
                return;
            }
            else{
                if(MidiPlayer.IsPlaying()){
                    MidiPlayer.Stop();
                }
                if(menuController != null){
                    MidiPlayer.AddMidiPlayerCallBack(menuController);
                }
            }
        }

        Debug.Log("PATH 2: " + fileRelativePath);
        // Songs may need downloading first, so they go through startLoadSongs, while loops and
        // recordings load directly.
        switch (mFileType)
        {
            case FILE_SONG:
                {
                    startLoadSongs();
                }
                break;
            case FILE_LOOP:
                {
                    loadSongs(fileRelativePath);
                    break;
                }
            case FILE_RECORD:
                {
                    loadSongs(fileRelativePath);
                    break;
                }
            case FILE_FILESYSTEM:
                {
                    // In the file browser a .mid path is played. Any other path is opened as a
                    // directory: through loadLastDirectory when clicked from the root view
                    // (fileViewPosition 0), otherwise through loadDirectory.
                    if(fileRelativePath.EndsWith(".mid",StringComparison.OrdinalIgnoreCase)){
                        loadSongs(fileRelativePath);
                    }
                    else if (fileViewPosition == 0)
                    {
                        //是从根目录开始点击
                        loopsPanel.storagePage.loadLastDirectory(fileRelativePath);
                    }
                    else
                    {
                        loopsPanel.storagePage.loadDirectory(fileRelativePath);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Local songs (preload_song 0) and cached downloads go straight to loadSongs with the relative
    /// path. Otherwise a network is required. Reward-ad songs for non-VIP users also need a loaded
    /// rewarded ad whose callback reports success, and other remote songs download at once.
    /// </summary>
    private void startLoadSongs()
    {
        if(preload_song == 0){      //已经在内部存储
            loadSongs(fileRelativePath);
        }else{
            string songSavePath = Application.persistentDataPath + "/" + fileRelativePath;
            if(File.Exists(songSavePath)){      //已经下载到本地
                loadSongs(fileRelativePath);
            }else{                              //未下载到本地
                if(Application.internetReachability == NetworkReachability.NotReachable){       //没有网络
                    string translatedValue = LeanLocalization.GetTranslationText("NetWork_unavailable");
                    if(String.IsNullOrEmpty(translatedValue)){
                        translatedValue = "Sorry! Network is unavailable!";
                    }
                    if(menuController != null){
                        menuController.ShowAlertDialog(translatedValue);
                    }
                    return;
                }
                if(reward_ad_song && !VipController.IsVip()){      //观看视频下载
                    GameObject admobController = GameObject.Find("AdmobController");
                    // Without an AdmobController object, nothing happens and no alert is shown.
                    if (admobController != null)
                    {
                        mGoogleMobileAds = admobController.GetComponent<GoogleMobileAdsScript>();
                        if(mGoogleMobileAds.IsRewardAdLoaded()){
                            // Only a granted reward starts the download. It also clears
                            // reward_ad_song and hides the badge for this item instance, so a
                            // second tap after downloading skips the ad.
                            mGoogleMobileAds.ShowRewardAd((isReward) => {
                                if(isReward){
                                    VipLockImage.gameObject.SetActive(false);
                                    reward_ad_song = false;
                                    Debug.Log("downloading 1" + urlload_song);
                                    StartCoroutine(DownloadSongs(urlload_song,songSavePath));
                                }
                            });
                        }else{
                            string translatedValue = LeanLocalization.GetTranslationText("video_ad_unavailable");
                            if(String.IsNullOrEmpty(translatedValue)){
                                translatedValue = "Sorry! Video not availiable now. Please try again later.";
                            }
                            if(menuController != null){
                                menuController.ShowAlertDialog(translatedValue);
                            }
                        }
                    }
                }else{       //直接下载
                    Debug.LogWarning("downloading 2" + urlload_song);
                    StartCoroutine(DownloadSongs(urlload_song,songSavePath));
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the icon, collection state and score each time the item becomes active, so
    /// database changes made while it was hidden show up.
    /// </summary>
    private void OnEnable()
    {
        ReadSongDataFromDatabase();
    }

    private void ReadSongDataFromDatabase()
    {
        //只有在设置界面才显示最佳分数
        if (mShowScore || isShowCollectionIcon)
        {
            // Same key rule as OnCollectSongToSQLiter (local path or URL), so reading and
            // collecting address the same record.
            string songUrlKey = null;
            if (preload_song == 0)
            {
                Debug.Log("fileRelativePath==== " + fileRelativePath);
                songUrlKey = fileRelativePath;
            }
            else
            {
                songUrlKey = urlload_song;
            }

            SongInfo currentSongInfo = SQLiteSingleton.getInstance().GetSongInfo(songUrlKey);

            //如果支持收藏才去读取收藏状态。设置界面显示收藏状态，音乐界面在ScoreModeMenuController中处理
            if (isShowCollectionIcon)
            {
                // A missing record counts as not collected.
                if (currentSongInfo != null && currentSongInfo.isAlreadyCollected)
                {
                    playOrCollection.sprite = collectedIcon;
                    isCollected = true;
                }
                else
                {
                    playOrCollection.sprite = collectIcon;
                    isCollected = false;
                }
            }

            //如果支持显示分数才去读取分数
            if (mShowScore)
            {
                // A missing record shows three empty stars and a score of 0.
                if (currentSongInfo != null)
                {
                    UpdateStars(currentSongInfo.bestStars);
                    ScoreText.text = currentSongInfo.bestPoints.ToString();
                }
                else
                {
                    Star1.sprite = StarOffSprite;
                    Star2.sprite = StarOffSprite;
                    Star3.sprite = StarOffSprite;
                    ScoreText.text = 0.ToString();
                }
            }

        }
        // Outside the collection view the button shows the play icon; the collection branch above
        // only runs in that view, so the two never clash.
        if (!isShowCollectionIcon)
        {
            //非设置界面显示播放icon，设置界面显示收藏icon
            playOrCollection.sprite = playIcon;
        }
    }

    //现在设置界面不显示分数
    private bool isCollected = false;
    private GoogleMobileAdsScript mGoogleMobileAds;
    /// <summary>
    /// When true, OnEnable fills the star images and ScoreText from the stored best result.
    /// </summary>
    public bool mShowScore = false;
    private int _bestStarts;
    private int _bestScores;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    public Text ScoreText;
    public Sprite StarOnSprite;
    public Sprite StarHalfOnSprite;
    public Sprite StarOffSprite;
    /// <summary>
    /// Maps a star count given in half-star units onto three images, two units per full star. For
    /// example, 3 gives one full and one half star, and 5 gives two full and one half. Values of 6
    /// or more, and any negative value, reach default and show three full stars.
    /// </summary>
    private void UpdateStars(int stars)
    {
        switch (stars)
        {
            case 0:
                Star1.sprite = StarOffSprite;
                Star2.sprite = StarOffSprite;
                Star3.sprite = StarOffSprite;
                break;
            case 1:
                Star1.sprite = StarHalfOnSprite;
                Star2.sprite = StarOffSprite;
                Star3.sprite = StarOffSprite;
                break;
            case 2:
                Star1.sprite = StarOnSprite;
                Star2.sprite = StarOffSprite;
                Star3.sprite = StarOffSprite;
                break;
            case 3:
                Star1.sprite = StarOnSprite;
                Star2.sprite = StarHalfOnSprite;
                Star3.sprite = StarOffSprite;
                break;
            case 4:
                Star1.sprite = StarOnSprite;
                Star2.sprite = StarOnSprite;
                Star3.sprite = StarOffSprite;
                break;
            case 5:
                Star1.sprite = StarOnSprite;
                Star2.sprite = StarOnSprite;
                Star3.sprite = StarHalfOnSprite;
                break;
            default:
                Star1.sprite = StarOnSprite;
                Star2.sprite = StarOnSprite;
                Star3.sprite = StarOnSprite;
                break;
        }
    }

    /// <summary>
    /// Shows the loading view and sends a GET to url with a 30-second timeout, then hides the view
    /// when the request ends. Errors are only logged. On success the bytes are written to path and
    /// played, but only if this item is still active and enabled; otherwise the data is dropped.
    /// </summary>
    public IEnumerator DownloadSongs(string url, string path){
        ShowLoadingView();
        // The using block disposes the request once the coroutine leaves it, after the data has
        // been used.
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {

            webRequest.timeout = 30;// 超时 30 秒

            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            DismissLoadingView();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("DownloadSongs: Error: " + webRequest.error);
            }
            else
            {
                if (isActiveAndEnabled)
                {
                    File.WriteAllBytes(path, webRequest.downloadHandler.data);
                    // Passes the full persistent path here, whereas startLoadSongs passes the
                    // relative path for an already cached file.
                    loadSongs(path);
                }
            }
        }
    }

    /// <summary>
    /// The listener runs first so it sees the state before MidiPlayer changes.
    /// isNotFromStreamingAsset tells the resource whether path is on external storage. Play gets
    /// true only in ScoreScene, and the loops panel is closed afterwards if one is assigned.
    /// </summary>
    private void loadSongs(string path)
    {
        if(mItemLoadListener != null){
            mItemLoadListener.OnBeforeLoadSong(this);
        }
        StreamingAssetResouce resouce = new StreamingAssetResouce();
        resouce.relativePath = path;
        resouce.isFromExternalStorage = isNotFromStreamingAsset;
        MidiPlayer.LoadMidi(new MidiFile(resouce));
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "ScoreScene")
        {
            MidiPlayer.Play(true);
        }
        else
        {
            MidiPlayer.Play(false);
        }
        if (loopsPanel != null)
        {
            loopsPanel.OnBackBtnClick();
        }
    }

    /// <summary>
    /// Instantiates the Loading prefab from Resources under the object named Canvas. If either is
    /// missing, nothing is shown and loadingPanel is left unchanged. The prefab must carry a
    /// ProgressBarController.
    /// </summary>
    private void ShowLoadingView(){
        GameObject theLoadingPrefab = (GameObject)Resources.Load("Loading");
        GameObject canvas = GameObject.Find("Canvas");
        if(theLoadingPrefab != null && canvas != null){
            loadingPanel = Instantiate(theLoadingPrefab,canvas.transform);
            loadingPanel.SetActive(true);
            string translatedValue = LeanLocalization.GetTranslationText("Downloading");
            if(String.IsNullOrEmpty(translatedValue)){
                translatedValue = "Download...";
            }
            loadingPanel.GetComponent<ProgressBarController>().SetText(translatedValue);
        }
    }

    /// <summary>
    /// Does nothing when no view is shown; clearing the field makes a second call a no-op.
    /// </summary>
    private void DismissLoadingView(){
        if(loadingPanel != null){
            loadingPanel.SetActive(false);
            Destroy(loadingPanel);
            loadingPanel = null;
        }
    }

    /// <summary>
    /// Outside the collection view this button acts as play and forwards to OnItemClicked.
    /// Otherwise it toggles collection. Un-collecting clears the stored flag and notifies
    /// mUpdateItemViewInterface with the key. Collecting saves this item's name, author, key and
    /// preload_song with the flag set.
    /// </summary>
    public void OnCollectSongToSQLiter()
    {
        if (!isShowCollectionIcon)
        {
            OnItemClicked();
            return;
        }

        string songUrlKey = null;
        if (preload_song == 0)
        {
            Debug.Log("fileRelativePath==== " + fileRelativePath);
            songUrlKey = fileRelativePath;
        }
        else
        {
            songUrlKey = urlload_song;
        }

        //取消收藏
        if (isCollected)
        {
            SQLiteSingleton.getInstance().UpdateSongCollectState(songUrlKey, false);
            playOrCollection.sprite = collectIcon;
            Debug.Log("取消收藏歌曲songName==== " + songName + "   urlSong==== " + songUrlKey);
            isCollected = false;

            if (mUpdateItemViewInterface != null)
            {
                mUpdateItemViewInterface.updateItemView(songUrlKey);
            }

        }
        //收藏
        else
        {
            // With or without an existing record, a new SongInfo carrying the same fields and
            // isAlreadyCollected set is passed to UpdateSongInfo.
            SongInfo currentSongInfo = SQLiteSingleton.getInstance().GetSongInfo(songUrlKey);
            if (currentSongInfo == null)
            {
                currentSongInfo = new SongInfo();
                currentSongInfo.songName = songName;
                currentSongInfo.author_name = author_name;
                currentSongInfo.songUrl = songUrlKey;
                currentSongInfo.preload_song = preload_song;
                currentSongInfo.isAlreadyCollected = true;
                SQLiteSingleton.getInstance().UpdateSongInfo(currentSongInfo);
            }
            else
            {
                Debug.Log("收藏歌曲 songInfo==== " + currentSongInfo);
                SongInfo info = new SongInfo();
                info.songName = songName;
                info.songUrl = songUrlKey;
                info.author_name = author_name;
                info.preload_song = preload_song;
                info.isAlreadyCollected = true;
                Debug.Log("收藏歌曲 info==== " + info);
                SQLiteSingleton.getInstance().UpdateSongInfo(info);
            }
            playOrCollection.sprite = collectedIcon;
            isCollected = true;
        }


    }

    /// <summary>
    /// The callback must be set before un-collecting for listeners to hear about it.
    /// </summary>
    public void setUpdateItemViewInterface(UpdateItemViewInterface itemViewInterface)
    {
        mUpdateItemViewInterface = itemViewInterface;
    }

}
