/*
 * Sends a player's score to Game Center when the shared Globals flags allow it, after trying to
 * authenticate the local user on Awake. The authentication callback stores its result, and scores
 * are passed on only while that stored flag is true. A failed report is only logged as a warning.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LeaderboardManager : SingletonPersistent<LeaderboardManager>
{
    private bool gcAuthenticated = false;
    ObscuredString gcLeaderboardName = "grp.battlefleet2.mppoints";

    void Awake()
    {
        if (SingletonPersistent<Globals>.Instance.useGameCenter == true && Social.localUser.authenticated == false)
        {
            Social.localUser.Authenticate(OnAuthenticateGC);
        }
    }

    private void OnAuthenticateGC(bool success)
    {
        gcAuthenticated = success;
        if (success == false)
        { Debug.LogWarning("GameCenter Authentication Failed"); }
    }

    public void ReportScore(LeaderboardTypes leaderboardType, int score)
    {
        // The two platform checks are independent, so with both flags set the score goes down both
        // paths.
        if (SingletonPersistent<Globals>.Instance.useGameCenter == true)
        { ReportScoreGC(score); }
        if (SingletonPersistent<Globals>.Instance.steamEdition == true)
        { ReportScoreSteam(score); }
    }

    private void ReportScoreSteam(int score)
    {
    }

    private void ReportScoreGC(int score)
    {
        if (gcAuthenticated == true)
        {
            Social.ReportScore(score, gcLeaderboardName, OnReportScoreGC);
        }
    }

    private void OnReportScoreGC(bool success)
    {
        if (success == false)
        {
            Debug.LogWarning("GameCenter Reporting Score Failed");
        }
    }
}
