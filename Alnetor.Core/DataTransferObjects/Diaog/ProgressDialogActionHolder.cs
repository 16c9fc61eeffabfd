/*
 * Groups a button label, its action and a timeout action for a progress dialog.
 */
using System;

namespace Alnetor.Core.DataTransferObjects.Diaog
{
    public class ProgressDialogActionHolder
    {
        public string ButtonText { get; set; }

        public Action ButtonAction { get; set; }

        public Action TimeOutAction { get; set; }
    }
}
