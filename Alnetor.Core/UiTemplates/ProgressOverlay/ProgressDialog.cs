/*
 * Holds the state of a progress overlay; only ProgressText raises an event, ProgressTextChanged,
 * and it does so on every set, even when the text is unchanged.
 */
using System;
using Alnetor.Core.DataTransferObjects.Diaog;

namespace Alnetor.Core.UiTemplates.ProgressOverlay
{
    public class ProgressDialog : IProgressDialog
    {
        public event EventHandler ProgressTextChanged;

        private string _progressText;
        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                _progressText = value;
                // Raised after the text is stored, so handlers read the new value.
                ProgressTextChanged?.Invoke(this,EventArgs.Empty);
            }
        }

        public bool ProgressVisible { get; set; }
        public Action ProgressHiddenCallback { get; set; }
        public ProgressDialogActionHolder ActionHolder { get; set; }
    }
}
