/*
 * Bundles an alert dialog and a progress dialog, both read-only, with a settable DialogType.
 */
using Alnetor.Core.Enums;
using Alnetor.Core.UiTemplates.Alert;
using Alnetor.Core.UiTemplates.ProgressOverlay;

namespace Alnetor.Core.UiTemplates
{
    public interface ICoreDialogs
    {
        DialogType TypeOfDialog { get; set; }
        IAlertDialog AlertDialog { get; }
        IProgressDialog ProgressDialog { get; }
    }
}
