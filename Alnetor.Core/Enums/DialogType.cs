/*
 * Dialog kinds on a uint base: AlertDialog 1, ProgressDialog 2, None 3.
 */
namespace Alnetor.Core.Enums
{
    public enum DialogType : uint
    {
        AlertDialog = 1,
        ProgressDialog,
        None
    }
}
