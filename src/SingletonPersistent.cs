using UnityEngine;

/// <summary>
/// A Singleton kept across scene loads.
/// </summary>
public class SingletonPersistent<T> : Singleton<T> where T : MonoBehaviour
{
}
