using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mvvm.NGUI
{
    /// <summary>
    /// Keeps the enabled TabChild controls below it, in tab order (TabIndex, then Row, then Col),
    /// and moves the selection from one to the next.
    /// </summary>
    [AddComponentMenu("Mvvm/NGUI/TabController")]
    public class TabController : MonoBehaviour
    {
        private readonly List<TabChild> _children = new List<TabChild>();

        public TabChild[] Children
        {
            get
            {
                _children.RemoveAll(o => o == null);
                return _children.OrderBy(o => o.TabIndex).ThenBy(o => o.Row).ThenBy(o => o.Col).ToArray();
            }
        }

        public void Add(TabChild child)
        {
            if (!_children.Contains(child))
            {
                _children.Add(child);
            }
        }

        public void Remove(TabChild child)
        {
            _children.Remove(child);
        }

        /// <summary>
        /// Selects the control after the selected one, the first when none of these is selected.
        /// </summary>
        public void Next()
        {
            Step(1);
        }

        /// <summary>
        /// Selects the control before the selected one, the last when none of these is selected.
        /// </summary>
        public void Previous()
        {
            Step(-1);
        }

        public void Select(TabChild child)
        {
            // As NGUI's UICamera does: the old selection hears OnSelect(false), the new one
            // OnSelect(true).
            GameObject previous = UICamera.selectedObject;
            if (previous == child.gameObject)
            {
                return;
            }
            if (previous != null)
            {
                previous.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            }
            UICamera.selectedObject = child.gameObject;
            child.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }

        private void Step(int direction)
        {
            TabChild[] children = Children;
            if (children.Length == 0)
            {
                return;
            }

            int index = System.Array.IndexOf(children, TabChild.Selected);
            if (index < 0)
            {
                index = direction > 0 ? 0 : children.Length - 1;
            }
            else
            {
                index = (index + direction + children.Length) % children.Length;
            }
            Select(children[index]);
        }
    }
}
