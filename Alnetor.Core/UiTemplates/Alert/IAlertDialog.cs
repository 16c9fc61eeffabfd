using System;

namespace Alnetor.Core.UiTemplates.Alert
{
    /// <summary>
    /// State of an alert the view binds to.
    /// The callback receives the index of the clicked button in AlertButtons.
    /// </summary>
    public interface IAlertDialog
    {
        string AlertText { get; set; }
        string[] AlertButtons { get; set; }
        Action<int> ButtonClickedCallback { get; set; }
        string AlertTitle { get; set; }
        bool Visible { get; set; }
    }
}
