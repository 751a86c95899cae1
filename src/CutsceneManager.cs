/*
 * Plays a cutscene: on wake it switches the music playlist if a playlist controller exists, fades
 * the camera in from black, and schedules one subtitle coroutine per key. Each subtitle shows the
 * shared message window and restarts a single hide timer. EndCutscene fades out and then calls
 * SkipCutscene, which shows the splash screen and loads sceneToLoad.
 */
using UnityEngine;
using System.Collections;

public class CutsceneManager : MonoBehaviour
{
    public bool separatedByFaction;
    public string playlist = "CutsceneIntro";
    public string sceneToLoad = "CampaignMap";
    public string[] subtitleKeys;
    public float[] subtitleStartTimes;
    public GameObject messageWindow;
    public UILabel messageWindowLabel;



    private void Awake()
    {
        if (PlaylistController.Instances.Count > 0)
        {
            MasterAudio.ChangePlaylistByName(playlist, true);
        }

        iTween.CameraFadeAdd();
        iTween.CameraFadeFrom(iTween.Hash("amount", 1.0f, "time", 2.0f, "delay", 1.0f));

        if (subtitleStartTimes != null)
        {
            // Keys and start times are paired by index, so subtitleStartTimes must be at least as
            // long as subtitleKeys.
            for (int i = 0; i < subtitleKeys.Length; i++)
            {
                StartCoroutine(ShowMessageWindow(subtitleKeys[i], subtitleStartTimes[i]));
            }
        }
    }

    private void Update()
    {
    }

    public void SkipCutscene()
    {
        Mvvm.Injector.GetFirst<SplashScreen>().Show();
        Application.LoadLevel(this.sceneToLoad);
    }

    private IEnumerator ShowMessageWindow(string key, float startTime)
    {
        yield return new WaitForSeconds(startTime);

        messageWindow.SetActive(true);
        if (separatedByFaction)
        {
            // The faction-specific text is looked up with the first player's faction appended to
            // the key.
            messageWindowLabel.text = Mvvm.LocalizationService.Instance.Get(key + SingletonPersistent<Globals>.Instance.playerList[0].playerFaction);
        }
        else
        {
            messageWindowLabel.text = Mvvm.LocalizationService.Instance.Get(key);
        }


        // Stopping and starting by name matters: StopCoroutine with a string only stops coroutines
        // started with that string, so the earlier subtitle's hide timer is cancelled.
        StopCoroutine("HideMessageWindow");

        // The text stays 0.09 s per character with a 3 s floor: 50 characters give 4.5 s, and 20
        // characters give 3 s.
        float timeBeforeHide = Mathf.Max(3, messageWindowLabel.text.Length * 0.09f);
        StartCoroutine("HideMessageWindow", timeBeforeHide);
    }

    private IEnumerator HideMessageWindow(float delay)
    {
        yield return new WaitForSeconds(delay);
        messageWindow.SetActive(false);
    }

    public void EndCutscene()
    {
        iTween.CameraFadeTo(1, 0.5f);
        Invoke("SkipCutscene", 1.0f);
    }

}
