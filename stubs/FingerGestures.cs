// Stand-in for the FingerGestures input plug-in: the events GameManager subscribes, and Touch, which
// the host calls each frame while a finger is down.
#pragma warning disable CS0067 // the events nothing here raises
using System;
using UnityEngine;

public static class FingerGestures
{
    public enum SwipeDirection { Right, Left, Up, Down }

    public static event Action<int, Vector2> OnFingerDown, OnFingerStationaryBegin, OnFingerMoveBegin, OnFingerMove, OnFingerMoveEnd, OnFingerLongPress, OnFingerDragEnd;
    public static event Action<int, Vector2, float> OnFingerStationary, OnFingerStationaryEnd, OnFingerUp;
    public static event Action<int, Vector2, int> OnFingerTap;
    public static event Action<int, Vector2, SwipeDirection, float> OnFingerSwipe;
    public static event Action<int, Vector2, Vector2> OnFingerDragBegin, OnFingerDragMove;
    public static event Action<Vector2> OnLongPress, OnDragEnd, OnTwoFingerLongPress, OnTwoFingerDragEnd;
    public static event Action<Vector2, int> OnTap, OnTwoFingerTap;
    public static event Action<Vector2, SwipeDirection, float> OnSwipe, OnTwoFingerSwipe;
    public static event Action<Vector2, Vector2> OnDragBegin, OnDragMove, OnPinchBegin, OnPinchEnd, OnRotationBegin, OnTwoFingerDragBegin, OnTwoFingerDragMove;
    public static event Action<Vector2, Vector2, float> OnPinchMove, OnRotationMove, OnRotationEnd;

    static Vector2? last;
    static float still;

    /// <summary>The finger's screen position this frame: OnFingerMove when it moved, else OnFingerStationary.</summary>
    public static void Touch(Vector2 pos)
    {
        if (pos.Equals(last))
        {
            still += Time.deltaTime;
            OnFingerStationary?.Invoke(0, pos, still);
        }
        else
        {
            last = pos;
            still = 0;
            OnFingerMove?.Invoke(0, pos);
        }
    }
}
