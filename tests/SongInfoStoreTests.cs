/*
 * Checks the song-info store reached through SQLiteSingleton: best points and stars only rise, a
 * score for a url not yet stored adds its row, the collected list follows the collect flag
 * whichever writer set it, and an old MusicCollectionList table is merged into the song table the
 * first time the store is opened, then dropped. The final test releases the singleton and opens it
 * again to show that the merged and changed state persists and the merge does not run a second
 * time.
 */
using System.Data;
using System.Linq;
using Xunit;

/// <summary>The stored song info as the score and favourites jobs use it, through SQLiteSingleton.</summary>
public class SongInfoStoreTests : DeviceTest
{
    /// <summary>
    /// The song's path is the key for every read and update below.
    /// </summary>
    const string Url = "Loops/Songs/Faded - Alan Walker.mid";

    [Fact]
    public void BestPointsAndStarsAreNeverLowered()
    {
        var db = SQLiteSingleton.getInstance();
        db.UpdateSongInfo(new SongInfo { songName = "Faded - Alan Walker", songUrl = Url });
        db.UpdateSongInfoBestPoints(Url, 30);
        db.UpdateSongInfoBestStars(Url, 4);
        db.UpdateSongInfoBestPoints(Url, 10);
        db.UpdateSongInfoBestStars(Url, 2);
        // A full update with lower values (5 and 1) must not lower the bests either.
        db.UpdateSongInfo(new SongInfo { songName = "Faded - Alan Walker", songUrl = Url, bestPoints = 5, bestStars = 1 });

        SongInfo info = db.GetSongInfo(Url);
        Assert.Equal("Faded - Alan Walker", info.songName);
        Assert.Equal(30, info.bestPoints);
        Assert.Equal(4, info.bestStars);
        // A url that was never stored gives null, not an empty record.
        Assert.Null(db.GetSongInfo("Loops/Songs/unknown.mid"));
    }

    [Fact]
    public void ScoreOfASongNotYetStoredInsertsIt()
    {
        // No row exists for this url beforehand; the score update alone must create it.
        SQLiteSingleton.getInstance().UpdateSongInfoBestPoints("http://media.example/midi/x.mid", 12);
        Assert.Equal(12, SQLiteSingleton.getInstance().GetSongInfo("http://media.example/midi/x.mid").bestPoints);
    }

    [Fact]
    public void CollectedListHoldsCollectedSongsOnly()
    {
        var db = SQLiteSingleton.getInstance();
        db.UpdateSongInfo(new SongInfo { songName = "A", songUrl = "a.mid", isAlreadyCollected = true });
        db.UpdateSongInfo(new SongInfo { songName = "B", songUrl = "b.mid", isAlreadyCollected = true });
        db.UpdateSongInfo(new SongInfo { songName = "C", songUrl = "c.mid" });
        db.UpdateSongCollectState("a.mid", false);
        // Collecting a url that is not yet stored adds it as collected.
        db.UpdateSongCollectState("d.mid", true);
        // Writing the column directly through SongInfoDB with the text "True" counts as collected
        // too.
        new SongInfoDB().UpdateSongInfo("c.mid", SongInfoDB.KEY_ALREADY_COLLECTED, "True");

        Assert.Equal(new[] { "b.mid", "c.mid", "d.mid" }, db.GetSongInfoCollectList().Select(s => s.songUrl).OrderBy(u => u));
        Assert.False(db.GetSongInfoCollectedState("a.mid"));
        Assert.True(db.GetSongInfoCollectedState("b.mid"));
        Assert.True(db.GetSongInfoCollectedState("c.mid"));
    }

    [Fact]
    public void OldFavouritesMoveIntoTheSongTableOnce()
    {
        new SongInfoDB().UpdateSongInfo(new SongInfo { songName = "Faded - Alan Walker", songUrl = Url, bestPoints = 30, bestStars = 4 });
        IDbCommand create = DataBank.SqliteHelper.getInstance().getDbCommand();
        create.CommandText = "CREATE TABLE MusicCollectionList (songName TEXT, author_name TEXT, songUrl TEXT, preload_song TEXT)";
        // The old table is created by hand so the older CollectionlistDb can write into it before
        // the store is opened.
        create.ExecuteNonQuery();
        var old = new DataBank.CollectionlistDb();
        old.UpdateMusicCollection(new MusicCollection("Old One", "", "Loops/Songs/Old One.mid", 0));
        old.UpdateMusicCollection(new MusicCollection("Hot", "Someone", "http://songfiles.example/hot.mid", 1));

        var db = SQLiteSingleton.getInstance();
        // Opening the store has merged the old rows and dropped the old table, while keeping the
        // scores already in the song table.
        Assert.False(old.IsExistCollectionTable());
        SongInfo hot = db.GetSongInfo("http://songfiles.example/hot.mid");
        Assert.True(hot.isAlreadyCollected);
        Assert.Equal("Someone", hot.author_name);
        Assert.Equal(1, hot.preload_song);
        Assert.True(db.GetSongInfo("Loops/Songs/Old One.mid").isAlreadyCollected);
        SongInfo scored = db.GetSongInfo(Url);
        Assert.Equal(30, scored.bestPoints);
        Assert.Equal(4, scored.bestStars);

        db.UpdateSongCollectState("Loops/Songs/Old One.mid", false);
        // After release and reopening, the uncollected song stays off the list; a repeated merge
        // would have collected it again.
        SQLiteSingleton.Release();
        Assert.Equal(new[] { "http://songfiles.example/hot.mid" },
            SQLiteSingleton.getInstance().GetSongInfoCollectList().Select(s => s.songUrl));
    }
}
