/*
 * Shows a confirmation dialog published as a ConfirmDialog message. OnShow fills in default button
 * labels, stores the dialog as Model and opens the view; Ok and Cancel pass the choice to the
 * model, clear it and close.
 */
using Mvvm;
using UnityEngine;

namespace Foundation
{
    [AddComponentMenu("Foundation/Views/BFConfirmDialogView")]
    public class BFConfirmDialogView : LobbyViewBase
    {
        ConfirmDialog _model;
        public ConfirmDialog Model
        {
            get { return _model; }
            set
            {
                if (_model == value) return;
                _model = value;
                NotifyProperty("Model", value);
            }
        }
        
        [Localized("bOk")]    protected string OkString;
        [Localized("bCancel")]    protected string CancelString;
        
        /// <summary>
        /// Empty labels are replaced with the localized OK and Cancel strings, so a dialog that
        /// sets only a title still shows button text; labels set by the sender are kept.
        /// </summary>
        [Subscribe]
        public void OnShow(ConfirmDialog obj)
        {
            if (string.IsNullOrEmpty(obj.OkLabel))
            {
                obj.OkLabel = OkString;
            }
            if (string.IsNullOrEmpty(obj.CancelLabel))
            {
                obj.CancelLabel = CancelString;
            }
            Model = obj;
            IsOpen = true;
        }
        
        public void Ok()
        {
            // A disabled choice does nothing and leaves the dialog open; the same rule applies in
            // Cancel.
            if (!Model.CanOk) return;
            Model.Ok();
            Model = null;
            IsOpen = false;

        }

        public void Cancel()
        {
            if (!Model.CanCancel) return;
            Model.Cancel();
            Model = null;
            IsOpen = false;
        }

    }
}
