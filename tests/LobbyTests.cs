/*
 * Checks the services set up at boot: the data lists loaded into Globals, the word censor, the
 * notice view fed by Notice calls and error logs, and a confirm dialog that is answered through
 * its view.
 */
using System.Linq;
using Foundation;
using Mvvm;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void DataListsFillGlobalsFromTheResources()
    {
        Boot();
        Globals globals = Globals.Instance;
        Assert.Contains(globals.captainStats, c => c.faction == FactionType.JP && c.captainName == "Capt. Abe" && c.captainExperience == 10);
        Assert.Contains(globals.shipNames, n => n.Faction == FactionType.US && n.Type == ShipClassType.Carrier);
        // Thirty territories are loaded. Entry 5 is Hawaii, and its neighbours are listed as
        // territory indices.
        Assert.Equal(30, globals.loadedTerritoryList.Length);
        TerritoryStats hawaii = globals.loadedTerritoryList[5];
        Assert.Equal("Hawaii", hawaii.territoryName);
        Assert.Equal(new[] { 1, 2, 4, 6, 9, 11 }, hawaii.territoryNeighbors);
        Assert.True(hawaii.territoryHasBase);
        Assert.Equal(new[] { ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery }, hawaii.territoryStartingGroundForces);
    }

    [Fact]
    public void CensorMasksAndRejectsListedWords()
    {
        Boot();
        ICensorService censor = Injector.GetFirst<ICensorService>();
        // Listed words match in any case. Each comes out as its first letter in lower case,
        // followed by one asterisk for every remaining letter.
        Assert.Equal("Oh d***, h*** no", censor.Filter("Oh DARN, heck no"));
        // A listed word inside a longer name makes the whole name invalid.
        Assert.False(censor.IsValid("Admiral Heckler"));
        Assert.True(censor.IsValid("Admiral Nelson"));
    }

    [Fact]
    public void NoticesAreShownThenTimedOutAndLoggedErrorsBecomeNotices()
    {
        Boot();
        BFNoticeView notices = View<BFNoticeView>();
        Notice.Success("Fleet ready");
        // Only error logs become notices, and they take the Error style; plain logs do not.
        Debug.LogError("Lost contact");
        Assert.Contains(notices.Notices, n => n.Message.Contains("Fleet ready"));
        Assert.Contains(notices.Notices, n => n.Style == NoticeStyle.Error && n.Message.Contains("Lost contact"));
        Debug.Log("plain log");
        Assert.DoesNotContain(notices.Notices, n => n.Message.Contains("plain log"));

        // After four seconds of play, the success notice has timed out.
        PlayerLoop.RunSeconds(4f);
        Assert.DoesNotContain(notices.Notices, n => n.Message.Contains("Fleet ready"));
    }

    [Fact]
    public void ConfirmDialogIsAnsweredThroughItsView()
    {
        Boot();
        ConfirmDialog dialog = new ConfirmDialog { Title = "Retreat?" };
        // PublishAsync runs as a coroutine on any live view, and two frames let the dialog's view
        // open.
        View<BFMainMenu>().StartCoroutine(dialog.PublishAsync());
        PlayerLoop.RunFrames(2);
        BFConfirmDialogView view = View<BFConfirmDialogView>();
        Assert.True(view.IsOpen);
        Assert.Equal("OK", dialog.OkLabel);

        Ui("BFConfirmDialogView.Ok");
        Assert.True(dialog.Result);
        Assert.False(view.IsOpen);

        // With CanOk false, Ok is ignored and the dialog stays open until Cancel, which sets
        // Result to false.
        ConfirmDialog refused = new ConfirmDialog { CanOk = false };
        View<BFMainMenu>().StartCoroutine(refused.PublishAsync());
        PlayerLoop.RunFrames(2);
        Ui("BFConfirmDialogView.Ok");
        Assert.True(view.IsOpen);
        Ui("BFConfirmDialogView.Cancel");
        Assert.False(refused.Result);
        Assert.False(view.IsOpen);
    }
}
