using System;
using Alnetor.Core.DataTransferObjects.Diaog;

namespace Alnetor.Core.UiTemplates.ProgressOverlay
{
    /// <summary>
    /// State of the progress overlay that the view binds to.
    /// </summary>
    public interface IProgressDialog
    {
        /// <summary>
        /// Event triggered when text property is changed
        /// </summary>
        event EventHandler ProgressTextChanged;

        string ProgressText { get; set; }

        bool ProgressVisible { get; set; }

        /// <summary>
        /// ProgressHiddenCallback runs after the overlay is hidden.
        /// </summary>
        Action ProgressHiddenCallback { get; set; }

        /// <summary>
        /// Gets or sets the information used to execute an action
        /// when a timeout occurs.
        /// </summary>
        ProgressDialogActionHolder ActionHolder { get; set; }
    }
}
