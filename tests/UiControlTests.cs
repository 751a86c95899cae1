/*
 * Exercises UI components in a booted game: sound components and bound sounds are checked through
 * Audio2DListener's record of played clips and volumes, tab children through their controller and
 * the static selection, and press-and-hold through a counting target while the player loop
 * advances time.
 */
using Mvvm;
using Mvvm.Components;
using Mvvm.NGUI;
using UnityEngine;
using Xunit;

public class UiControlTests : GameTest
{
    [Fact]
    public void SoundsAreAskedForAtTheRegulatorsVolumes()
    {
        Boot();
        // A warning notice plays its clip at full volume.
        Foundation.Notice.Warning("Low fuel");
        Assert.Equal("NoticeWarning", Audio2DListener.Last.Clip.name);
        Assert.Equal(1f, Audio2DListener.Last.Volume);

        GameObject button = new GameObject("Button");
        // Components are added and configured on an inactive object, so their fields are already
        // set when activation runs their setup.
        button.SetActive(false);
        UIControlSound sound = button.AddComponent<UIControlSound>();
        sound.audioClip = new AudioClip { name = "Click" };
        sound.volume = 0.5f;
        sound.trigger = UIControlSound.Trigger.OnClick;
        button.SetActive(true);
        button.SendMessage("OnClick");
        Assert.Equal("Click", Audio2DListener.Last.Clip.name);
        Assert.Equal(0.5f, Audio2DListener.Last.Volume);

        // While paused a click plays nothing: the last two entries are still the warning and the
        // earlier click.
        sound.PauseSound(true);
        button.SendMessage("OnClick");
        Assert.Equal(0.5f, Audio2DListener.Last.Volume);
        Assert.Equal("NoticeWarning", Audio2DListener.Played[Audio2DListener.Played.Count - 2].Clip.name);
    }

    [Fact]
    public void BoundSoundPlaysOnItsLayerWhenTheViewChanges()
    {
        Boot();
        Foundation.BFOptionsMenu options = View<Foundation.BFOptionsMenu>();
        // BindingContext on the options view gives the child binder a view whose IsOpen it can
        // follow.
        options.gameObject.AddComponent<BindingContext>();
        GameObject binder = new GameObject("OpenSound");
        binder.SetActive(false);
        binder.transform.parent = options.transform;
        UISoundBinder sound = binder.AddComponent<UISoundBinder>();
        sound.MemberName = "IsOpen";
        sound.Clip = new AudioClip { name = "Whoosh" };
        sound.Layer = AudioLayer.Sfx;
        binder.SetActive(true);

        // The clip plays at 0.5 although the binder sets no volume, so that volume comes from the
        // Sfx layer; closing plays nothing, so only the change to open makes a sound.
        Ui("BFMainMenu.OpenOptions");
        Assert.Equal("Whoosh", Audio2DListener.Last.Clip.name);
        Assert.Equal(0.5f, Audio2DListener.Last.Volume);
        int played = Audio2DListener.Played.Count;
        Ui("BFOptionsMenu.Close");
        Assert.Equal(played, Audio2DListener.Played.Count);
    }

    [Fact]
    public void TabChildrenJoinTheirControllerAndTakeTheSelection()
    {
        Boot();
        GameObject form = new GameObject("Form");
        TabController controller = form.AddComponent<TabController>();
        // Children join the controller in TabIndex order.
        TabChild first = Field(form, "Name", 0);
        TabChild second = Field(form, "Email", 1);
        Assert.Equal(new[] { first, second }, controller.Children);

        // Each Next moves the selection to another child.
        controller.Next();
        Assert.True(TabChild.Selected != null);
        TabChild before = TabChild.Selected;
        controller.Next();
        Assert.NotSame(before, TabChild.Selected);

        // Deactivating the selected child clears the selection and removes it from the controller.
        TabChild.Selected.gameObject.SetActive(false);
        Assert.Null(TabChild.Selected);
        Assert.Single(controller.Children);
    }

    [Fact]
    public void PressAndHoldRepeatsAfterTheThreshold()
    {
        Boot();
        GameObject target = new GameObject("AngleTarget");
        Counter counter = target.AddComponent<Counter>();
        GameObject button = new GameObject("Hold");
        button.SetActive(false);
        ButtonPressAndHold hold = button.AddComponent<ButtonPressAndHold>();
        hold.target = target;
        hold.functionName = "Step";
        button.SetActive(true);

        // Pressing calls Step once at once with false; within 0.4 seconds there are no repeats.
        button.SendMessage("OnPress", true);
        Assert.Equal(new[] { false }, counter.Calls.ToArray());
        PlayerLoop.RunSeconds(0.4f);
        Assert.Single(counter.Calls);
        // By 0.9 seconds there have been several repeats, each marked as held.
        PlayerLoop.RunSeconds(0.5f);
        Assert.True(counter.Calls.Count > 3);
        Assert.All(counter.Calls.GetRange(1, counter.Calls.Count - 1), held => Assert.True(held));

        // Releasing stops the repeats, so a further second adds no calls.
        button.SendMessage("OnPress", false);
        int calls = counter.Calls.Count;
        PlayerLoop.RunSeconds(1f);
        Assert.Equal(calls, counter.Calls.Count);
    }

    /// <summary>
    /// The field is made inactive until its parent and TabIndex are set, so it joins the form's
    /// controller with its index already in place.
    /// </summary>
    private static TabChild Field(GameObject form, string name, int index)
    {
        GameObject field = new GameObject(name);
        field.SetActive(false);
        field.transform.parent = form.transform;
        TabChild child = field.AddComponent<TabChild>();
        child.TabIndex = index;
        field.SetActive(true);
        return child;
    }

    /// <summary>
    /// Records the argument of every Step call; Step is private and reached only by the name given
    /// to the press-and-hold button.
    /// </summary>
    public class Counter : MonoBehaviour
    {
        public readonly System.Collections.Generic.List<bool> Calls = new System.Collections.Generic.List<bool>();

        private void Step(bool held)
        {
            Calls.Add(held);
        }
    }
}
