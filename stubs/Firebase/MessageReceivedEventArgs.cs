// Stand-in for Firebase Cloud Messaging's message event arguments.
using System;

namespace Firebase.Messaging
{
    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; set; }
    }
}
