/*
 * Keeps the favourites table of the shared SQLite database, and every method takes its command
 * from the SqliteHelper singleton, so all reads and writes run on one open connection. Rows are
 * identified by song URL. UpdateMusicCollection(MusicCollection) looks the URL up first and then
 * either inserts a new row or rewrites the existing one. Single lookups and full listings both
 * read the four columns by name, turn preload_song into an int, and close their reader before
 * returning. Values reach the SQL as named parameters, while table and column names are joined
 * into the command text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;
using System.Data;

namespace DataBank
{
    public class CollectionlistDb
    {
        private const string TAG = "Bravivia: CollectionlistDb:\t";
        public const string TABLE_NAME = "MusicCollectionList";
        
        public const string KEY_SONG_NAME = "songName";
        public const string KEY_AUTHOR_NAME = "author_name";
        public const string KEY_SONG_URL = "songUrl";
        public const string KEY_PRELOAD_SONG = "preload_song";


        /// <summary>
        /// listKey and listValueType are parallel lists: entry i of one names a column and entry i
        /// of the other gives its SQL type, so both must keep the same length and order.
        /// </summary>
        List<string> listKey;
        List<string> listValueType;
        
        public CollectionlistDb()
        {
        }

        /// <summary>
        /// The SELECT is used as the test, so any exception it throws counts as a missing column
        /// and leads to ALTER TABLE ... ADD with the type at the same index; rows already in the
        /// table hold NULL in the new column.
        /// </summary>
        private void CheckTableColumn()
        {
            //新版本增加的列检查，如果该列不存在，那么新增y该列
             listKey = new List<string> () { KEY_SONG_NAME, KEY_AUTHOR_NAME, KEY_SONG_URL ,KEY_PRELOAD_SONG};
            listValueType = new List<string> () { " TEXT", " TEXT", " TEXT"," TEXT" };

            for (int i = 0; i < listKey.Count; i++)
            {
                try
                {
                    IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
                    dbcmd.CommandText = "select " + listKey[i] + " from " + TABLE_NAME;
                    dbcmd.ExecuteReader().Close();
                    Debug.LogWarning(TAG + " key已经存在 ");
                }
                catch (Exception e)
                {
                    IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
                    Debug.LogWarning(TAG + " key不存在，开始添加该字段" + e.Message);
                    dbcmd.CommandText= "ALTER  TABLE  "+ TABLE_NAME + " ADD  " + listKey[i] + " " + listValueType[i];
                    dbcmd.ExecuteNonQuery();

                }
            }
        }

        /// <summary>
        /// A null value is bound as an empty string rather than SQL NULL, so a song saved with a
        /// null author reads back as "".
        /// </summary>
        private static void AddParameter(IDbCommand dbcmd, string name, object value)
        {
            IDbDataParameter parameter = dbcmd.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? string.Empty;
            dbcmd.Parameters.Add(parameter);
        }
        
        
        /// <summary>
        /// Returns an open reader over every row whose songUrl equals the argument, and the caller
        /// must read and close it, as GetMusicCollection does.
        /// </summary>
        private IDataReader getDataByString(string songUrl)
        {
            Debug.Log(TAG + "Getting Location: " + songUrl);
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
            dbcmd.CommandText = "SELECT * FROM " + TABLE_NAME + " WHERE " + KEY_SONG_URL + " = @songUrl"; // 根据songUrl 来获取值
            AddParameter(dbcmd, "@songUrl", songUrl);
            return dbcmd.ExecuteReader();
        }
        
        /// <summary>
        /// An unknown URL matches no row, so nothing is deleted and no error is raised.
        /// </summary>
        public void DeleteMusicCollection(string songUrl)
        {
            Debug.Log(TAG + "Deleting Location: " + songUrl);
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
            dbcmd.CommandText = "DELETE FROM " + TABLE_NAME + " WHERE " + KEY_SONG_URL + " = @songUrl";
            AddParameter(dbcmd, "@songUrl", songUrl);
            dbcmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The whole table goes, not just its rows, and nothing in this class recreates it, so
        /// IsExistCollectionTable returns false afterwards.
        /// </summary>
        public void DeleteCollectionTable()
        {
            Debug.Log(TAG + "Deleting Table");
            SqliteHelper.getInstance().DeleteTable(TABLE_NAME);
        }

        /// <summary>
        /// Builds one MusicCollection per row in the order SQLite returns them, and an empty table
        /// yields an empty CollectionList.
        /// </summary>
        public CollectionList GetCollectionList()
        {
            CollectionList collectionList = new CollectionList();
            IDataReader reader = SqliteHelper.getInstance().getAllData(TABLE_NAME);
            while (reader.Read())
            {
                MusicCollection musicCollection = new MusicCollection();
                
                musicCollection.songName = reader[reader.GetOrdinal(KEY_SONG_NAME)].ToString();
                musicCollection.author_name=reader[reader.GetOrdinal(KEY_AUTHOR_NAME)].ToString();
                musicCollection.songUrl=reader[reader.GetOrdinal(KEY_SONG_URL)].ToString();
                // The column holds an integer string such as "1"; a NULL (as a migration leaves
                // it) or other text reads as 0.
                int.TryParse(reader[reader.GetOrdinal(KEY_PRELOAD_SONG)].ToString(), out musicCollection.preload_song);
                
                collectionList.list.Add(musicCollection);
            }

            if (reader != null)
            {
                reader.Close();
            }

            return collectionList;
        }
        /// <summary>
        /// Reads only the first matching row and returns null when none matches, and callers use
        /// that null as their existence test.
        /// </summary>
        public MusicCollection GetMusicCollection(string songUrl)
        {
            IDataReader reader = getDataByString(songUrl);
            MusicCollection musicCollection = null;
            if (reader.Read())
            {
                 musicCollection = new MusicCollection();
                
                musicCollection.songName = reader[reader.GetOrdinal(KEY_SONG_NAME)].ToString();
                musicCollection.author_name=reader[reader.GetOrdinal(KEY_AUTHOR_NAME)].ToString();
                musicCollection.songUrl=reader[reader.GetOrdinal(KEY_SONG_URL)].ToString();
                int.TryParse(reader[reader.GetOrdinal(KEY_PRELOAD_SONG)].ToString(), out musicCollection.preload_song);
            }

            if (reader != null)
            {
                reader.Close();
            }

            return musicCollection;
        }
        


        /// <summary>
        /// The URL is the only identity, so a song whose URL changes is inserted as a new row and
        /// the old row stays.
        /// </summary>
        public void UpdateMusicCollection(MusicCollection _musicCollection)
        {
            if (GetMusicCollection(_musicCollection.songUrl) == null) // 如果该歌曲不存在，则插入该歌曲
            {
                InsertMusicCollection(_musicCollection);
            }
            else
            {
                UpdateMusicCollectionValue(_musicCollection);
            }
        }
        
        /// <summary>
        /// Writes all four fields as one new row; this method does not check whether the URL
        /// already exists.
        /// </summary>
        private void InsertMusicCollection(MusicCollection _musicCollection)
        {
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
            dbcmd.CommandText =
                "INSERT INTO " + TABLE_NAME + " " +
                "( " +
                KEY_SONG_NAME + ", " +
                KEY_AUTHOR_NAME + ", " +
                KEY_SONG_URL + ", " +
                KEY_PRELOAD_SONG + " " +
                ") " +
                "VALUES ( @songName, @author_name, @songUrl, @preload_song )";
            AddParameter(dbcmd, "@songName", _musicCollection.songName);
            AddParameter(dbcmd, "@author_name", _musicCollection.author_name);
            AddParameter(dbcmd, "@songUrl", _musicCollection.songUrl);
            AddParameter(dbcmd, "@preload_song", _musicCollection.preload_song);
            dbcmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Only the name and author are rewritten, so preload_song keeps its stored value even when
        /// the passed object carries a different one.
        /// </summary>
        private void UpdateMusicCollectionValue(MusicCollection _musicCollection)
        {
            MusicCollection tempMusicCollection = GetMusicCollection(_musicCollection.songUrl);
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
                string sqlQuery = "UPDATE " + TABLE_NAME + " SET "
                                  + KEY_SONG_NAME + "= @songName"
                                  + "," + KEY_AUTHOR_NAME + "= @author_name"
                                  + " WHERE " + KEY_SONG_URL + " = @songUrl";
                dbcmd.CommandText = sqlQuery;
                AddParameter(dbcmd, "@songName", _musicCollection.songName);
                AddParameter(dbcmd, "@author_name", _musicCollection.author_name);
                AddParameter(dbcmd, "@songUrl", _musicCollection.songUrl);
                dbcmd.ExecuteNonQuery();         
        }
        
        /// <summary>
        /// The column name goes inside double quotes with any inner double quote doubled, so a key
        /// of my"col becomes "my""col" and is read as one identifier, while the value is bound as a
        /// parameter. A column that does not exist makes ExecuteNonQuery throw, and an unmatched
        /// URL updates nothing.
        /// </summary>
        public void UpdateMusicCollection(string songUrl, string updatekey,string updatevalue)
        {
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
            dbcmd.CommandText = "UPDATE " + TABLE_NAME + " SET \"" + updatekey.Replace("\"", "\"\"") + "\"= @updatevalue"
                                +" WHERE  " + KEY_SONG_URL + "= @songUrl ";
            AddParameter(dbcmd, "@updatevalue", updatevalue);
            AddParameter(dbcmd, "@songUrl", songUrl);
            Debug.LogWarning("Bravivia: CollectionlistDb:\tUpdateSongInfo= " + dbcmd.CommandText);
            dbcmd.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Works like the string overload but binds an int, and it first confirms the URL exists,
        /// logging and returning without any update when it does not.
        /// </summary>
        public void UpdateMusicCollection(string songUrl, string updatekey,int updatevalue)
        {
            if (GetMusicCollection(songUrl) == null)
            {
                Debug.LogWarning("Bravivia: CollectionlistDb:\t 更新的歌曲信息不存在");
                return;
            }
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
            dbcmd.CommandText = "UPDATE " + TABLE_NAME + " SET \"" + updatekey.Replace("\"", "\"\"") + "\"= @updatevalue"
                                +" WHERE  " + KEY_SONG_URL + "= @songUrl ";
            AddParameter(dbcmd, "@updatevalue", updatevalue);
            AddParameter(dbcmd, "@songUrl", songUrl);
            Debug.LogWarning("Bravivia: CollectionlistDb:\tUpdateSongInfo= " + dbcmd.CommandText);
            dbcmd.ExecuteNonQuery();
        }

        public bool IsExistCollectionTable()           //检测数据库中是否存在收藏的表
        {
            IDbCommand dbcmd = SqliteHelper.getInstance().getDbCommand();
            // The literal name must stay equal to TABLE_NAME, and Read() is true when the table's
            // sqlite_master entry comes back.
            dbcmd.CommandText = "select * from sqlite_master where type = 'table' and name = 'MusicCollectionList'";
            IDataReader reader = dbcmd.ExecuteReader();
            bool isExit = reader.Read();
            reader.Close();                    //不要忘记关闭	     
            return isExit;
        }
    }
}
