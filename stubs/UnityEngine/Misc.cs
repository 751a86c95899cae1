// Stand-in for the rest of the UnityEngine API the game uses: attributes, enums, the camera's
// perspective projection, materials that keep their values, colliders (capsules) with physics
// queries and trigger messages, the water plane as the navmesh, a flat terrain, and Social.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>A perspective camera looking along its transform's forward axis.</summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>Viewport x and y in 0..1 across the view, z the distance along the view direction.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Math.Abs(local.z) < 1e-6f ? (local.z < 0 ? -1e-6f : 1e-6f) : local.z;
            float halfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(0.5f + local.x / (depth * halfHeight * aspect) / 2f, 0.5f + local.y / (depth * halfHeight) / 2f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect * position.z, (position.y - 0.5f) * 2f * halfHeight * position.z, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    /// <summary>
    /// A capsule: a segment along the local axis `direction` (0 X, 1 Y, 2 Z) through `center`,
    /// swept by the radius; the transform's position, rotation and lossy scale place it in the
    /// world. A scene sets `center` and `direction` by name, as a scene file would.
    /// </summary>
    public sealed class CapsuleCollider : Collider
    {
        private Vector3 center = Vector3.zero;
        private int direction = 1;

        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override bool Shape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 scale = transform.lossyScale;
            float[] s = { Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z) };
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(0f, height * s[direction] / 2f - r);
            Vector3 middle = transform.TransformPoint(center);
            Vector3 along = transform.rotation * axis * half;
            a = middle - along;
            b = middle + along;
            return true;
        }
    }

    /// <summary>A bare collider has no shape: the physics queries and triggers pass it by.</summary>
    public class Collider : Component
    {
        internal virtual bool Shape(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.position;
            r = 0f;
            return false;
        }

        /// <summary>The closest point of the collider's world bounding box.</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Shape(out Vector3 a, out Vector3 b, out float r);
            Vector3 min = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
            Vector3 max = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
            return new Bounds((min + max) * 0.5f, max - min).ClosestPoint(position);
        }
    }

    public sealed class ContextMenu : System.Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public sealed class HideInInspector : System.Attribute
    {
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    /// <summary>A material keeps the values set on it, by shader property name.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal Renderer owner;

        public Color color
        {
            get { return properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white; }
            set { properties["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return properties.TryGetValue("_MainTex", out object t) ? (Texture)t : null; }
            set { properties["_MainTex"] = value; }
        }

        public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetInt(string propertyName, int value) { properties[propertyName] = value; }

        internal Material Copy(Renderer newOwner)
        {
            Material copy = new Material { name = name + " (Instance)", owner = newOwner };
            foreach (KeyValuePair<string, object> pair in properties)
                copy.properties[pair.Key] = pair.Value;
            return copy;
        }
    }

    /// <summary>The navmesh is the water plane (y 0) outside the colliders of the terrain layer.</summary>
    public sealed class NavMesh
    {
        public const int AllAreas = -1;
        internal const int TerrainLayer = 9;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Vector3 onWater = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            hit = new NavMeshHit { position = onWater };
            if (Math.Abs(sourcePosition.y) > maxDistance)
                return false;
            return !Physics.Colliders(1 << TerrainLayer).Any(c => c.Shape(out Vector3 a, out Vector3 b, out float r) && Physics.DistanceToSegment(onWater, a, b) <= r);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public float startDelay { get; set; }
    }

    /// <summary>
    /// Queries against the shaped colliders of active objects whose layer is in the mask, and
    /// trigger messages between overlapping colliders. No collider is a trigger in the game's
    /// scenes and there are no rigidbodies, so every overlapping pair of colliders of different
    /// hierarchies (roots) counts as touching.
    /// </summary>
    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static Dictionary<Collider, Vector3> lastCenters = new Dictionary<Collider, Vector3>();

        /// <summary>Farther than this in one step is a jump, not a move: no sweep between the two places.</summary>
        private const float MaxSweep = 500f;

        private struct Body
        {
            public Collider collider;
            public Vector3 a, b, move;
            public float r;
        }

        /// <summary>
        /// Trigger enter, stay and exit between overlapping colliders, once a fixed step, sent to
        /// the behaviours of both objects with the other collider. A pair that met in between the
        /// last step and this one (a fast mover passing through) enters too.
        /// </summary>
        internal static void FixedStep()
        {
            List<Body> bodies = new List<Body>();
            Dictionary<Collider, Vector3> centers = new Dictionary<Collider, Vector3>();
            foreach (Collider c in Colliders(-1))
            {
                if (!c.Shape(out Vector3 a, out Vector3 b, out float r))
                    continue;
                Vector3 center = (a + b) * 0.5f;
                centers[c] = center;
                Vector3 move = lastCenters.TryGetValue(c, out Vector3 last) && (center - last).magnitude <= MaxSweep ? center - last : Vector3.zero;
                bodies.Add(new Body { collider = c, a = a, b = b, r = r, move = move });
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                    if (bodies[i].collider.transform.root != bodies[j].collider.transform.root && Touch(bodies[i], bodies[j]))
                        now.Add((bodies[i].collider, bodies[j].collider));
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            lastCenters = centers;
            foreach ((Collider x, Collider y) in before)
                if (!now.Contains((x, y)) && !now.Contains((y, x)) && Alive(x) && Alive(y))
                    SendBoth("OnTriggerExit", x, y);
            foreach ((Collider x, Collider y) in now)
                SendBoth(before.Contains((x, y)) || before.Contains((y, x)) ? "OnTriggerStay" : "OnTriggerEnter", x, y);
        }

        private static bool Touch(Body p, Body q)
        {
            float reach = p.r + q.r;
            Vector3 relative = p.move - q.move;
            float spread = ((p.b - p.a).magnitude + (q.b - q.a).magnitude) / 2f + reach + relative.magnitude;
            if (((p.a + p.b) * 0.5f - (q.a + q.b) * 0.5f).magnitude > spread)
                return false;
            if (SegmentDistance(p.a, p.b, q.a, q.b, out _, out _) <= reach)
                return true;
            int steps = Math.Min(16, (int)Math.Ceiling(relative.magnitude / Math.Max(0.1f, reach / 2f)));
            for (int k = 1; k < steps; k++)
            {
                Vector3 back = relative * (1f - (float)k / steps);
                if (SegmentDistance(p.a - back, p.b - back, q.a, q.b, out _, out _) <= reach)
                    return true;
            }
            return false;
        }

        private static bool Alive(Collider c)
        {
            return c != null && c.gameObject.activeInHierarchy;
        }

        private static void SendBoth(string message, Collider x, Collider y)
        {
            if (Alive(x) && Alive(y))
                Messages.Send(x.gameObject, message, y);
            if (Alive(x) && Alive(y))
                Messages.Send(y.gameObject, message, x);
        }

        /// <summary>The colliders of active objects whose layer is in the mask, in scene order.</summary>
        internal static List<Collider> Colliders(int layerMask)
        {
            return PlayerLoop.Active().Where(g => (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => !c.destroyed).ToList();
        }

        /// <summary>The nearest collider the ray enters within maxDistance; one the ray starts inside is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float length = float.IsInfinity(maxDistance) ? 1e7f : maxDistance;
            Vector3 start = ray.origin, end = ray.origin + ray.direction * length;
            float nearest = float.MaxValue;
            foreach (Collider c in Colliders(layerMask))
            {
                if (!c.Shape(out Vector3 a, out Vector3 b, out float r) || DistanceToSegment(start, a, b) <= r)
                    continue;
                if (SegmentDistance(start, end, a, b, out float closest, out _) > r)
                    continue;
                float lo = 0f, hi = closest;
                for (int i = 0; i < 40; i++)
                {
                    float mid = (lo + hi) / 2f;
                    if (DistanceToSegment(start + (end - start) * mid, a, b) <= r)
                        hi = mid;
                    else
                        lo = mid;
                }
                float distance = hi * length;
                if (distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(distance), distance = distance };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            float length = (end - start).magnitude;
            if (length <= 0f)
            {
                hitInfo = default;
                return false;
            }
            return Raycast(new Ray(start, end - start), out hitInfo, length, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => c.Shape(out Vector3 a, out Vector3 b, out float r) && DistanceToSegment(position, a, b) <= r + radius).ToArray();
        }

        internal static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float lengthSq = Vector3.Dot(ab, ab);
            float t = lengthSq <= 1e-12f ? 0f : Mathf.Clamp(Vector3.Dot(p - a, ab) / lengthSq, 0f, 1f);
            return (p - (a + ab * t)).magnitude;
        }

        /// <summary>The distance between segments p1-q1 and p2-q2, with the closest points' parameters on each.</summary>
        internal static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out float s, out float t)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            const float eps = 1e-12f;
            if (a <= eps && e <= eps)
            {
                s = t = 0f;
                return r.magnitude;
            }
            if (a <= eps)
            {
                s = 0f;
                t = Mathf.Clamp(f / e, 0f, 1f);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps)
                {
                    t = 0f;
                    s = Mathf.Clamp(-c / a, 0f, 1f);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > eps ? Mathf.Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp(-c / a, 0f, 1f);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp((b - c) / a, 0f, 1f);
                    }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }
    }

    public sealed class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }

        internal Vector3 point { get; set; }
        internal float distance { get; set; }
    }

    /// <summary>
    /// sharedMaterial is the material the renderer was given (a blank one if none); material is
    /// this renderer's own copy of it, made on first use, as the engine does.
    /// </summary>
    public class Renderer : Component
    {
        private Material assigned;

        public Material material
        {
            get
            {
                if (assigned == null || assigned.owner != this)
                    assigned = assigned == null ? new Material { owner = this } : assigned.Copy(this);
                return assigned;
            }
            set { assigned = value; }
        }

        public Material sharedMaterial
        {
            get { return assigned ?? (assigned = new Material()); }
            set { assigned = value; }
        }

        public bool castShadows { get; set; } = true;
    }

    public sealed class RenderSettings
    {
        public static Color fogColor { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public readonly Type requiredComponent;

        public RequireComponent(Type requiredComponent)
        {
            this.requiredComponent = requiredComponent;
        }
    }

    public sealed class RPC : System.Attribute
    {
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxPlayer = 13,
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public sealed class SerializeField : System.Attribute
    {
    }

    /// <summary>
    /// The social platform in use (Active, Game Center's stand-in unless one is set) answers for
    /// the local user, scores and the achievements screen.
    /// </summary>
    public static class Social
    {
        public static UnityEngine.SocialPlatforms.ISocialPlatform Active { get; set; } = new UnityEngine.SocialPlatforms.GameCenterPlatform();

        public static UnityEngine.SocialPlatforms.ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hugarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        Unknown = 40,
    }

    /// <summary>
    /// A flat terrain: its heightmap is `height` everywhere (0 unless a scene sets it by name),
    /// which SampleHeight answers relative to the terrain's own position, as the engine does.
    /// </summary>
    public sealed class Terrain : Behaviour
    {
        private float height;

        public static Terrain activeTerrain
        {
            get { return Object.FindObjectsOfType(typeof(Terrain)).Cast<Terrain>().FirstOrDefault(t => t.enabled); }
        }

        public float heightmapPixelError { get; set; } = 5f;

        public float SampleHeight(Vector3 worldPosition)
        {
            float lowered = height;
            foreach ((Vector3 centre, float radius, float depth) in craters)
                if (new Vector2(worldPosition.x - centre.x, worldPosition.z - centre.z).magnitude <= radius)
                    lowered -= depth;
            return lowered;
        }

        private readonly List<(Vector3, float, float)> craters = new List<(Vector3, float, float)>();

        /// <summary>Lowers the ground by depth within radius of the point.</summary>
        internal void Lower(Vector3 point, float radius, float depth)
        {
            craters.Add((point, radius, depth));
        }
    }
}
