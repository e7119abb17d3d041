using UnityEngine;

/// <summary>
/// The message box panel: OK, yes/no, text entry and rating boxes, answered through a callback.
/// Declared for the build; the message box issue fills it.
/// </summary>
public class MessageBoxBehaviour : NorvitiaPanel
{
    public enum MSGBOX_TYPE
    {
        OK,
        YES_NO,
        TEXT,
        RATE
    }

    public enum MSGBOX_RESULT
    {
        CONFIRM,
        CANCEL
    }

    public delegate void MessageBoxCallback(MSGBOX_RESULT result);

    /// <summary>
    /// One box as Show was asked for it.
    /// </summary>
    public class MessageBoxItem
    {
        public MSGBOX_TYPE Type;
        public string Message;
        public string Button1;
        public string Button2;
        public string Button3;
        public MessageBoxCallback Callback;
        public bool Option;
    }

    public MessageBoxItem CurrentItem = null;
    public Keytk2dUITextInput TextInput;
    public bool CancelClose = false;

    public override Transform GetPanelTransform()
    {
        throw new System.NotImplementedException();
    }

    public override PANEL_TYPE GetPanelType()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// option is false for the rate box, the update notices and the delete confirmations of pack
    /// tiles; its use is the message box issue's to settle.
    /// </summary>
    public void Show(MSGBOX_TYPE type, string message, string button1, string button2 = "", string button3 = "", MessageBoxCallback callback = null, bool option = true)
    {
        throw new System.NotImplementedException();
    }

    public void ButtonBack()
    {
        throw new System.NotImplementedException();
    }
}
