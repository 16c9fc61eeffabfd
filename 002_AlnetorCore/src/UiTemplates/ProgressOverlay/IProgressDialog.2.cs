using System;
using Alnetor.Core.DataTransferObjects.Diaog;

namespace Alnetor.Core.UiTemplates.ProgressOverlay
{
    /// <summary>
    /// ProgressHiddenCallback runs after the overlay is hidden.
    /// </summary>
    public interface IProgressDialog
    {
        string ProgressText { get; set; }
        bool ProgressVisible { get; set; }
        Action ProgressHiddenCallback { get; set; }
        ProgressDialogActionHolder ActionHolder { get; set; }
    }
}
