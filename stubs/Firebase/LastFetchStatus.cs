// Stand-in for Firebase Remote Config's LastFetchStatus.
namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }
}
