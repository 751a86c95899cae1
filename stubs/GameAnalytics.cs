// Stand-in for GameAnalytics: calls accepted, nothing sent.
using UnityEngine;

public class GA : MonoBehaviour
{
    public static GA_API API { get; } = new GA_API();
}

public class GA_API
{
    public GA_Design Design { get; } = new GA_Design();
}

public class GA_Design
{
    public void NewEvent(string eventName) { }
}
