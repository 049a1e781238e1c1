// Stand-in for EasyTouch's QuickSwipe component: while active, every one-finger swipe invokes
// its onSwipeAction (wired in the scene, e.g. to KeyboardScrollController.OnSwipe).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace HedgehogTeam.EasyTouch
{
    public class QuickSwipe : MonoBehaviour
    {
        [Serializable]
        public class OnSwipeAction : UnityEvent<Gesture> { }

        public OnSwipeAction onSwipeAction = new OnSwipeAction();

        private void OnEnable()
        {
            EasyTouch.On_Swipe += Swipe;
        }

        private void OnDisable()
        {
            EasyTouch.On_Swipe -= Swipe;
        }

        private void Swipe(Gesture gesture)
        {
            onSwipeAction.Invoke(gesture);
        }
    }
}
