/*
 * The rows of the old favourites table, as CollectionlistDb.GetCollectionList reads them.
 */
using System.Collections.Generic;

namespace DataBank
{
    public class CollectionList
    {
        public List<MusicCollection> list = new List<MusicCollection>();
    }
}
