/*
 * Drives the sign-in, profile, tournament and newsletter services end to end through the same text
 * commands the views accept, then checks both view state and the injected services. SignUp and
 * SignIn replay the authenticate view's command sequence, Wait runs frames until a UnityTask has
 * settled, and Match builds tournament records with known winners and dates. Every test starts
 * with Boot, and Restart is used to prove what survives into a new session, such as the remembered
 * name and region or a saved profile.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Foundation;
using Mvvm;
using UnityEngine;
using Xunit;

/// <summary>
/// The online services behind the genuine check: the views and services are driven directly.
/// </summary>
public class OnlineTests : GameTest
{
    /// <summary>
    /// Expression-bodied, so Injector is queried on every access; after Restart these read through
    /// Injector again instead of through a reference captured earlier.
    /// </summary>
    private static IAuthentication Auth => Injector.GetFirst<IAuthentication>();
    private static IUserService Users => Injector.GetFirst<IUserService>();

    /// <summary>
    /// Every account is created with the password secret1, which later tests rely on when they sign
    /// back in.
    /// </summary>
    private void SignUp(string name, string email)
    {
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Username " + name);
        Ui("BFAuthenticateView.Password secret1");
        Ui("BFAuthenticateView.Email " + email);
        Ui("BFAuthenticateView.Register");
    }

    private void SignIn(string name, string password)
    {
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Username " + name);
        Ui("BFAuthenticateView.Password " + password);
        Ui("BFAuthenticateView.SignIn");
    }

    /// <summary>
    /// Three frames are run, then the task must be finished and error-free, with its Message as the
    /// failure text; a task still busy fails the test instead of yielding a default Result.
    /// </summary>
    private static T Wait<T>(UnityTask<T> task)
    {
        PlayerLoop.RunFrames(3);
        Assert.False(task.IsBusy);
        Assert.False(task.Error, task.Message);
        return task.Result;
    }

    /// <summary>
    /// The first user is always the winner, and player i earns 100 + i prestige, so for ann and bob
    /// ann earns 100 and bob 101. Start and end fall on the given day twenty minutes apart, which
    /// lets the paging test order matches by day.
    /// </summary>
    private static TournamentRecord Match(string id, int day, params string[] users)
    {
        return new TournamentRecord
        {
            MatchId = id, MapName = "Midway", Turns = 12, TurnLimit = 30, Prestige = 800, WinnerId = users[0],
            StartedOn = new DateTime(2024, 5, day, 10, 0, 0, DateTimeKind.Utc), EndedOn = new DateTime(2024, 5, day, 10, 20, 0, DateTimeKind.Utc),
            Players = users.Select((u, i) => new TournamentPlayer { MatchId = id, UserId = u, IsWinner = i == 0, PrestigeEarned = 100 + i, Faction = FactionType.JP }).ToArray()
        };
    }

    // Job 19
    [Fact]
    public void PlayerSignsUpOutAndInAndIsRemembered()
    {
        Boot();
        BFAuthenticateView view = View<BFAuthenticateView>();
        SignUp("ann", "ann@example.com");
        Assert.False(view.IsOpen);
        Assert.True(Auth.IsAuthenticated && Auth.IsRegistered);
        Assert.Equal("ann", Injector.GetFirst<IPlayerService>().LocalPlayer.UserName);

        // Opening the view and going Back signs the player out, as the next assertion checks.
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Back");
        Assert.False(Auth.IsAuthenticated);

        // A wrong password keeps the view open with an error; the Facebook attempt then fails with
        // its own message and still leaves the player signed out.
        SignIn("ann", "wrong");
        Assert.True(view.IsOpen);
        Assert.Equal("Invalid username/password.", view.ErrorMessage);
        Ui("BFAuthenticateView.Facebook");
        Assert.Equal("Not signed in: Facebook is not available.", view.ErrorMessage);
        Assert.False(Auth.IsAuthenticated);
        // No frames are run, so Reset must already be neither busy nor failed when it returns.
        UnityTask reset = Auth.Reset("ann@example.com");
        Assert.False(reset.IsBusy || reset.Error);

        // The username is still ann from the failed attempt, so only the password and region need
        // setting.
        Ui("BFAuthenticateView.Password secret1");
        Ui("BFAuthenticateView.CloudRegion EU");
        Ui("BFAuthenticateView.SignIn");
        Assert.True(Auth.IsAuthenticated);
        Assert.False(view.IsOpen);

        // Remember-me keeps the name and the region, never the password.
        Assert.DoesNotContain("secret1", System.IO.File.ReadAllText(System.IO.Path.Combine(dataFolder, "playerprefs.txt")));
        Restart();
        Ui("BFAuthenticateView.Open");
        // Fetched again because the earlier reference belongs to the session before Restart.
        view = View<BFAuthenticateView>();
        Assert.Equal(("ann", "", CloudServerRegion.EU), (view.Username, view.Password, view.CloudRegion));
        Ui("BFAuthenticateView.Password secret1");
        Ui("BFAuthenticateView.SignIn");
        Assert.True(Auth.IsAuthenticated);
        Assert.Equal("ann", Auth.UserName);
    }

    [Fact]
    public void FacebookSignsInTheAccountOfThatFacebookUser()
    {
        Boot();
        BFAuthenticateView view = View<BFAuthenticateView>();
        // With a fixed test user id, signing out and in again through Facebook must land on the
        // same UserId, so the account follows that id instead of being created anew.
        FB.testUserId = "1001";
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Facebook");
        Assert.False(view.IsOpen);
        Assert.True(Auth.IsAuthenticated);
        string user = Auth.UserId;

        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Back");
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Facebook");
        Assert.Equal(user, Auth.UserId);
    }

    // Job 20
    [Fact]
    public void ProfileIsCreatedSavedAndRankedFromPrestige()
    {
        Boot();
        SignUp("ann", "ann@example.com");
        // A fresh account loads with 0 prestige and the lowest rank.
        Ui("ParseUserService.LoadAsync");
        Assert.Equal(("ann", 0, "Seaman Recruit"), (Users.Profile.UserName, Users.Profile.Prestige, Users.Profile.RankName));

        // Both the prestige and the cD value set on Globals.Instance must come back after Restart,
        // so Save takes cD from Globals rather than from the profile.
        Users.Profile.Prestige += 250;
        Globals.Instance.cD = 2;
        Users.Save();
        // Two frames let the save settle before Restart discards the session.
        PlayerLoop.RunFrames(2);

        Restart();
        SignIn("ann", "secret1");
        Ui("ParseUserService.LoadAsync");
        IUserProfile profile = Users.Profile;
        Assert.Equal((250, 2, "English"), (profile.Prestige, profile.cD, profile.language));
        // 250 prestige sits in Petty Officer, with Chief Petty Officer next at 500.
        Assert.Equal(("Petty Officer", "Chief Petty Officer", 500), (profile.RankName, profile.RankNextName, profile.PrestigeNext));
        Assert.NotNull(profile.Badge);
        // Loading the profile also copies its prestige onto the local player.
        Assert.Equal(250, Injector.GetFirst<IPlayerService>().LocalPlayer.Prestige);
        // Asked through the ui lines, a profile and a rank show their properties and fields.
        Assert.Contains("UserName = ann, Prestige = 250", Ui("ParseUserService.GetProfiles an 10 0"));
        Assert.Contains("Name = Petty Officer", Ui("BadgeService.CalcRank 250"));
    }

    // Job 21
    [Fact]
    public void TournamentRecordIsSavedAndListed()
    {
        Boot();
        ITournamentService tournaments = Injector.GetFirst<ITournamentService>();
        UnityTask save = tournaments.Save(Match("m1", 3, "ann", "bob"));
        PlayerLoop.RunFrames(2);
        Assert.False(save.IsBusy || save.Error);

        // GetAllMatches takes a count then an offset; with one saved match a count of 10 from
        // offset 0 returns exactly that match.
        TournamentRecord record = Wait(tournaments.GetAllMatches(10, 0)).Single();
        Assert.Equal(("m1", "Midway", 12, "ann"), (record.MatchId, record.MapName, record.Turns, record.WinnerId));
        Assert.Equal(new[] { "ann", "bob" }, record.Players.Select(p => p.UserId));
        Assert.Equal("m1", Wait(tournaments.GetPlayerMatches("bob", 10, 0)).Single().MatchId);
        // A listing that succeeds raises no error notice.
        Assert.DoesNotContain(View<BFNoticeView>().Notices, n => n.Style == NoticeStyle.Error);
    }

    // Job 25
    [Fact]
    public void NewsletterSubscribesAnAddressOnce()
    {
        Boot();
        BFSubscribeView view = View<BFSubscribeView>();
        Ui("BFSubscribeView.Email ann@example.com");
        // The same address is sent twice: the first send shows a success notice, the second
        // reports a duplicate, and the busy flag is cleared both times.
        Ui("BFSubscribeView.SendAsync");
        Assert.Contains(View<BFNoticeView>().Notices, n => n.Style == NoticeStyle.Success && n.Message.Contains("Thank you for subscribing!"));
        Assert.False(view.IsBusy);

        Ui("BFSubscribeView.SendAsync");
        Assert.Equal("This address is already subscribed.", view.ErrorMessage);
        Assert.False(view.IsBusy);
    }

    [Fact]
    public void FailedSignUpsLeaveThePlayerSignedOutAndForgottenWithoutRememberMe()
    {
        Boot();
        BFAuthenticateView view = View<BFAuthenticateView>();
        SignUp("ann", "ann@example.com");
        // Back signs ann out, so the failing sign-ups below start unauthenticated.
        Ui("BFAuthenticateView.Back");

        // A taken username is refused even with a different address.
        SignUp("ann", "other@example.com");
        Assert.Equal("Account already exists for this username.", view.ErrorMessage);
        SignUp("cy", "not-an-address");
        Assert.Equal("Email address format is invalid.", view.ErrorMessage);
        Assert.True(view.IsOpen);
        Assert.False(Auth.IsAuthenticated);
        // With every attempt failed, the local player keeps a null UserId.
        Assert.Null(Injector.GetFirst<IPlayerService>().LocalPlayer.UserId);

        // Closing applies the region to the network service; without remember-me nothing is kept.
        Ui("BFAuthenticateView.CloudRegion Asia");
        Ui("BFAuthenticateView.RememberMe false");
        Ui("BFAuthenticateView.Back");
        // The region is read from the private _region field of PhotonNetworkService by reflection,
        // so renaming that field breaks this test.
        object region = typeof(PhotonNetworkService).GetField("_region", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Injector.GetFirst<INetworkService>());
        Assert.Equal(CloudRegionCode.asia, region);
        Restart();
        Ui("BFAuthenticateView.Open");
        view = View<BFAuthenticateView>();
        // After a Restart without remember-me, the view is back to empty fields, the US region and
        // remember-me switched on.
        Assert.Equal(("", "", CloudServerRegion.US, true), (view.Username, view.Password, view.CloudRegion, view.RememberMe));
    }

    /// <summary>
    /// Welcome step for these tests: it yields once, then adds 60 prestige to the profile it is
    /// shown.
    /// </summary>
    private class WelcomeGift : LobbyBehaviour, IUserWelcome
    {
        public int Index => 0;

        public IEnumerator ShowWelcomeUI(IUserProfile profile)
        {
            yield return 1;
            profile.Prestige += 60;
        }
    }

    [Fact]
    public void ProfileIsFoundOnceKeepsWelcomeChangesAndAnswersQueries()
    {
        Boot();
        // Created before bob signs up, so bob's first load runs the welcome; his prestige of 60
        // below shows it ran once.
        new GameObject("Welcome").AddComponent<WelcomeGift>();
        SignUp("bob", "bob@example.com");
        Ui("ParseUserService.LoadAsync");
        Ui("BFAuthenticateView.Back");
        SignUp("annie", "annie@example.com");
        Ui("ParseUserService.LoadAsync");
        Users.Profile.Prestige = 30000;
        Users.Save();
        // Loading again must keep the saved 30000 instead of rerunning the welcome or restoring
        // older values.
        Ui("ParseUserService.LoadAsync");
        Assert.Equal(30000, Users.Profile.Prestige);
        Assert.True(Users.Profile.IsRankComplete);
        Assert.Equal(("Fleet Admiral", 0), (Users.Profile.RankName, Users.Profile.PrestigeNext));

        IUserProfile[] ranked = Wait(Users.GetProfiles(10, 0));
        // Profiles are listed by prestige, highest first, and IsSelf marks only the signed-in
        // user.
        Assert.Equal(new[] { ("annie", true), ("bob", false) }, ranked.Select(p => (p.UserName, p.IsSelf)));
        Assert.Equal(60, ranked[1].Prestige);
        Assert.Equal(("Seaman", 200), (ranked[1].RankName, ranked[1].PrestigeNext));
        // The text query matches part of the name: nni finds annie and not bob.
        Assert.Equal("annie", Wait(Users.GetProfiles("nni", 10, 0)).Single().UserName);
        Assert.Equal("bob", Wait(Users.GetProfile(ranked[1].UserId)).UserName);
    }

    [Fact]
    public void EveryExperienceRankHasItsBadgeAtItsThreshold()
    {
        Boot();
        BadgeService badges = View<BadgeService>();
        // Each rank's enum value serves as its own prestige threshold, and its NameKey is rank
        // followed by the enum name.
        foreach (ExperienceRanks rank in Enum.GetValues(typeof(ExperienceRanks)))
        {
            Assert.Equal("rank" + rank, badges.CalcRank((int)rank).NameKey);
            Assert.NotNull(badges.CalcRank((int)rank).Image);
        }
        Assert.Equal("Seaman Recruit", badges.CalcRank(49).Name);

        // A service left with its four listed ranks and the top rank id of 14 ends at Masters.
        Player master = new Player { Prestige = 1000 };
        // GetRank writes the rank name, completion flag and next threshold straight onto the
        // Player.
        new GameObject("Badges").AddComponent<BadgeService>().GetRank(master);
        Assert.Equal(("Masters", true, 0), (master.RankName, master.IsRankComplete, master.PrestigeNext));
    }

    [Fact]
    public void PlayerMatchesAreThatPlayersNewestFirstAndPaged()
    {
        Boot();
        ITournamentService tournaments = Injector.GetFirst<ITournamentService>();
        // The saves are not awaited here; the frames run by Wait let them settle before the
        // queries return.
        tournaments.Save(Match("old", 1, "ann", "bob"));
        tournaments.Save(Match("other", 2, "cy", "dee"));
        tournaments.Save(Match("new", 3, "bob", "ann"));

        TournamentRecord[] mine = Wait(tournaments.GetPlayerMatches("ann", 10, 0));
        // Only matches that include ann are returned, newest first, whatever her seat in the
        // match.
        Assert.Equal(new[] { "new", "old" }, mine.Select(m => m.MatchId));
        Assert.Equal(new DateTime(2024, 5, 3, 10, 0, 0), mine[0].StartedOn);
        Assert.Equal((true, FactionType.JP, 100), (mine[0].Players[0].IsWinner, mine[0].Players[0].Faction, mine[0].Players[0].PrestigeEarned));
        // A count of 1 from offset 1 skips the newest match and returns the older one.
        Assert.Equal("old", Wait(tournaments.GetPlayerMatches("ann", 1, 1)).Single().MatchId);
        Assert.Equal(new[] { "new", "other", "old" }, Wait(tournaments.GetAllMatches(10, 0)).Select(m => m.MatchId));
    }

    [Fact]
    public void NewsletterNeedsAValidAddressAndSignUpSubscribesIt()
    {
        Boot();
        BFSubscribeView view = View<BFSubscribeView>();
        // An empty address is refused before sending, while a malformed one only gets the general
        // failure message.
        Ui("BFSubscribeView.SendAsync");
        Assert.Equal("Please enter an email address.", view.ErrorMessage);
        Ui("BFSubscribeView.Email not-an-address");
        Ui("BFSubscribeView.SendAsync");
        Assert.Equal("The subscription failed. Please try again later.", view.ErrorMessage);

        // Signing up subscribes the account's address, so sending it again reports it as already
        // subscribed.
        SignUp("ann", "ann@example.com");
        Ui("BFSubscribeView.Email ann@example.com");
        Ui("BFSubscribeView.SendAsync");
        Assert.Equal("This address is already subscribed.", view.ErrorMessage);
    }
}
