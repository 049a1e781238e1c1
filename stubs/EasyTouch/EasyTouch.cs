// Stand-in for EasyTouch's gesture manager: no touch screen here, so the host raises the
// gestures (RaiseSwipe, RaisePinch, RaiseTwist) and the game's handlers receive them.
namespace HedgehogTeam.EasyTouch
{
    public static class EasyTouch
    {
        public delegate void SwipeHandler(Gesture gesture);
        public delegate void Swipe2FingersHandler(Gesture gesture);
        public delegate void PinchHandler(Gesture gesture);
        public delegate void TwistHandler(Gesture gesture);

        public static event SwipeHandler On_Swipe;
        public static event Swipe2FingersHandler On_Swipe2Fingers;
        public static event PinchHandler On_Pinch;
        public static event TwistHandler On_Twist;

        /// <summary>Whether gestures are also detected over UI elements, as last set.</summary>
        private static bool uiCompatibility;

        public static void SetUICompatibily(bool value)
        {
            uiCompatibility = value;
        }

        /// <summary>Host side: a swipe, to On_Swipe for one finger, On_Swipe2Fingers for two.</summary>
        public static void RaiseSwipe(Gesture gesture)
        {
            if (gesture.touchCount > 1)
            {
                On_Swipe2Fingers?.Invoke(gesture);
            }
            else
            {
                On_Swipe?.Invoke(gesture);
            }
        }

        public static void RaisePinch(Gesture gesture)
        {
            On_Pinch?.Invoke(gesture);
        }

        public static void RaiseTwist(Gesture gesture)
        {
            On_Twist?.Invoke(gesture);
        }
    }
}
