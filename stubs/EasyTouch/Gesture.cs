// Stand-in for EasyTouch's Gesture: the finger count, positions and deltas of one gesture.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int touchCount;
        public Vector2 startPosition;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaPinch;
        public float twistAngle;
    }
}
