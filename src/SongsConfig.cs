/*
 * Holds a fixed song catalogue: genre folder names, file name arrays for each genre, and display
 * lists chosen by device language. Instance builds one shared object on first use and fills the
 * files dictionary once through InitData, so every caller reads the same map from folder name to
 * file names. SongList gives the same titles as the songs property, in the same order, as a JSON
 * array string. Each of its entries has name, local, vip and isNew fields, all set to 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SongsConfig {
    private static SongsConfig songsConfig;

    /// <summary>
    /// Only the first call builds the object and runs InitData; later calls return the stored
    /// object.
    /// </summary>
    public static SongsConfig Instance() {
        if (songsConfig == null) {
            songsConfig = new SongsConfig();
            songsConfig.InitData();
        }
        return songsConfig;
    }

    /// <summary>
    /// Order matters: InitData pairs index 0 with rocks, then 1 with countrys, and so on through 5
    /// with electronics. Reordering this array mislabels genres, and the seventh name, Songs, gets
    /// no entry in files.
    /// </summary>
    public string[] SecondaryDirectorys = new string[] { "rock", "country", "blues", "jazz", "rnb", "electronic", "Songs" };
    /// <summary>
    /// Fourteen names, Blues1 to Blues14. The other genre arrays follow the same pattern: 15 for
    /// country and jazz, 12 for electronic, 19 for rnb and 24 for rock.
    /// </summary>
    public string[] blues = new string[] { "Blues1", "Blues2", "Blues3", "Blues4", "Blues5", "Blues6", "Blues7", "Blues8", "Blues9", "Blues10", "Blues11", "Blues12", "Blues13", "Blues14" };

    public string[] countrys = new string[] { "Country1", "Country2", "Country3", "Country4", "Country5", "Country6", "Country7", "Country8", "Country9", "Country10", "Country11", "Country12", "Country13", "Country14", "Country15" };

    public string[] electronics = new string[] { "Electronic1", "Electronic2", "Electronic3", "Electronic4", "Electronic5", "Electronic6", "Electronic7", "Electronic8", "Electronic9", "Electronic10", "Electronic11", "Electronic12" };
    public string[] jazz = new string[] { "Jazz1", "Jazz2", "Jazz3", "Jazz4", "Jazz5", "Jazz6", "Jazz7", "Jazz8", "Jazz9", "Jazz10", "Jazz11", "Jazz12", "Jazz13", "Jazz14", "Jazz15" };

    public string[] rnbs = new string[] { "RnB1", "RnB2", "RnB3", "RnB4", "RnB5", "RnB6", "RnB7", "RnB8", "RnB9", "RnB10", "RnB11", "RnB12", "RnB13", "RnB14", "RnB15", "RnB16", "RnB17", "RnB18", "RnB19" };

    public string[] rocks = new string[] { "Rock1", "Rock2", "Rock3", "Rock4", "Rock5", "Rock6", "Rock7", "Rock8", "Rock9", "Rock10", "Rock11", "Rock12", "Rock13", "Rock14", "Rock15", "Rock16", "Rock17", "Rock18", "Rock19", "Rock20", "Rock21", "Rock22", "Rock23", "Rock24" };

    /// <summary>
    /// Kept apart from SecondaryDirectorys and never added to files.
    /// </summary>
    public const string Loops = "Loops";

    /// <summary>
    /// Holds 23 titles: two extra entries, then the same 21 as songsEn in the same order. So index
    /// 2 here names the same song as index 0 in songsEn.
    /// </summary>
    public string[] songsCn = new string[] { "死了都要爱", "海阔天空", "7 Rings - Ariana Grande", "Bohemian Rhapsody - Queen", "Call Me Maybe - Carly Rae Jepsen", "Clocks - Coldplay", "Crazy Frog - Axel F", "Despacito - Luis Fonsi ft. Daddy Yankee", "Faded - Alan Walker", "Feeling Good - Michael Buble", "Havana - Camila Cabello", "Hello - OMFG", "Hey Brother - Avicci", "Its My Life - Bon Jovi", "My Heart - Different Heaven & EH!DE", "See You Again - Wiz Khalifa ft. Charlie Puth", "Shake it Off - Taylor Swift", "Shape of You - Ed Sheeran", "Spectre - Alan Walker", "The Final Count Down - Europe", "We are the Champions - Queen", "We are Young - Fun", "What Makes You Beautiful - One Direction" };

    public string[] songsEn = new string[] { "7 Rings - Ariana Grande", "Bohemian Rhapsody - Queen", "Call Me Maybe - Carly Rae Jepsen", "Clocks - Coldplay", "Crazy Frog - Axel F", "Despacito - Luis Fonsi ft. Daddy Yankee", "Faded - Alan Walker", "Feeling Good - Michael Buble", "Havana - Camila Cabello", "Hello - OMFG", "Hey Brother - Avicci", "Its My Life - Bon Jovi", "My Heart - Different Heaven & EH!DE", "See You Again - Wiz Khalifa ft. Charlie Puth", "Shake it Off - Taylor Swift", "Shape of You - Ed Sheeran", "Spectre - Alan Walker", "The Final Count Down - Europe", "We are the Champions - Queen", "We are Young - Fun", "What Makes You Beautiful - One Direction" };

    /// <summary>
    /// Empty until InitData runs. It stores the genre arrays themselves, not copies, so changing an
    /// array also changes what files returns.
    /// </summary>
    public Dictionary<string, string[]> files = new Dictionary<string, string[]>();

    /// <summary>
    /// Static and rebuilt on each read, so it needs no Instance. The Simplified Chinese string
    /// lists the 23 songsCn titles, and the other string lists the 21 songsEn titles.
    /// </summary>
    public static string SongList {
        get {
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified) {
                return "[{\"name\":\"死了都要爱\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"海阔天空\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"7 Rings - Ariana Grande\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Bohemian Rhapsody - Queen\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Call Me Maybe - Carly Rae Jepsen\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Clocks - Coldplay\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Crazy Frog - Axel F\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Despacito - Luis Fonsi ft. Daddy Yankee\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Faded - Alan Walker\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Feeling Good - Michael Buble\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Havana - Camila Cabello\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Hello - OMFG\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Hey Brother - Avicci\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Its My Life - Bon Jovi\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"My Heart - Different Heaven & EH!DE\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"See You Again - Wiz Khalifa ft. Charlie Puth\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Shake it Off - Taylor Swift\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Shape of You - Ed Sheeran\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Spectre - Alan Walker\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"The Final Count Down - Europe\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"We are the Champions - Queen\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"We are Young - Fun\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"What Makes You Beautiful - One Direction\",\"local\": 0, \"vip\": 0, \"isNew\": 0}]";
            }
            return "[{\"name\":\"7 Rings - Ariana Grande\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Bohemian Rhapsody - Queen\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Call Me Maybe - Carly Rae Jepsen\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Clocks - Coldplay\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Crazy Frog - Axel F\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Despacito - Luis Fonsi ft. Daddy Yankee\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Faded - Alan Walker\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Feeling Good - Michael Buble\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Havana - Camila Cabello\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Hello - OMFG\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Hey Brother - Avicci\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Its My Life - Bon Jovi\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"My Heart - Different Heaven & EH!DE\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"See You Again - Wiz Khalifa ft. Charlie Puth\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Shake it Off - Taylor Swift\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Shape of You - Ed Sheeran\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"Spectre - Alan Walker\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"The Final Count Down - Europe\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"We are the Champions - Queen\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"We are Young - Fun\",\"local\": 0, \"vip\": 0, \"isNew\": 0},{\"name\":\"What Makes You Beautiful - One Direction\",\"local\": 0, \"vip\": 0, \"isNew\": 0}]";
        }
    }

    /// <summary>
    /// Only Simplified Chinese selects the longer list; every other language, including Traditional
    /// Chinese, gets songsEn. Code that indexes songs must not assume a fixed length.
    /// </summary>
    public string[] songs {
        get {
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified) {
                return songsCn;
            }
            return songsEn;
        }
    }

    /// <summary>
    /// A second call throws ArgumentException, because Add rejects keys that are already present;
    /// Instance calls it only once.
    /// </summary>
    public void InitData() {
        files.Add(SecondaryDirectorys[0], rocks);
        files.Add(SecondaryDirectorys[1], countrys);
        files.Add(SecondaryDirectorys[2], blues);
        files.Add(SecondaryDirectorys[3], jazz);
        files.Add(SecondaryDirectorys[4], rnbs);
        files.Add(SecondaryDirectorys[5], electronics);
    }
}
