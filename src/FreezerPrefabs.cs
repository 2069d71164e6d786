using UnityEngine;

/// <summary>
/// Holds the freezer's list tuning. FreezerListParams sits on a scene object and is handed out as
/// MagnetMaker.Freezer._List; the freezer, fridge hint and story inputs copy their swipe settings
/// from it.
/// </summary>
public class FreezerPrefabs : MonoBehaviour
{
    /// <summary>
    /// Swipe detection, the spring that drags the freezer list, and the list's rigidbody.
    /// </summary>
    public class FreezerListParams : MagnetPuzzleController
    {
        // Spring and bodies that move the freezer list
        public Transform SpringBody;            // kinematic body at the finger end of the spring
        public SpringJoint Spring;              // joins SpringBody to the list being dragged
        public Rigidbody SwipeTarget;           // body given the velocity of a swipe
        public bool InterpolateSpringStrength = true;
        public float SpringTime = 1f;
        public float MaxSpringStrength = 35f;
        public float FingerSpringStrength = 35f;    // how rigid the spring is while the finger is down

        // Drag of the list after a swipe
        public float MinSwipeDrag = 10f;
        public float MaxSwipeDrag = 8f;
        public float SwipeDragTime = 1.25f;
        public float FingerDownXDragTime = 0.333f;

        // Dead zones before a drag counts as one
        public float XDeadZonePixels = 20f;
        public float YDeadZonePixels = 30f;
        public float SwipeDeadZoneInchesX = 0.1f;
        public float SwipeDeadZoneInchesY = 0.15f;
        public float HorizontalSwipeMinDistanceSh = 3f;
        public float VerticalSwipeMinDistanceSh = 4f;

        // Swipe recognition from the queued drag samples
        public int SwipeCheckQueueSize = 10;
        public int SwipeCheckQueueSamples = 4;
        public float SwipeCheck_MinTimeSecs = 0.05f;
        public float HorizontalSwipeCheckVelocityMagnitude = 300f;
        public float VerticalSwipeCheckVelocityMagnitude = 300f;
        public float DragDistanceKeepTime = 0.25f;

        // The scrolling list's rigidbody
        public float ScrollListMass = 1f;
        public float ScrollListDrag = 2f;
        public float ScrollListAngularDrag = 0.05f;
        /// <summary>
        /// Taps on list items count only while the list moves slower than this.
        /// </summary>
        public float TapThresholdSpeed = 1f;
    }
}
