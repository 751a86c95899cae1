// Stand-in for the rest of the UnityEngine API the game uses: attributes, enums, rendering,
// colliders and physics queries, navigation, terrain and Social.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class Camera : Behaviour
    {
        public Vector3 WorldToViewportPoint(Vector3 position) { throw new NotImplementedException(); }
        public Vector3 ViewportToWorldPoint(Vector3 position) { throw new NotImplementedException(); }
    }

    public sealed class CapsuleCollider : Collider
    {
        public float radius { get; set; }
        public float height { get; set; }
    }

    public class Collider : Component
    {
        public Vector3 ClosestPointOnBounds(Vector3 position) { throw new NotImplementedException(); }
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

    public class Material : Object
    {
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public void SetColor(string propertyName, Color color) { }
        public void SetFloat(string propertyName, float value) { }
        public void SetInt(string propertyName, int value) { }
    }

    public sealed class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) { hit = default; throw new NotImplementedException(); }
    }

    public struct NavMeshHit
    {
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; }
        public float startDelay { get; set; }
    }

    public static class Physics
    {
        /// <summary>Trigger enter, stay and exit between overlapping colliders, once a fixed step.</summary>
        internal static void FixedStep() { }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; throw new NotImplementedException(); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default; throw new NotImplementedException(); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { throw new NotImplementedException(); }
    }

    public sealed class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public struct RaycastHit
    {
        public Collider collider { get; }
        public Transform transform { get; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
        public bool castShadows { get; set; }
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

    public static class Social
    {
        public static UnityEngine.SocialPlatforms.ILocalUser localUser { get; }
        public static void ReportScore(long score, string board, Action<bool> callback) { }
    }

    public enum SystemLanguage
    {
        English = 10,
    }

    public sealed class Terrain : Behaviour
    {
        public static Terrain activeTerrain { get; }
        public float heightmapPixelError { get; set; }
        public float SampleHeight(Vector3 worldPosition) { throw new NotImplementedException(); }
    }
}
