using Foundation;
using Mvvm;
using UnityEngine;

/// <summary>
/// The loading screen shown while a scene loads; it goes when the next scene has loaded.
/// </summary>
public class SplashScreen : LobbyBehaviour
{
    public UILabel label;

    public void Show()
    {
        if (label != null)
        {
            label.gameObject.SetActive(true);
            label.text = LocalizationService.Instance.Get("splashLoading");
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        if (label != null)
        {
            label.text = "";
            label.gameObject.SetActive(false);
        }
    }
}
