/*
 * Stores per-song records in a SQLite table reached through DataBank.SqliteHelper, keyed by a
 * trimmed song URL. The constructor creates the table and adds any listed column it lacks.
 * GetSongInfo reads one row into a SongInfo, and each UpdateSongInfo overload uses it to choose
 * between inserting a new row through InsertSongInfo and updating the existing one. The SongInfo,
 * string and int overloads keep best points and stars from dropping below the stored value.
 * GetSongInfoCollectList scans all rows for those flagged as collected, and the delete methods
 * remove one row or the whole table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SongInfoDB
{
    private const string TAG = "SqliteHelper: SongInfoDB ";

    private const string TABLE_NAME = "SongInfo";
    /// <summary>
    /// Column names, also used as updatekey values in the switch statements of the single-column
    /// UpdateSongInfo overloads.
    /// </summary>
    public const string KEY_SONG_NAME = "songName";
    public const string KEY_AUTHOR_NAME = "author_name";
    public const string KEY_SONG_URL = "songUrl";
    public const string KEY_PRELOAD_SONG = "preload_song";
    public const string KEY_BEST_POINTS = "bestPoints";
    public const string KEY_BEST_STARS = "bestStars";
    public const string KEY_ALREADY_COLLECTED = "isAlreadyCollected";

    /// <summary>
    /// Parallel lists filled by CheckTableColumn: the type at each index belongs to the column at
    /// the same index.
    /// </summary>
    List<string> listKey;
    List<string> listValueType;

    public SongInfoDB()
    {
        IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
        // songUrl is the primary key, so at most one row exists per URL and a second insert of the
        // same URL fails.
        cmnd.CommandText = "CREATE TABLE IF NOT EXISTS " + TABLE_NAME +
        " ( " + // Column HeaderS
         KEY_SONG_NAME + " TEXT , " +
         KEY_AUTHOR_NAME + " TEXT, " +
         KEY_SONG_URL + " TEXT PRIMARY KEY, " +
         KEY_PRELOAD_SONG + " INTEGER , " +
         KEY_BEST_POINTS + " INTEGER , " +
         KEY_BEST_STARS + " INTEGER, " +
         KEY_ALREADY_COLLECTED + " INTEGER " +
        ") ";
        cmnd.ExecuteNonQuery();
        // Brings a table created with fewer columns up to the full column set.
        CheckTableColumn();
    }

    void CheckTableColumn()
    {
        listKey = new List<string>()
         { 
         KEY_SONG_NAME ,
         KEY_AUTHOR_NAME ,
         KEY_SONG_URL ,
         KEY_PRELOAD_SONG ,//preload song
         KEY_BEST_POINTS , //best game points per song
         KEY_BEST_STARS , //best game stars per song
         KEY_ALREADY_COLLECTED
        };
        listValueType = new List<string>()
         {
            " TEXT",
            " TEXT",
            " TEXT",
            " INTEGER",
            " INTEGER",
            " INTEGER",
            " INTEGER"
        };
        // Each column is probed with a SELECT. Any failure is taken to mean the column is absent,
        // and the column is then added with ALTER TABLE using the matching type; for example, a
        // missing bestStars column is added as INTEGER.
        for (int i = 0; i < listKey.Count; i++)
        {
            try
            {
                IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
                cmnd.CommandText = "select " + listKey[i] + " from " + TABLE_NAME;
                cmnd.ExecuteReader().Close();
                Debug.LogWarning(TAG + " key已经存在 ");
            }
            catch (Exception e)
            {
                IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
                Debug.LogWarning(TAG + " key不存在，开始添加该字段" + e.Message);
                cmnd.CommandText = "ALTER  TABLE  " + TABLE_NAME + " ADD  " + listKey[i] + " " + listValueType[i];
                cmnd.ExecuteNonQuery();
            }
        }
    }

    public SongInfo GetSongInfo(string songUrl)
    {
        // Null or empty URLs are passed on untrimmed; others are trimmed so that stored and
        // queried keys match.
        if (!string.IsNullOrEmpty(songUrl))
        {
            songUrl = songUrl.Trim();
        }
        IDataReader reader = DataBank.SqliteHelper.getInstance().getDataByString(SongInfoDB.TABLE_NAME, SongInfoDB.KEY_SONG_URL, songUrl);
        SongInfo info = null;
        // Only the first matching row is read. With no row the method returns null, which the
        // update methods treat as a new song.
        if (reader.Read())
        {
            info = new SongInfo();
            // NULL or empty text columns leave the SongInfo defaults in place; a NULL column value
            // comes back from ToString as an empty string.
            string temp = reader[reader.GetOrdinal(SongInfoDB.KEY_SONG_NAME)].ToString();
            if (!string.IsNullOrEmpty(temp))
            {
                info.songName = temp;
            }
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_AUTHOR_NAME)].ToString();
            if (!string.IsNullOrEmpty(temp))
            {
                info.author_name = temp;
            }
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_PRELOAD_SONG)].ToString();
            // Empty numeric columns count as 0, so a NULL bestStars becomes "0" and then 0. A
            // non-numeric value would make int.Parse throw.
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.preload_song = int.Parse(temp);
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_BEST_POINTS)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.bestPoints = int.Parse(temp);
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_BEST_STARS)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.bestStars = int.Parse(temp);
            temp = reader[reader.GetOrdinal(KEY_ALREADY_COLLECTED)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            // Only a stored 1 means collected; 0, NULL or any other number reads as false.
            info.isAlreadyCollected = int.Parse(temp) == 1 ? true : false;
            info.songUrl = reader[reader.GetOrdinal(SongInfoDB.KEY_SONG_URL)].ToString();
        }
        if (reader != null)
        {
            reader.Close();
        }
        return info;
    }

    public void UpdateSongInfo(SongInfo info)
    {
        if (!string.IsNullOrEmpty(info.songUrl))
        {
            info.songUrl = info.songUrl.Trim();
        }
        // This lookup decides between insert and update. On update, the passed object is changed
        // in place to hold the trimmed URL and the higher scores.
        var oldSongInfo = GetSongInfo(info.songUrl);
        if (oldSongInfo == null)
        {
            InsertSongInfo(info);
            return;
        }
        info.songUrl = info.songUrl.Trim();
        // With 900 points stored and 700 passed, 900 is written back; stars follow the same rule.
        if (oldSongInfo.bestPoints > info.bestPoints)
        {
            info.bestPoints = oldSongInfo.bestPoints;
        }
        if (oldSongInfo.bestStars > info.bestStars)
        {
            info.bestStars = oldSongInfo.bestStars;
        }
        IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
        // Every column except the key is overwritten. Text is escaped, numbers are written as
        // quoted literals, and the collected flag is written as 1 or 0.
        cmnd.CommandText = "UPDATE " + TABLE_NAME + " SET " +
        SongInfoDB.KEY_SONG_NAME + "= '" + DataBank.SqliteHelper.sqliteEscape(info.songName) + "'," +
        SongInfoDB.KEY_AUTHOR_NAME + "= '" + DataBank.SqliteHelper.sqliteEscape(info.author_name) + "'," +
        SongInfoDB.KEY_BEST_POINTS + "= '" + info.bestPoints + "'," +
        SongInfoDB.KEY_BEST_STARS + "= '" + info.bestStars + "'," +
        SongInfoDB.KEY_PRELOAD_SONG + "= '" + info.preload_song + "'," +
        SongInfoDB.KEY_ALREADY_COLLECTED + "= '" + (info.isAlreadyCollected ? 1 : 0) + "'" +
        " WHERE " + SongInfoDB.KEY_SONG_URL + " = '" + DataBank.SqliteHelper.sqliteEscape(info.songUrl) + "'";
        cmnd.ExecuteNonQuery();
    }
    // delete a song record
    public void DeleteSongInfo(string songUrl)
    {
        // Trimmed like in the other methods so the key matches the stored one.
        if (!string.IsNullOrEmpty(songUrl))
        {
            songUrl = songUrl.Trim();
        }
        IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
        cmnd.CommandText = "DELETE FROM " + TABLE_NAME + " WHERE " + SongInfoDB.KEY_SONG_URL + " = '" + DataBank.SqliteHelper.sqliteEscape(songUrl) + "'";
        cmnd.ExecuteNonQuery();
    }
    // delete a table
    public void DeleteSongInfoTable()
    {
        // Drops the whole table; constructing a new SongInfoDB would create it again, since the
        // constructor uses CREATE TABLE IF NOT EXISTS.
        DataBank.SqliteHelper.getInstance().DeleteTable(SongInfoDB.TABLE_NAME);
    }
    // update
    public void UpdateSongInfo(string songUrl, string updatekey, bool updatevalue)
    {
        if (!string.IsNullOrEmpty(songUrl))
        {
            songUrl = songUrl.Trim();
        }
        var oldinfo = GetSongInfo(songUrl);
        // With no row yet, a new record holding just the URL is inserted. The value is applied
        // only when updatekey is KEY_ALREADY_COLLECTED; otherwise it is dropped.
        if (oldinfo == null)
        {
            var newinfo = new SongInfo();
            newinfo.songUrl = songUrl;
            if (updatekey == KEY_ALREADY_COLLECTED)
            {
                newinfo.isAlreadyCollected = updatevalue;
            }
            InsertSongInfo(newinfo);
            return;
        }
        IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
        // updatekey is used verbatim as the column name, so it has to name an existing column. The
        // value is stored as 1 or 0.
        cmnd.CommandText = "UPDATE " + TABLE_NAME + " SET " + updatekey + "= '" + (updatevalue ? 1 : 0) + "'"
        + " WHERE " + " " + SongInfoDB.KEY_SONG_URL + "= '" + DataBank.SqliteHelper.sqliteEscape(songUrl) + "' ";
        Debug.LogWarning(TAG + "UpdateSongInfo= " + cmnd.CommandText);
        cmnd.ExecuteNonQuery();
    }
    // update
    public void UpdateSongInfo(string songUrl, string updatekey, string updatevalue)
    {
        if (!string.IsNullOrEmpty(songUrl))
        {
            songUrl = songUrl.Trim();
        }
        var oldinfo = GetSongInfo(songUrl);
        if (oldinfo == null)
        {
            var newinfo = new SongInfo();
            newinfo.songUrl = songUrl;
            // The string is converted per column. Numeric keys go through int.Parse, which throws
            // on text such as "abc". The collected flag is false only for "false" in any letter
            // case and true for anything else. An unknown key inserts a record with only the URL.
            switch (updatekey)
            {
                case KEY_SONG_NAME:
                    newinfo.songName = updatevalue;
                    break;
                case KEY_AUTHOR_NAME:
                    newinfo.author_name = updatevalue;
                    break;
                case KEY_PRELOAD_SONG:
                    newinfo.preload_song = int.Parse(updatevalue);
                    break;
                case KEY_BEST_POINTS:
                    newinfo.bestPoints = int.Parse(updatevalue);
                    break;
                case KEY_BEST_STARS:
                    newinfo.bestStars = int.Parse(updatevalue);
                    break;
                case KEY_ALREADY_COLLECTED:
                    if (updatevalue.ToLower().Equals("false"))
                    {
                        newinfo.isAlreadyCollected = false;
                    }
                    else
                    {
                        newinfo.isAlreadyCollected = true;
                    }
                    break;
            }
            InsertSongInfo(newinfo);
            return;
        }
        bool isKeytOK = true;
        // A score lower than the stored one is ignored: with 5 stars stored and "3" passed,
        // nothing is written. An equal or higher value is written.
        if (updatekey.Equals(KEY_BEST_POINTS) && int.Parse(updatevalue) < oldinfo.bestPoints)
        {
            isKeytOK = false;
        }
        else if (updatekey.Equals(KEY_BEST_STARS) && int.Parse(updatevalue) < oldinfo.bestStars)
        {
            isKeytOK = false;
        }
        if (isKeytOK)
        {
            if (updatekey.Equals(KEY_ALREADY_COLLECTED))
            {
                // Normalizes the flag to "0" or "1" the same way as on insert, so "False" becomes
                // "0" and "yes" becomes "1".
                updatevalue = updatevalue.ToLower().Equals("false") ? "0" : "1";
            }
            updatevalue = DataBank.SqliteHelper.sqliteEscape(updatevalue);
            IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
            cmnd.CommandText = "UPDATE " + TABLE_NAME + " SET " + updatekey + "= '" + updatevalue + "' WHERE " + " "
            + SongInfoDB.KEY_SONG_URL + "= '" + DataBank.SqliteHelper.sqliteEscape(songUrl) + "' ";
            Debug.LogWarning(TAG + "UpdateSongInfo= " + cmnd.CommandText);
            cmnd.ExecuteNonQuery();
        }
    }
    // update
    public void UpdateSongInfo(string songUrl, string updatekey, int updatevalue)
    {
        if (!string.IsNullOrEmpty(songUrl))
        {
            songUrl = songUrl.Trim();
        }
        var oldinfo = GetSongInfo(songUrl);
        if (oldinfo == null)
        {
            var newinfo = new SongInfo();
            newinfo.songUrl = songUrl;
            // Only the three integer columns take the value on insert; any other key inserts a
            // record holding only the URL.
            switch (updatekey)
            {
                case KEY_PRELOAD_SONG:
                    newinfo.preload_song = updatevalue;
                    break;
                case KEY_BEST_POINTS:
                    newinfo.bestPoints = updatevalue;
                    break;
                case KEY_BEST_STARS:
                    newinfo.bestStars = updatevalue;
                    break;
            }
            InsertSongInfo(newinfo);
            return;
        }
        bool isKeytOK = true;
        // Same rule as in the string overload: with 1200 points stored, passing 1000 leaves the
        // row unchanged.
        if (updatekey.Equals(KEY_BEST_POINTS) && updatevalue < oldinfo.bestPoints)
        {
            isKeytOK = false;
        }
        else if (updatekey.Equals(KEY_BEST_STARS) && updatevalue < oldinfo.bestStars)
        {
            isKeytOK = false;
        }
        if (isKeytOK)
        {
            IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
            cmnd.CommandText = "UPDATE " + TABLE_NAME + " SET " + updatekey + "= '" + updatevalue + " "
            + "'WHERE " + " " + SongInfoDB.KEY_SONG_URL + "= '" + DataBank.SqliteHelper.sqliteEscape(songUrl) + "' ";
            Debug.LogWarning(TAG + "UpdateSongInfo= " + cmnd.CommandText);
            cmnd.ExecuteNonQuery();
        }
    }

    public List<SongInfo> GetSongInfoCollectList()
    {
        // Reads every row and converts each column the same way as GetSongInfo, keeping only rows
        // whose flag is 1.
        IDataReader reader = DataBank.SqliteHelper.getInstance().getAllData(SongInfoDB.TABLE_NAME);
        List<SongInfo> list = new List<SongInfo>();
        while (reader.Read())
        {
            SongInfo info = new SongInfo();
            string temp = reader[reader.GetOrdinal(SongInfoDB.KEY_SONG_NAME)].ToString();
            if (!string.IsNullOrEmpty(temp))
            {
                info.songName = temp;
            }
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_AUTHOR_NAME)].ToString();
            if (!string.IsNullOrEmpty(temp))
            {
                info.author_name = temp;
            }
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_PRELOAD_SONG)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.preload_song = int.Parse(temp);
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_BEST_POINTS)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.bestPoints = int.Parse(temp);
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_BEST_STARS)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.bestStars = int.Parse(temp);
            temp = reader[reader.GetOrdinal(SongInfoDB.KEY_ALREADY_COLLECTED)].ToString();
            if (string.IsNullOrEmpty(temp))
            {
                temp = "0";
            }
            info.isAlreadyCollected = int.Parse(temp) == 1;
            info.songUrl = reader[reader.GetOrdinal(SongInfoDB.KEY_SONG_URL)].ToString();
            if (info.isAlreadyCollected)
            {
                list.Add(info);
            }
        }
        if (reader != null)
        {
            reader.Close();
        }
        return list;
    }

    /// <summary>
    /// Writes all seven columns for a URL that has no row yet; callers check GetSongInfo first
    /// because songUrl is the primary key. Text fields are escaped, preload_song goes in as a
    /// quoted literal, and the other numbers and the 1/0 flag go in as bare values.
    /// </summary>
    private void InsertSongInfo(SongInfo info)
    {
        IDbCommand cmnd = DataBank.SqliteHelper.getInstance().getDbCommand();
        cmnd.CommandText = "INSERT INTO " + TABLE_NAME + " ( " +
        SongInfoDB.KEY_SONG_NAME + ", " +
        SongInfoDB.KEY_AUTHOR_NAME + ", " +
        SongInfoDB.KEY_SONG_URL + ", " +
        SongInfoDB.KEY_PRELOAD_SONG + ", " +
        SongInfoDB.KEY_BEST_POINTS + ", " +
        SongInfoDB.KEY_BEST_STARS + " , " +
        SongInfoDB.KEY_ALREADY_COLLECTED + 
        " ) " + "VALUES ( '" +
        DataBank.SqliteHelper.sqliteEscape(info.songName) + "', '" +
        DataBank.SqliteHelper.sqliteEscape(info.author_name) + "', '" +
        DataBank.SqliteHelper.sqliteEscape(info.songUrl) + "', '" +
        info.preload_song + "', " + 
        info.bestPoints + " , " + 
        info.bestStars + " , " + 
        (info.isAlreadyCollected ? 1 : 0) +
        " )";
        cmnd.ExecuteNonQuery();
    }
}
