// Stand-in for Camera Path Animator: the camera's flight along a path, with no path to fly; Play
// and Pause only say whether it runs.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
    public bool isPlaying { get; private set; } = true;

    public void Play()
    {
        isPlaying = true;
    }

    public void Pause()
    {
        isPlaying = false;
    }
}
