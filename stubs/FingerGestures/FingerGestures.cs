// Stand-in for the FingerGestures package: its gesture events, raised by the host's input (the touch screen's stand-in).
using UnityEngine;

public static class FingerGestures
{
    public delegate void DragMoveEventHandler(Vector2 fingerPos, Vector2 delta);
    public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

    public static event DragMoveEventHandler OnDragMove;
    public static event PinchMoveEventHandler OnPinchMove;
    public static event DragMoveEventHandler OnTwoFingerDragMove;

    /// <summary>Host side: one finger moved by delta.</summary>
    public static void RaiseDragMove(Vector2 fingerPos, Vector2 delta) { if (OnDragMove != null) OnDragMove(fingerPos, delta); }
    /// <summary>Host side: two fingers moved apart by delta.</summary>
    public static void RaisePinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta) { if (OnPinchMove != null) OnPinchMove(fingerPos1, fingerPos2, delta); }
    /// <summary>Host side: two fingers moved together by delta.</summary>
    public static void RaiseTwoFingerDragMove(Vector2 fingerPos, Vector2 delta) { if (OnTwoFingerDragMove != null) OnTwoFingerDragMove(fingerPos, delta); }
}
