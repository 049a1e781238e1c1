/*
 * Serializable record of one song: name, author, URL, a preload value stored as an int, and the
 * player's best points, best stars and collected state.
 */
using System;

[Serializable]
public class SongInfo {
    public string songName;
    public string author_name;
    public string songUrl;
    public int preload_song;

    public int bestPoints;
    public int bestStars;
    public bool isAlreadyCollected;

    /// <summary>
    /// Joins all fields into one line behind a fixed prefix.
    /// </summary>
    public override string ToString() {
        return "MusicCollection" + " songName=" + songName + " author_name=" + author_name + " songUrl=" +
        songUrl + " preload_song=" + preload_song + " bestPoints=" + bestPoints + " bestStars=" + bestStars 
        + " isAlreadyCollected= " + isAlreadyCollected;
    }
}
