// Stand-in for iTween, the tweening add-on: MoveTo (to a position or along a path through points),
// MoveBy and RotateAdd run as a component on the object that moves it on the simulated clock, with
// delay, time or speed, the easing, orienttopath, and the onupdate and oncomplete messages; a new
// move (or rotation) replaces the one running; Stop ends them. The camera fades have no screen to
// darken: CameraFadeAdd gives the fade object and the fades do nothing.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds one component that counts down its delay, then takes its start values and each
/// frame applies the eased share of the change not yet applied. It sends onupdate until the end,
/// then removes itself before sending oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
    private enum Kind { MoveTo, MovePath, MoveBy, RotateAdd }

    private static GameObject cameraFade;

    private Kind kind;
    private Hashtable args;
    private bool begun, stopped, local;
    private float delay, waited, time, running, eased;
    private Vector3 amount, from, to;
    private Vector3[] points;

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>"amount" (or "x", "y", "z") in the object's own space.</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveBy);
    }

    /// <summary>To "position" (or "x", "y", "z"), or along "path"; "islocal" for local coordinates.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, args != null && args.ContainsKey("path") ? Kind.MovePath : Kind.MoveTo);
    }

    /// <summary>"amount" (or "x", "y", "z") Euler degrees added in the object's own space.</summary>
    public static void RotateAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.RotateAdd);
    }

    public static void Stop(GameObject target)
    {
        if (target != null)
            foreach (iTween tween in target.GetComponents<iTween>())
                tween.Dispose();
    }

    public static GameObject CameraFadeAdd()
    {
        // A later call returns the same fade object here. iTween's CameraFadeAdd returns null once
        // a fade object exists.
        if (cameraFade == null)
            cameraFade = new GameObject("iTween Camera Fade");
        return cameraFade;
    }

    public static void CameraFadeFrom(Hashtable args)
    {
    }

    public static void CameraFadeTo(float amount, float time)
    {
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null || args == null)
            return;
        Hashtable clean = new Hashtable();
        foreach (DictionaryEntry pair in args)
            clean[pair.Key.ToString().ToLowerInvariant()] = pair.Value;
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = clean;
        tween.delay = Float(clean["delay"], 0f);
    }

    private void Update()
    {
        if (stopped)
            return;
        if (!begun)
        {
            waited += Time.deltaTime;
            if (waited + 1e-4f < delay)
                return;
            // The delay's end sends no onstart message here, unlike iTween. The looptype and
            // ignoretimescale arguments are never read either, so every tween runs once on scaled
            // time.
            Begin();
        }
        else
            running += Time.deltaTime;
        float percentage = time > 0f ? Mathf.Clamp(running / time, 0f, 1f) : 1f;
        Apply(percentage);
        if (percentage < 1f)
        {
            Callback("onupdate");
            return;
        }
        Dispose();
        Callback("oncomplete");
    }

    /// <summary>Takes the start values once the delay is over, and ends a running tween of the same kind.</summary>
    private void Begin()
    {
        begun = true;
        foreach (iTween other in GetComponents<iTween>())
            if (other != this && other.begun && !other.stopped && (other.kind == Kind.RotateAdd) == (kind == Kind.RotateAdd))
                other.Dispose();
        local = args["islocal"] is bool isLocal && isLocal;
        float distance;
        if (kind == Kind.MoveBy || kind == Kind.RotateAdd)
        {
            amount = args["amount"] is Vector3 v ? v : new Vector3(Float(args["x"], 0f), Float(args["y"], 0f), Float(args["z"], 0f));
            distance = amount.magnitude;
        }
        else if (kind == Kind.MoveTo)
        {
            from = local ? transform.localPosition : transform.position;
            to = args["position"] is Vector3 v ? v : args["position"] is Transform t ? (local ? t.localPosition : t.position)
                : new Vector3(Float(args["x"], from.x), Float(args["y"], from.y), Float(args["z"], from.z));
            distance = (to - from).magnitude;
        }
        else
        {
            Vector3[] path = args["path"] as Vector3[] ?? Array.ConvertAll(args["path"] as Transform[] ?? new Transform[0], t => local ? t.localPosition : t.position);
            Vector3 current = local ? transform.localPosition : transform.position;
            if (path.Length > 0 && current != path[0] && !(args["movetopath"] is bool toPath && !toPath))
            {
                Array.Resize(ref path, path.Length + 1);
                Array.Copy(path, 0, path, 1, path.Length - 1);
                path[0] = current;
            }
            if (path.Length < 2)
                path = new[] { current, path.Length > 0 ? path[path.Length - 1] : current };
            points = new Vector3[path.Length + 2];
            Array.Copy(path, 0, points, 1, path.Length);
            points[0] = points[1] + (points[1] - points[2]);
            int last = points.Length - 1;
            points[last] = points[last - 1] + (points[last - 1] - points[last - 2]);
            distance = 0f;
            int samples = path.Length * 20;
            for (int i = 1; i <= samples; i++)
                distance += (Interp((float)i / samples) - Interp((float)(i - 1) / samples)).magnitude;
        }
        time = args.ContainsKey("speed") ? distance / Float(args["speed"], 1f) : Float(args["time"], 1f);
        running = 0f;
        eased = 0f;
    }

    private void Apply(float percentage)
    {
        float e = Ease(percentage);
        switch (kind)
        {
            case Kind.MoveBy:
                transform.Translate(amount * (e - eased));
                break;
            case Kind.RotateAdd:
                Vector3 turn = amount * (e - eased);
                transform.Rotate(turn.x, turn.y, turn.z);
                break;
            case Kind.MoveTo:
                Place(from + (to - from) * e);
                break;
            case Kind.MovePath:
                Vector3 at = Interp(Mathf.Clamp(e, 0f, 1f));
                Place(at);
                if (args["orienttopath"] is bool orient && orient)
                {
                    // The look-ahead is fixed at 0.05 of the run here. iTween reads it from the
                    // "lookahead" argument, with 0.05 only as its default.
                    Vector3 ahead = Interp(Mathf.Clamp(Ease(Mathf.Min(1f, percentage + 0.05f)), 0f, 1f));
                    if (local && transform.parent != null)
                        ahead = transform.parent.TransformPoint(ahead);
                    transform.LookAt(ahead, Vector3.up);
                }
                break;
        }
        eased = e;
    }

    private void Place(Vector3 position)
    {
        if (local)
            transform.localPosition = position;
        else
            transform.position = position;
    }

    /// <summary>The Catmull-Rom spline through the path's points, t from 0 to 1.</summary>
    private Vector3 Interp(float t)
    {
        int sections = points.Length - 3;
        int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
        float u = t * sections - current;
        Vector3 a = points[current], b = points[current + 1], c = points[current + 2], d = points[current + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    /// <summary>The eased fraction; iTween's default is easeOutExpo, an unknown name is linear.</summary>
    private float Ease(float p)
    {
        // Only a string easetype is read here. An iTween.EaseType value, which iTween accepts, is
        // ignored and gives easeOutExpo.
        switch (args["easetype"] as string ?? "easeOutExpo")
        {
            case "easeInQuad":
                return p * p;
            case "easeOutQuad":
                return -p * (p - 2f);
            case "easeInOutQuad":
                return p < 0.5f ? 2f * p * p : -2f * p * p + 4f * p - 1f;
            case "easeOutExpo":
                return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * p);
            default:
                return p;
        }
    }

    private void Callback(string key)
    {
        if (args[key] is string method && method.Length > 0)
        {
            GameObject target = args[key + "target"] as GameObject ?? gameObject;
            target.SendMessage(method, args[key + "params"], SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Dispose()
    {
        stopped = true;
        Destroy(this);
    }

    private static float Float(object value, float fallback)
    {
        return value is IConvertible number ? Convert.ToSingle(number) : fallback;
    }
}
