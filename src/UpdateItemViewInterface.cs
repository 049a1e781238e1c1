/*
 * Told by an Item when its song is uncollected, with the song's key (its streaming-asset path for a
 * built-in song, else its download address), so the list showing it can update.
 */
public interface UpdateItemViewInterface
{
    void updateItemView(string songUrl);
}
