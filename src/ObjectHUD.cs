/*
 * Keeps a screen-space HUD element tied to a world target. Each LateUpdate projects the target
 * through the main camera. When the target lies outside the viewport or behind the camera, an
 * arrow is pinned near the screen edge and turned toward it. The element destroys itself once the
 * target is gone. Other code drives it through the public Change, Show and Update methods, which
 * toggle the outline, labels, icons and detail panel, while isHidden and isEnabled gate the
 * per-frame arrow work. Both cameras are found by name in Awake, so objects named MainCamera and
 * UICamera must exist by then.
 */
using UnityEngine;

public class ObjectHUD : MonoBehaviour
{

    public Transform target;

    public UISprite targetArrowInner;
    public GameObject targetArrowParent;

    public UISprite outline;
    public TweenScale outlineTween;

    public UISprite shipIcon;

    public UISlider healthBar;

    public UILabel nameLabel;
    public UILabel classLabel;
    public UILabel statusLabel;
    public UILabel speedValueLabel;
    public UILabel turningRadiusValueLabel;
    public UILabel prestigeValueLabel;
    public UILabel flightsPerTurnValueLabel;
    public UILabel sonarRangeLabel;
    public UILabel sonarRangeValueLabel;
    public UILabel captainNameLabel;
    public UILabel captainXPValueLabel;
    public UISprite detectedIcon;
    public UISprite depthIcon;

    public GameObject standardUI;
    public GameObject detailedStatsUI;

    /// <summary>
    /// Set through ChangeHidden; while true, LateUpdate skips arrow placement and ShowOutline keeps
    /// the outline off.
    /// </summary>
    [HideInInspector]
    public bool isHidden = false;
    /// <summary>
    /// Starts true in Awake; when false, LateUpdate does nothing, and ChangeWidgetVisibility
    /// deactivates the standard UI and the arrow.
    /// </summary>
    [HideInInspector]
    public bool isEnabled;

    private Camera gameCamera;
    private Transform gameCameraTransform;

    private Camera hudCamera;

    private Vector3 currentPosition;

    /// <summary>
    /// Last computed on-screen state of the target, which decides whether the edge arrow is shown.
    /// </summary>
    private bool isVisible;

    private Color previousHealthBarColor;

    private Vector3 alwaysOnScreenPos;

    private Transform targetArrowTransform;

    private UIWidget[] allWidgets;
    private BetterList<UIWidget> standardWidgets;

    void Awake()
    {
        gameCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        hudCamera = GameObject.Find("UICamera").GetComponent<Camera>();

        isVisible = false;
        isEnabled = true;

        allWidgets = this.gameObject.GetComponentsInChildren<UIWidget>();
        standardWidgets = new BetterList<UIWidget>();
        foreach (UIWidget w in standardUI.GetComponentsInChildren<UIWidget>())
        { standardWidgets.Add(w); }

        targetArrowTransform = targetArrowParent.transform;
        gameCameraTransform = gameCamera.transform;
    }

