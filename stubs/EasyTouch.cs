// Stand-in for EasyTouch: gesture events raised by the host or tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    public List<Camera> nGUICameras;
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
}

public class Gesture
{
    public GameObject pickObject;
    public Vector2 deltaPosition;
}

