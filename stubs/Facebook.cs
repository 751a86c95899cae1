// Stand-in for the Facebook SDK (6.x): Init completes at once, nobody is signed in (Login
// answers with an error and a cancelled result) unless a test's own call sets the account Login
// signs in, ActivateApp is accepted; nothing is sent.
using System;

public sealed class FB
{
    private const string NotSignedIn = "Not signed in: Facebook is not available.";

    /// <summary>The Facebook id Login signs in: none, so nobody, unless a test sets one.</summary>
    public static string testUserId;

    public static bool IsLoggedIn { get; private set; }

    public static string UserId
    {
        get { return IsLoggedIn ? testUserId : ""; }
    }

    public static string AccessToken
    {
        get { return IsLoggedIn ? "token-" + testUserId : ""; }
    }

    public static DateTime AccessTokenExpiresAt
    {
        get { return DateTime.UtcNow.AddDays(60); }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        onInitComplete?.Invoke();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        IsLoggedIn = testUserId != null;
        callback?.Invoke(new FBResult("{\"is_logged_in\":" + (IsLoggedIn ? "true" : "false") + ",\"user_id\":\"" + UserId + "\",\"access_token\":\"" + AccessToken + "\",\"cancelled\":" + (IsLoggedIn ? "false" : "true") + "}", IsLoggedIn ? null : NotSignedIn));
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
