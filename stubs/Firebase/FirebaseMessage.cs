// Stand-in for Firebase Cloud Messaging's message: only its sender.
namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; set; }
    }
}
