using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The battle camera. It looks down at a focus point on the sea, cameraOffsetTransform, from the
/// zoom distance (negative: the camera stands back along its view), and moves, zooms, follows and
/// shakes as the battle asks. The camera placed is the scene's "MainCamera". gameMapXLimit and
/// gameMapZLimit are the map's half sizes around the origin: units past them leave the battle and
/// powerups are placed within them.
/// </summary>
public class CameraControlManager : MonoBehaviour
{
    private const float Pitch = 60f;
    private const float ViewingZoom = -1200f;
    private const float AimingZoom = -2000f;
    private const float DetailZoom = -400f;
    private const float TurretSetupZoom = -150f;

    public static CameraControlManager Instance;
    /// <summary>Raised when the zoom changes: a multiplier (the zoom distance over 500) and the zoom.</summary>
    public static Action<float, float> onCameraZoom;
    public float gameMapXLimit = 3000f;
    public float gameMapZLimit = 3000f;
    public Transform cameraOffsetTransform;

    public float Zoom { get; private set; }
    public CameraInteractionType Interaction { get; private set; }
    public bool InteractionEnabled { get; private set; }

    private Transform view;
    private Transform followTarget;
    private float shakeUntil;

    private void Awake()
    {
        Instance = this;
        Zoom = ViewingZoom;
        Interaction = CameraInteractionType.All;
        InteractionEnabled = true;
        if (cameraOffsetTransform == null)
            cameraOffsetTransform = new GameObject("CameraOffset").transform;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void LateUpdate()
    {
        if (followTarget != null && followTarget.gameObject.activeInHierarchy)
            Focus(followTarget.position);
        else
        {
            followTarget = null;
            Place();
        }
    }

    /// <summary>Puts the camera at the zoom distance from the focus, looking down at it (trembling while shaken).</summary>
    private void Place()
    {
        if (view == null)
        {
            GameObject found = GameObject.Find("MainCamera");
            if (found == null)
                return;
            view = found.transform;
        }
        Vector3 focus = cameraOffsetTransform.position;
        if (Time.time < shakeUntil)
            focus += new Vector3(Mathf.Sin(Time.time * 60f), 0f, Mathf.Cos(Time.time * 45f)) * 5f;
        view.rotation = Quaternion.Euler(Pitch, 0f, 0f);
        view.position = focus + view.rotation * new Vector3(0f, 0f, Zoom);
    }

    private void Focus(Vector3 position)
    {
        cameraOffsetTransform.position = new Vector3(position.x, 0f, position.z);
        Place();
    }

    private void SetZoom(float zoom)
    {
        if (zoom != Zoom)
        {
            Zoom = zoom;
            if (onCameraZoom != null)
                onCameraZoom(Mathf.Abs(zoom) / 500f, zoom);
        }
        Place();
    }

    private IEnumerator SendAfter(float delay, GameObject target, string methodName)
    {
        yield return new WaitForSeconds(delay);
        if (target != null)
            target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Moves the view to the position; with a target, sends it methodName after time seconds.</summary>
    public void MoveToObject(Vector3 position, float time = 0, GameObject callbackTarget = null, string callback = null)
    {
        followTarget = null;
        Focus(position);
        if (callbackTarget != null && !string.IsNullOrEmpty(callback))
            StartCoroutine(SendAfter(time, callbackTarget, callback));
    }

    public void MoveAndZoomToPosition(Vector3 position, float zoom)
    {
        MoveToObject(position);
        SetZoom(zoom);
    }

    public void FollowObject(Vector3 position)
    {
        Focus(position);
    }

    /// <summary>Looks at the target; with follow, keeps following it while it is active.</summary>
    public void SetupToFollowObject(Transform target, bool follow)
    {
        followTarget = follow ? target : null;
        if (target != null)
            Focus(target.position);
    }

    public void ViewingPosition()
    {
        SetZoom(ViewingZoom);
    }

    public void AimingPosition()
    {
        SetZoom(AimingZoom);
    }

    public void DetailPosition()
    {
        GameObject selected = Singleton<BattleManager>.Instance.currentSelectedObject;
        if (selected != null)
            Focus(selected.transform.position);
        SetZoom(DetailZoom);
    }

    public void TurretSetupPosition(Transform turret)
    {
        Focus(turret.position);
        SetZoom(TurretSetupZoom);
    }

    /// <summary>A drag pans the view when the camera takes input.</summary>
    public void PanCamera(Vector2 delta)
    {
        if (InteractionEnabled && (Interaction == CameraInteractionType.Pan || Interaction == CameraInteractionType.All))
            Focus(cameraOffsetTransform.position - new Vector3(delta.x, 0f, delta.y));
    }

    public void SetCameraInteraction(CameraInteractionType type)
    {
        Interaction = type;
    }

    public void ToggleCameraInteraction(bool enabled)
    {
        InteractionEnabled = enabled;
    }

    public void ShakeCamera(float length)
    {
        shakeUntil = Time.time + length;
    }
}
