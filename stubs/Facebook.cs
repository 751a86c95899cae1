// Stand-in for the Facebook SDK (6.x): Init completes at once, nobody is ever signed in (Login
// answers with an error and a cancelled result), ActivateApp is accepted; nothing is sent.
using System;

public sealed class FB
{
    private const string NotSignedIn = "Not signed in: Facebook is not available.";

    public static bool IsLoggedIn
    {
        get { return false; }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        onInitComplete?.Invoke();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        callback?.Invoke(new FBResult("{\"is_logged_in\":false,\"user_id\":\"\",\"access_token\":\"\",\"cancelled\":true}", NotSignedIn));
    }

    public static void ActivateApp() { }
}

public delegate void HideUnityDelegate(bool isGameShown);

public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

/// <summary>The answer to a call: Text the service's JSON, Error set when the call failed.</summary>
public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; }

    public string Error { get; }
}
