// Stand-in for Firebase Cloud Messaging's token event arguments.
using System;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; set; }
    }
}
