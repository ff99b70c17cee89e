namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    /// <summary>
    /// A plain question for IModalDialog.AskUser: already localized header and message, button
    /// captions and whether a cancel button is offered.
    /// </summary>
    public class DialogRequest
    {
        public string Header { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public bool ShowCancel { get; set; } = true;
    }
}
