/*
 * Holds one alert's state with no logic; CoreDialogs creates a new instance for each alert it
 * shows or hides.
 */
using System;

namespace Alnetor.Core.UiTemplates.Alert
{
    public class AlertDialog : IAlertDialog
    {
        public string AlertText { get; set; }
        public string[] AlertButtons { get; set; }
        public Action<int> ButtonClickedCallback { get; set; }
        public string AlertTitle { get; set; }
        public bool Visible { get; set; }
    }
}
