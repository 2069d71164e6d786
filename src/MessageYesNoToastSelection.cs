using UnityEngine;

//Sent when the player answers a yes/no toast
public class MessageYesNoToastSelection : Message
{
    public YesNoToast Toast;
    public bool Selection; //true for yes

    /// <summary>
    /// Carries the toast and the player's answer.
    /// </summary>
    public MessageYesNoToastSelection(YesNoToast toast, bool selection) : base(false)
    {
        Toast = toast;
        Selection = selection;
        Send();
    }
}
