// Stand-in for NGUI, the UI add-on: widgets, labels, grids, tweens and event listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>NGUI's list: size is the count, buffer the backing array.</summary>
public class BetterList<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
            yield return buffer[i];
    }

    public void Add(T item)
    {
        if (size == buffer.Length)
            Array.Resize(ref buffer, Math.Max(32, buffer.Length * 2));
        buffer[size++] = item;
    }

    public bool Remove(T item)
    {
        int index = Array.IndexOf(buffer, item, 0, size);
        if (index < 0)
            return false;
        size--;
        Array.Copy(buffer, index + 1, buffer, index, size - index);
        buffer[size] = default(T);
        return true;
    }

    public bool Contains(T item)
    {
        return Array.IndexOf(buffer, item, 0, size) >= 0;
    }

    public void Clear()
    {
        size = 0;
    }

    public void Release()
    {
        size = 0;
        buffer = new T[0];
    }

    public T[] ToArray()
    {
        T[] items = new T[size];
        Array.Copy(buffer, items, size);
        return items;
    }
}

public static class NGUIText
{
    public static string EncodeColor(Color c) { throw new NotImplementedException(); }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab) { throw new NotImplementedException(); }
}

public class TweenAlpha : UITweener
{
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;
}

public class TweenScale : UITweener
{
}

public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;
    public static UICamera FindCameraForLayer(int layer) { throw new NotImplementedException(); }
}

public class UIEventListener : MonoBehaviour
{
    public UIEventListener.VoidDelegate onClick;
    public static UIEventListener Get(GameObject go) { throw new NotImplementedException(); }
    public delegate void VoidDelegate(GameObject go);
}

public class UIGrid : MonoBehaviour
{
    public virtual void Reposition() { }
}

public class UILabel : UIWidget
{
    public string text { get; set; }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public float value { get; set; }
    public void ForceUpdate() { }
}

public abstract class UIRect : MonoBehaviour
{
    public void SetAnchor(GameObject go) { }
}

public class UIScrollBar : UISlider
{
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { }
}

public class UISlider : UIProgressBar
{
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; }
}

public class UITable : MonoBehaviour
{
    public virtual void Reposition() { }
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
}

public class UIToggle : MonoBehaviour
{
    public bool value { get; set; }
}

public abstract class UITweener : MonoBehaviour
{
    public float duration;
    public void PlayForward() { }
    public void ResetToBeginning() { }
}

public class UIWidget : UIRect
{
    public UIWidget.AspectRatioSource keepAspectRatio { get; set; }
    public int width { get; set; }
    public Color color { get; set; }
    public virtual void MakePixelPerfect() { }
    public enum AspectRatioSource
    {
        BasedOnWidth,
    }
}

