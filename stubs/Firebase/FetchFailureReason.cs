// Stand-in for Firebase Remote Config's FetchFailureReason.
namespace Firebase.RemoteConfig
{
    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }
}
