using System.Collections;
using Mvvm;

namespace Foundation
{
    /// <summary>
    /// A question for the player, shown by the view that subscribes to it (BFConfirmDialogView).
    /// PublishAsync shows it and waits until Ok, Cancel or Close answers it; Result is true only
    /// for Ok.
    /// </summary>
    public class ConfirmDialog : IMessengerObject
    {
        public ConfirmDialog()
        {
            CanOk = true;
            CanCancel = true;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string OkLabel { get; set; }
        public string CancelLabel { get; set; }
        public bool CanOk { get; set; }
        public bool CanCancel { get; set; }

        /// <summary>
        /// True while the dialog is shown and not answered.
        /// </summary>
        public bool IsBusy { get; set; }

        public bool Result { get; set; }

        public void Ok()
        {
            Answer(true);
        }

        public void Cancel()
        {
            Answer(false);
        }

        /// <summary>
        /// Ends the question unanswered, as Cancel does.
        /// </summary>
        public void Close()
        {
            Answer(false);
        }

        public IEnumerator PublishAsync()
        {
            Result = false;
            IsBusy = true;
            this.Publish();

            while (IsBusy)
            {
                yield return null;
            }
        }

        private void Answer(bool result)
        {
            Result = result;
            IsBusy = false;
        }
    }
}