    void LateUpdate()
    {
        // A missing or destroyed target removes the whole HUD object, so no per-target cleanup
        // call is needed.
        if (target == null)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            if (isHidden || !isEnabled) { return; }

            currentPosition = gameCamera.WorldToViewportPoint(target.position);
            // True only when the target is in front of the camera and
            // inside the 0..1 viewport on both axes; false drives the edge arrow.
            bool onScreen = (currentPosition.z > 0) && (currentPosition.x > 0) && (currentPosition.x < 1) && (currentPosition.y > 0) && (currentPosition.y < 1);
            if (isVisible != onScreen)
            { isVisible = onScreen; }
            if (isVisible == false)
            {
                // show outside arrow
                targetArrowParent.SetActive(true);

                // find point where this billboard should be
                Vector3 targetPositionLocal = gameCameraTransform.InverseTransformPoint(target.position);
                // Example: local (3, 2, -5) becomes (3, 2, 1), so a target behind the camera
                // projects with the same x and y signs instead of being mirrored across the
                // screen.
                targetPositionLocal.z = Mathf.Max(targetPositionLocal.z, 1); // move z into range, back into view

                // transform back to world
                alwaysOnScreenPos = gameCamera.WorldToViewportPoint(gameCameraTransform.TransformPoint(targetPositionLocal));
                float minViewPortValue = 0.10f;
                if (!(HUDManager.Instance.objectOrderListMinimized))
                {
                    minViewPortValue = 0.18f; // if the ship order bar is open, set minimum to 0.18
                }
                // Keeps the arrow inside a margin: x within 0.08 to 0.91 and y within
                // minViewPortValue to 0.90. For example, a projected x of 1.7 becomes 0.91,
                // placing the arrow at the right edge.
                alwaysOnScreenPos = new Vector3(Mathf.Clamp(alwaysOnScreenPos.x, 0.08f, 0.91f), Mathf.Clamp(alwaysOnScreenPos.y, minViewPortValue, 0.90f), alwaysOnScreenPos.z);

                // Converts the clamped viewport point into the HUD camera's world space; zeroing z
                // keeps the arrow on the UI plane.
                alwaysOnScreenPos = hudCamera.ViewportToWorldPoint(alwaysOnScreenPos);
                alwaysOnScreenPos.z = 0;
                
                // move this transform
                targetArrowTransform.position = alwaysOnScreenPos;

                // rotate this transform
                targetArrowTransform.LookAt(targetPositionLocal, Vector3.forward);
                // Keeps only the z rotation, so the arrow spins within the screen plane instead of
                // tilting toward the target.
                targetArrowTransform.localEulerAngles = new Vector3(0, 0, targetArrowTransform.localEulerAngles.z);
            }
            else
            {
                // hide outside arrow
                targetArrowParent.SetActive(false);
            }

        }


    }

    /// <summary>
    /// Mirrors isEnabled onto the standard UI and the arrow. On enable the arrow is switched on
    /// even for an on-screen target, until the next LateUpdate hides it again.
    /// </summary>
    void ChangeWidgetVisibility()
    {

        if (!isEnabled)
        {
            standardUI.SetActive(false);
            targetArrowParent.SetActive(false);
        }
        else
        {
            standardUI.SetActive(true);
            targetArrowParent.SetActive(true);
        }

    }

    public void UpdateHP(float newValue)
    {
        healthBar.value = newValue;
    }

    /// <summary>
    /// Hiding turns the outline off, but unhiding does not bring it back; ShowOutline has to be
    /// called again.
    /// </summary>
    public void ChangeHidden(bool hidden)
    {
        isHidden = hidden;
        if (isHidden)
        {
            outline.enabled = false;
        }
    }

    public void ChangeEnabled(bool enabled)
    {
        isEnabled = enabled;
        ChangeWidgetVisibility();
    }

    public void ChangeDetected(bool detected)
    {
        detectedIcon.enabled = detected;
    }

    /// <summary>
    /// Selecting restarts the outline scale tween from its beginning; deselecting resets it and
    /// disables it.
    /// </summary>
    public void ChangeSelected(bool selected)
    {
        if (selected)
        {
            outlineTween.ResetToBeginning();
            outlineTween.PlayForward();
        }
        else
        {
            outlineTween.ResetToBeginning();
            outlineTween.enabled = false;
        }
    }

    /// <summary>
    /// The panel is filled only when show is true, so stats is read only in that case.
    /// </summary>
    public void ShowDetailedStats(bool show, ObjectStats stats)
    {
        detailedStatsUI.SetActive(show);

        if (show)
        {
            if (stats.objectType == ObjectType.Ship)
            {
                speedValueLabel.text = stats.shipMaxSpeed.ToString();
                // The [sup] markup raises the o so it reads as a degree sign.
                turningRadiusValueLabel.text = stats.shipTurningRadius.ToString() + "[sup]o[/sup]";
            }
            else
            {
                speedValueLabel.text = "NA";
                turningRadiusValueLabel.text = "NA";
            }
            prestigeValueLabel.text = stats.objectPrestigeValue.ToString();
            // A limit of zero or below is shown as NA.
            if (stats.objectFlightsPerTurnLimit > 0)
            { flightsPerTurnValueLabel.text = stats.objectFlightsPerTurnLimit.ToString(); }
            else { flightsPerTurnValueLabel.text = "NA"; }
            if (stats.canDetectSubs)
            { sonarRangeValueLabel.text = SingletonPersistent<Globals>.Instance.subDetectionRadius[(int)SubmergedStatusType.Submerged].ToString(); }
            else { sonarRangeValueLabel.text = "NA"; }
            if (stats.objectHasCaptain == true)
            {
                captainNameLabel.text = stats.objectCaptain.captainName;
                captainXPValueLabel.text = stats.objectCaptain.captainExperience.ToString();
            }
            else
            {
                captainNameLabel.text = "NA";
                captainXPValueLabel.text = "NA";
            }
        }

    }

    public void ShowOutline(bool show)
    {
        if (show == true && isHidden == false)
        { outline.enabled = true; }
        else
        { outline.enabled = false; }
    }

    public void ChangeDepth(SubmergedStatusType depth) 
    {
        // The sprite name is built from the enum value's name, e.g. HUD_Icon_Submerged for
        // SubmergedStatusType.Submerged.
        depthIcon.spriteName = "HUD_Icon_" + depth.ToString();
    }

    public void ChangeStatus(string status)
    {
        // An empty status hides the label and leaves its previous text in place.
        if (status == string.Empty)
        {
            statusLabel.enabled = false;
        }
        else
        {
            statusLabel.enabled = true;
            statusLabel.text = status;
        }
    }
}
