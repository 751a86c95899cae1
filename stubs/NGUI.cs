// Stand-in for NGUI, the UI add-on: widgets that keep their values, labels that show their new
// text on the screen (Screen.Print), progress bars and sliders with onChange, toggles with groups,
// grids and tables that lay out their children, tweens that animate on the simulated clock, event
// listeners, UICamera's selection and lookup, AddChild.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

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

/// <summary>NGUI's callback holder, as in an onChange list.</summary>
public class EventDelegate
{
    private readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public delegate void Callback();

    internal static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToList())
        {
            try
            {
                d?.callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

public static class NGUIText
{
    /// <summary>The colour as NGUI's "RRGGBB" hex, as used in [RRGGBB]text[-].</summary>
    public static string EncodeColor(Color c)
    {
        Func<float, int> channel = v => Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
        return channel(c.r).ToString("X2") + channel(c.g).ToString("X2") + channel(c.b).ToString("X2");
    }

    private static readonly Regex markup = new Regex(@"\[(?:[0-9A-Fa-f]{6}(?:[0-9A-Fa-f]{2})?|-|/?[bisuc]|/?sub|/?sup|url=[^\]]*|/url)\]");

    /// <summary>The text as shown: without NGUI's colour and style markup.</summary>
    internal static string StripSymbols(string text)
    {
        return markup.Replace(text, "");
    }
}

public static class NGUITools
{
    /// <summary>A copy of the prefab (a new empty object when there is none) as a child of parent, on parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Lays out the active children in order: left to right, maxPerLine to a row (0: one row).</summary>
    internal static void Layout(Transform parent, float cellWidth, float cellHeight, int maxPerLine)
    {
        int i = 0;
        foreach (Transform child in parent.children.Where(c => !c.destroyed && c.gameObject.activeSelf).ToList())
        {
            int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
            i++;
        }
    }
}

public class TweenAlpha : UITweener
{
}

/// <summary>Animates the local position from `from` to `to`.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

/// <summary>Animates the local Euler angles from `from` to `to`.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.Euler(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor));
    }
}

public class TweenScale : UITweener
{
}

public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;

    /// <summary>The first active UICamera on an object of that layer, else the first active one.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        List<UICamera> cameras = Object.FindObjectsOfType(typeof(UICamera)).Cast<UICamera>().Where(c => c.enabled).ToList();
        return cameras.FirstOrDefault(c => c.gameObject.layer == layer) ?? cameras.FirstOrDefault();
    }
}

/// <summary>A click on the object (NGUI's OnClick message) calls onClick.</summary>
public class UIEventListener : MonoBehaviour
{
    public UIEventListener.VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }

    private void OnClick()
    {
        onClick?.Invoke(gameObject);
    }

    public delegate void VoidDelegate(GameObject go);
}

/// <summary>Reposition lays out the active children in cells (set cellWidth, cellHeight, maxPerLine by name).</summary>
public class UIGrid : MonoBehaviour
{
    private float cellWidth = 200f;
    private float cellHeight = 200f;
    private int maxPerLine;

    public virtual void Reposition()
    {
        NGUITools.Layout(transform, cellWidth, cellHeight, maxPerLine);
    }
}

/// <summary>The text shows on screen: a new, non-empty text of a label in view is printed.</summary>
public class UILabel : UIWidget
{
    private string shown = "";

    public string text
    {
        get { return shown; }
        set
        {
            string before = shown;
            shown = value ?? "";
            if (shown != before && shown.Length > 0 && PlayerLoop.IsLive(this))
            {
                string visible = NGUIText.StripSymbols(shown);
                if (visible.Trim().Length > 0)
                    Screen.Print(visible);
            }
        }
    }
}

/// <summary>Setting value (0..1) runs onChange with UIProgressBar.current set to this bar.</summary>
public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float clamped = Mathf.Clamp(value, 0f, 1f);
            if (clamped == mValue)
                return;
            mValue = clamped;
            if (current == null && onChange.Count > 0)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    public void ForceUpdate()
    {
    }
}

public abstract class UIRect : MonoBehaviour
{
    private GameObject anchor;

    public void SetAnchor(GameObject go)
    {
        anchor = go;
    }
}

public class UIScrollBar : UISlider
{
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}

public class UISlider : UIProgressBar
{
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; }
}

/// <summary>Reposition stacks the active children in one column (set rowHeight by name).</summary>
public class UITable : MonoBehaviour
{
    private float rowHeight = 100f;

    public virtual void Reposition()
    {
        NGUITools.Layout(transform, 0f, rowHeight, 1);
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
}

/// <summary>Turning a toggle on turns off the others of its group (set group by name; 0 is none).</summary>
public class UIToggle : MonoBehaviour
{
    private bool mValue;
    private int group;

    public bool value
    {
        get { return mValue; }
        set
        {
            mValue = value;
            if (value && group != 0)
                foreach (UIToggle other in Object.FindObjectsOfType(typeof(UIToggle)).Cast<UIToggle>())
                    if (other != this && other.group == group)
                        other.mValue = false;
        }
    }
}

/// <summary>
/// Plays once from the start to the end over duration seconds of the simulated clock while
/// enabled, then disables itself. A tween starts disabled, as the game's prefabs have them:
/// enabling it or PlayForward starts it.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    private float factor;

    protected UITweener()
    {
        enabled = false;
    }

    public void PlayForward()
    {
        enabled = true;
        OnUpdate(factor);
    }

    public void ResetToBeginning()
    {
        factor = 0f;
        OnUpdate(0f);
    }

    protected virtual void OnUpdate(float factor)
    {
    }

    private void Update()
    {
        factor = duration > 0f ? factor + Time.deltaTime / duration : 1f;
        if (factor >= 1f)
        {
            factor = 1f;
            OnUpdate(1f);
            enabled = false;
        }
        else
            OnUpdate(factor);
    }
}

/// <summary>A widget keeps its colour and size; MakePixelPerfect has no art to size to.</summary>
public class UIWidget : UIRect
{
    public UIWidget.AspectRatioSource keepAspectRatio { get; set; }
    public int width { get; set; } = 100;
    public Color color { get; set; } = Color.white;

    public virtual void MakePixelPerfect()
    {
    }

    public enum AspectRatioSource
    {
        BasedOnWidth,
    }
}
