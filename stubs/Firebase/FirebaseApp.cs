// Stand-in for the Firebase app (Firebase.FirebaseApp): no Google services here, so the
// dependency check finds nothing to fix and the default app is a plain local object.
using System.Threading.Tasks;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        private static readonly object sync = new object();
        private static FirebaseApp defaultInstance;

        private FirebaseApp() { }

        public static FirebaseApp DefaultInstance
        {
            get
            {
                lock (sync)
                {
                    return defaultInstance ?? (defaultInstance = new FirebaseApp());
                }
            }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.Run(() => DependencyStatus.Available);
        }
    }
}
