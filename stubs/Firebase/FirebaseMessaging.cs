// Stand-in for Firebase Cloud Messaging: no server, so no token or message ever arrives; the
// events only keep their subscribers.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
