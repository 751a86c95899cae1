/*
 * Keeps a collider-bearing element registered with a parent TabController while enabled, and
 * records in the static Selected property which element NGUI last selected, through OnSelect.
 * Disabling unregisters it and clears its selection.
 */
using UnityEngine;

namespace Mvvm.NGUI {
  [AddComponentMenu ("Mvvm/NGUI/TabChild")]
  [RequireComponent (typeof (Collider))]
  public class TabChild : MonoBehaviour {
    public int Col;

    public int Row;

    public int TabIndex;

    public static TabChild Selected {
      get; private set;
    }

    public bool IsSelected {
      get;
      set;
    }

    public bool IsQuit {
      get;
      set;
    }

    private TabController _controller;

    public TabController Controller {
      get {
        // Caches the found controller; a null result is looked up again on each access.
        return _controller ?? (_controller = MonoBehaviourExt.GetComponenetInParent<TabController> (this));
      }
    }

    private void OnEnable () {
      if (Controller) {
        Controller.Add (this);
      }
    }

    private void OnDisable () {
      if (Controller) {
        Controller.Remove (this);
      }
      
      if (Selected == this) {
        Selected = null;
      }

      // Once OnApplicationQuit has run, the UICamera selection is left untouched.
      if (IsQuit) return;

      if (UICamera.selectedObject == gameObject) {
        UICamera.selectedObject = null;
      }
    }

    private void OnApplicationQuit () {
      IsQuit = true;
    }

    private void OnSelect (bool isSelected) {
      IsSelected = isSelected;
      if (IsSelected) {
        Selected = this;
      } else if (Selected == this) {
        Selected = null;
      }
    }
  }
}
