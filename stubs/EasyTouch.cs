// Stand-in for EasyTouch, the touch gesture add-on: the static gesture events, the instance with
// its list of NGUI cameras, and the host's or a test's finger: Tap raises On_SimpleTap with the
// tapped object as the gesture's pickObject, Drag raises On_Drag with the finger's movement.
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    public static EasyTouch.SimpleTapHandler On_SimpleTap;
    public static EasyTouch.SwipeHandler On_Swipe;
    public static EasyTouch.DragHandler On_Drag;
    public static EasyTouch.PinchInHandler On_PinchIn;
    public static EasyTouch.PinchOutHandler On_PinchOut;
    public static EasyTouch.PinchEndHandler On_PinchEnd;
    public static EasyTouch instance;

    /// <summary>The cameras that draw NGUI widgets.</summary>
    public List<Camera> nGUICameras = new List<Camera>();

    public delegate void DragHandler(Gesture gesture);
    public enum GestureType
    {
        None,
    }
    public delegate void PinchEndHandler(Gesture gesture);
    public delegate void PinchInHandler(Gesture gesture);
    public delegate void PinchOutHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>A short touch on the object.</summary>
    public void Tap(GameObject pickObject)
    {
        On_SimpleTap?.Invoke(new Gesture { pickObject = pickObject });
    }

    /// <summary>A finger moved across the screen by (x, y) pixels.</summary>
    public void Drag(float x, float y)
    {
        On_Drag?.Invoke(new Gesture { deltaPosition = new Vector2(x, y) });
    }
}

public class Gesture
{
    public GameObject pickObject;
    public Vector2 deltaPosition;
}
