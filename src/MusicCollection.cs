/*
 * Serializable record of a collected song, holding the same four values Item stores into a
 * SongInfo when collecting.
 */
using Mono.Data.Sqlite;
using System;
using UnityEngine;

//用来收藏音乐行为的数据库
[Serializable]
public class MusicCollection
{
    public string songName;     //歌曲名
    public string author_name;  //歌手名
    public string songUrl;      //取下来的Key
    public int preload_song;//"-"--0为本地路径",--1为网络路径"url"

    public MusicCollection() { }
    public MusicCollection(string songName, string author_name, string songUrl, int preload_song)
    {
        this.songName = songName;
        this.author_name = author_name;
        this.songUrl = songUrl;
        this.preload_song = preload_song;
    }
}
