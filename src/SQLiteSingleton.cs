/*
 * Keeps one shared access point to the song database and hands its calls to a SongInfoDB. When
 * first created, it moves any rows in the older collection table into SongInfoDB as collected
 * songs, then drops that table. getInstance creates it lazily under a lock, and Release closes the
 * shared SqliteHelper connection and clears the instance. After Release, the next getInstance call
 * builds a fresh instance and runs the move again.
 */
using System.Collections.Generic;
using DataBank;

public class SQLiteSingleton
{

    private static SQLiteSingleton singleton;
    /// <summary>
    /// Used only to read the older collection table during the move and as the check before closing
    /// the connection.
    /// </summary>
    private DataBank.CollectionlistDb collectionlistDb;
    private SongInfoDB songInfoDB;
    private SQLiteSingleton()
    {
        collectionlistDb = new DataBank.CollectionlistDb();
        songInfoDB = new SongInfoDB();
        // Runs before getInstance returns, so callers never see the data half moved.
        MusciCollectToSongInfoTable();
    }

    private static readonly object singleTonLock = new object();

    /// <summary>
    /// Checks before and again inside the lock, so threads that race on the first call build only
    /// one instance.
    /// </summary>
    public static SQLiteSingleton getInstance()
    {
        if (singleton == null)
        {
            lock (singleTonLock)
            {
                if (singleton == null)
                {
                    singleton = new SQLiteSingleton();
                }
            }
        }
        return singleton;
    }

    /// <summary>
    /// 当前的MusciCollectToSongInfoTable中的数据迁移到SongInfoTable中
    /// 如果迁移完成之后，会将MusicCollectToSongInfoTable中的数据删除，并且把这个表格删除
    /// </summary>
    private void MusciCollectToSongInfoTable()
    {
        if (collectionlistDb != null)
        {
            if (collectionlistDb.IsExistCollectionTable())
            {
                CollectionList collectionList = collectionlistDb.GetCollectionList();
                UnityEngine.Debug.LogWarning("表格存在 collectionList=" + collectionList);
                if (collectionList != null && collectionList.list.Count > 0)
                {
                    UnityEngine.Debug.LogWarning("表格存在 collectionList Count=" + collectionList.list.Count);
                    foreach(MusicCollection musicCollection in collectionList.list)
                    {
                        // Skips songs that SongInfoDB already holds, so existing rows such as best
                        // scores are not overwritten by the older data.
                        if(songInfoDB.GetSongInfo(musicCollection.songUrl) == null)
                        {
                            SongInfo songInfo = new SongInfo();
                            songInfo.songName = musicCollection.songName;
                            songInfo.songUrl = musicCollection.songUrl;
                            songInfo.author_name = musicCollection.author_name;
                            songInfo.preload_song = musicCollection.preload_song;
                            songInfo.isAlreadyCollected = true;
                            songInfoDB.UpdateSongInfo(songInfo);
                        }
                    }
                    // Dropped only when the old table had at least one row; an empty table stays
                    // and is read again on the next creation.
                    DataBank.SqliteHelper.getInstance().DeleteTable("MusicCollectionList");
                }
                
            }
        }
    }
    /// <summary>
    /// 关闭数据库
    /// </summary>
    private void closeCollectionlistDb()
    {
        if (collectionlistDb != null)
        {
            // Closes the SqliteHelper connection that every table uses, not just the collection
            // table.
            SqliteHelper.getInstance().close();
        }
    }

    /// <summary>
    /// 释放数据库
    /// </summary>
    public static void Release()
    {
        if (singleton != null)
        {
            singleton.closeCollectionlistDb();
            // Clearing the field lets a later getInstance build a new instance, which reopens
            // access and runs the move again.
            singleton = null;
        }
    }

    //添加权限判断
    private bool checkSDPermisson()
    {
        // Requests the read permission when it is missing and returns false right away. The user's
        // answer comes later, so the caller must check again.
        if (!UnityEngine.Android.Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE"))
        {
            UnityEngine.Android.Permission.RequestUserPermission("android.permission.READ_EXTERNAL_STORAGE");
            return false;
        }
        return true;
    }



    /*******************SongInfo数据库相关方法 开始*******************************************************/

    /// <summary>
    /// 获取歌曲信息，查找不到 歌曲信息 返回null 
    /// </summary>
    /// <param name="songUrl"></param>
    /// <returns></returns>
    public SongInfo GetSongInfo(string songUrl)
    {
        if (songInfoDB != null)
        {
            return songInfoDB.GetSongInfo(songUrl);
        }
        return null;
    }

    /// <summary>
    /// 设置歌曲信息到数据库
    /// </summary>
    /// <param name="songInfo"></param>
    public void UpdateSongInfo(SongInfo songInfo)
    {
        // Unlike GetSongInfo, these calls do not check songInfoDB for null; the constructor always
        // sets it.
        songInfoDB.UpdateSongInfo(songInfo);
    }

    /// <summary>
    /// 设置歌曲 收藏的状态
    /// </summary>
    /// <param name="songUrl"></param>
    /// <param name="isCollected"></param>
    public void UpdateSongCollectState(string songUrl, bool isCollected)
    {
        // Writes one named column for the song's row, leaving its other columns unchanged.
        songInfoDB.UpdateSongInfo(songUrl, "isAlreadyCollected", isCollected);
    }
    /// <summary>
    /// 设置歌曲的最高分数
    /// </summary>
    /// <param name="songUrl"></param>
    /// <param name="bestPoints"></param>
    public void UpdateSongInfoBestPoints(string songUrl, int bestPoints)
    {
        songInfoDB.UpdateSongInfo(songUrl, "bestPoints", bestPoints);
    }
    /// <summary>
    /// 设置歌曲的最高星数
    /// </summary>
    /// <param name="songUrl"></param>
    /// <param name="bestStars"></param>
    public void UpdateSongInfoBestStars(string songUrl, int bestStars)
    {
        songInfoDB.UpdateSongInfo(songUrl, "bestStars", bestStars);
    }
    /// <summary>
    /// 查询歌曲是否收藏，没有记录返回 fasle
    /// </summary>
    /// <param name="songUrl"></param>
    /// <returns></returns>
    public bool GetSongInfoCollectedState(string songUrl)
    {
        SongInfo songInfo = songInfoDB.GetSongInfo(songUrl);
        if (songInfo != null)
        {
            return songInfo.isAlreadyCollected;
        }
        return false;
    }
    /// <summary>
    /// 获取所有收藏的列表
    /// </summary>
    public List<SongInfo> GetSongInfoCollectList()
    {
        return songInfoDB.GetSongInfoCollectList();
    }
    /*******************SongInfo数据库相关方法 结束***************************************************/
}
