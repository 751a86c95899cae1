// Stand-in for the UnityEngine API (skeleton).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class Application
    {
        public static string loadedLevelName { get; }
        public static NetworkReachability internetReachability { get; }
        public static void LoadLevel(string name) { }
        public static void OpenURL(string url) { }
        public static SystemLanguage systemLanguage { get; }
        public static void RegisterLogCallback(Application.LogCallback handler) { }
        public static void Quit() { }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static RuntimePlatform platform { get; }
        public static bool isPlaying { get; }
        public static bool isMobilePlatform { get; }
        public static bool genuine { get; }
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
    }

    public class AsyncOperation
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { }
        public bool Contains(Vector3 point) { throw new NotImplementedException(); }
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

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public Color(float r, float g, float b, float a) { }
        public static Color white { get; }
        public static Color black { get; }
        public static Color red { get; }
        public static Color green { get; }
        public static Color blue { get; }
        public static Color yellow { get; }
        public static Color clear { get; }
    }

    public class Component : Object
    {
        public Transform transform { get; }
        public GameObject gameObject { get; }
        public Renderer renderer { get; }
        public Collider collider { get; }
        public Camera camera { get; }
        public T GetComponent<T>() { throw new NotImplementedException(); }
        public T GetComponentInChildren<T>() { throw new NotImplementedException(); }
        public T[] GetComponentsInChildren<T>() { throw new NotImplementedException(); }
        public bool CompareTag(string tag) { throw new NotImplementedException(); }
        public void SendMessage(string methodName) { }
        public void SendMessage(string methodName, object value) { }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { }
    }

    public sealed class ContextMenu : System.Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public sealed class Coroutine
    {
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; }
        public static void Log(object message) { }
        public static void LogWarning(object message) { }
        public static void LogError(object message) { }
        public static void LogException(Exception exception) { }
    }

    public sealed class Event
    {
        public static Event current { get; set; }
        public bool isKey { get; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }

    public enum EventType
    {
        KeyDown,
    }

    public sealed class Font : Object
    {
    }

    public sealed class GameObject : Object
    {
        public GameObject(string name) { }
        public Transform transform { get; }
        public int layer { get; set; }
        public string tag { get; set; }
        public bool activeSelf { get; }
        public void SetActive(bool value) { }
        public T AddComponent<T>() where T : Component { throw new NotImplementedException(); }
        public T GetComponent<T>() { throw new NotImplementedException(); }
        public T GetComponentInChildren<T>() { throw new NotImplementedException(); }
        public T[] GetComponentsInChildren<T>() { throw new NotImplementedException(); }
        public T[] GetComponents<T>() { throw new NotImplementedException(); }
        public bool CompareTag(string tag) { throw new NotImplementedException(); }
        public void SendMessage(string methodName) { }
        public void SendMessage(string methodName, object value) { }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
        public void SendMessage(string methodName, SendMessageOptions options) { }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { }
        public static GameObject Find(string name) { throw new NotImplementedException(); }
        public static GameObject FindGameObjectWithTag(string tag) { throw new NotImplementedException(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { throw new NotImplementedException(); }
    }

    public class GUI
    {
        public static GUISkin skin { get; set; }
        public static Color color { get; set; }
        public static Color contentColor { get; set; }
        public static int depth { get; set; }
        public static void Box(Rect position, string text) { }
        public static string TextField(Rect position, string text) { throw new NotImplementedException(); }
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { }
    }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { }
        public string text { get; set; }
    }

    public sealed class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { throw new NotImplementedException(); }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) { throw new NotImplementedException(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { throw new NotImplementedException(); }
        public static void EndScrollView() { }
    }

    public sealed class GUILayoutOption
    {
    }

    public sealed class GUISkin : Object
    {
        public Font font { get; set; }
        public GUIStyle label { get; set; }
    }

    public sealed class GUIStyle
    {
        public Vector2 CalcSize(GUIContent content) { throw new NotImplementedException(); }
    }

    public class GUIUtility
    {
        public static int keyboardControl { get; set; }
        public static object GetStateObject(Type t, int controlID) { throw new NotImplementedException(); }
    }

    public sealed class HideInInspector : System.Attribute
    {
    }

    public enum KeyCode
    {
        Return,
        Tab,
        BackQuote,
        UpArrow,
        DownArrow,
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

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;
        public static float Max(float a, float b) { throw new NotImplementedException(); }
        public static int Max(int a, int b) { throw new NotImplementedException(); }
        public static float Min(float a, float b) { throw new NotImplementedException(); }
        public static int Min(int a, int b) { throw new NotImplementedException(); }
        public static float Clamp(float value, float min, float max) { throw new NotImplementedException(); }
        public static int Clamp(int value, int min, int max) { throw new NotImplementedException(); }
        public static float Abs(float f) { throw new NotImplementedException(); }
        public static int RoundToInt(float f) { throw new NotImplementedException(); }
        public static int FloorToInt(float f) { throw new NotImplementedException(); }
        public static float Atan2(float y, float x) { throw new NotImplementedException(); }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { throw new NotImplementedException(); }
        public Coroutine StartCoroutine(string methodName, object value) { throw new NotImplementedException(); }
        public void StopCoroutine(string methodName) { }
        public void StopCoroutine(IEnumerator routine) { }
        public void StopAllCoroutines() { }
        public void Invoke(string methodName, float time) { }
        public void CancelInvoke(string methodName) { }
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
    }

    public class Object
    {
        public string name { get; set; }
        public static Object Instantiate(Object original) { throw new NotImplementedException(); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { throw new NotImplementedException(); }
        public static void Destroy(Object obj) { }
        public static void DestroyImmediate(Object obj) { }
        public static void DontDestroyOnLoad(Object target) { }
        public static Object[] FindObjectsOfType(Type type) { throw new NotImplementedException(); }
        public static implicit operator bool(Object exists) { throw new NotImplementedException(); }
        public static bool operator ==(Object x, Object y) { throw new NotImplementedException(); }
        public static bool operator !=(Object x, Object y) { throw new NotImplementedException(); }
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; }
        public float startDelay { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; throw new NotImplementedException(); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default; throw new NotImplementedException(); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { throw new NotImplementedException(); }
    }

    public sealed class PlayerPrefs
    {
        public static int GetInt(string key) { throw new NotImplementedException(); }
        public static int GetInt(string key, int defaultValue) { throw new NotImplementedException(); }
        public static void SetInt(string key, int value) { }
        public static float GetFloat(string key, float defaultValue) { throw new NotImplementedException(); }
        public static void SetFloat(string key, float value) { }
        public static string GetString(string key, string defaultValue) { throw new NotImplementedException(); }
        public static void SetString(string key, string value) { }
        public static void DeleteKey(string key) { }
        public static void Save() { }
    }

    public sealed class QualitySettings
    {
        public static int GetQualityLevel() { throw new NotImplementedException(); }
        public static void SetQualityLevel(int index) { }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public struct Quaternion
    {
        public Quaternion(float x, float y, float z, float w) { }
        public static Quaternion identity { get; }
        public Vector3 eulerAngles { get; set; }
        public static Quaternion Euler(float x, float y, float z) { throw new NotImplementedException(); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) { throw new NotImplementedException(); }
        public static bool operator ==(Quaternion lhs, Quaternion rhs) { throw new NotImplementedException(); }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { throw new NotImplementedException(); }
    }

    public sealed class Random
    {
        public static float Range(float min, float max) { throw new NotImplementedException(); }
        public static int Range(int min, int max) { throw new NotImplementedException(); }
    }

    public sealed class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
    }

    public struct RaycastHit
    {
        public Collider collider { get; }
        public Transform transform { get; }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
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
        public RequireComponent(Type requiredComponent) { }
    }

    public sealed class Resources
    {
        public static Object Load(string path) { throw new NotImplementedException(); }
        public static T Load<T>(string path) where T : Object { throw new NotImplementedException(); }
        public static AsyncOperation UnloadUnusedAssets() { throw new NotImplementedException(); }
    }

    public sealed class RPC : System.Attribute
    {
    }

    public enum RuntimePlatform
    {
        IPhonePlayer,
    }

    public sealed class Screen
    {
        public static int width { get; }
        public static int height { get; }
    }

    public enum SendMessageOptions
    {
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
    }

    public sealed class Terrain : Behaviour
    {
        public static Terrain activeTerrain { get; }
        public float heightmapPixelError { get; set; }
        public float SampleHeight(Vector3 worldPosition) { throw new NotImplementedException(); }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
    }

    public class TextEditor
    {
        public void MoveCursorToPosition(Vector2 position) { }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Time
    {
        public static float time { get; }
        public static float deltaTime { get; }
        public static float realtimeSinceStartup { get; }
        public static float unscaledTime { get; }
    }

    public class Transform : Component, System.Collections.IEnumerable
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 forward { get; set; }
        public Vector3 up { get; set; }
        public Transform parent { get; set; }
        public Transform root { get; }
        public Transform Find(string name) { throw new NotImplementedException(); }
        public void Translate(Vector3 translation) { }
        public void Rotate(float xAngle, float yAngle, float zAngle) { }
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { }
        public Vector3 TransformPoint(Vector3 position) { throw new NotImplementedException(); }
        public Vector3 InverseTransformPoint(Vector3 position) { throw new NotImplementedException(); }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { }
        public static Vector2 zero { get; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y, float z) { }
        public static Vector3 zero { get; }
        public static Vector3 forward { get; }
        public float sqrMagnitude { get; }
        public static float Distance(Vector3 a, Vector3 b) { throw new NotImplementedException(); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { throw new NotImplementedException(); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { throw new NotImplementedException(); }
        public static Vector3 operator -(Vector3 a) { throw new NotImplementedException(); }
        public static Vector3 operator *(Vector3 a, float d) { throw new NotImplementedException(); }
        public static Vector3 operator *(float d, Vector3 a) { throw new NotImplementedException(); }
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { throw new NotImplementedException(); }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { throw new NotImplementedException(); }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }

    public sealed class WWW
    {
        public WWW(string url) { }
        public string text { get; }
        public string error { get; }
    }

}
