// Stand-in for Firebase Remote Config's fetch information.
using System;

namespace Firebase.RemoteConfig
{
    public sealed class ConfigInfo
    {
        internal static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public LastFetchStatus LastFetchStatus { get; private set; }
        public FetchFailureReason LastFetchFailureReason { get; private set; }
        public DateTime FetchTime { get; private set; }
        public DateTime ThrottledEndTime { get; private set; }

        internal ConfigInfo(LastFetchStatus status, FetchFailureReason reason, DateTime fetchTime,
            DateTime throttledEndTime)
        {
            LastFetchStatus = status;
            LastFetchFailureReason = reason;
            FetchTime = fetchTime;
            ThrottledEndTime = throttledEndTime;
        }
    }
}
