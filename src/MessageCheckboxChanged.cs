using UnityEngine;

//Sent when a checkbox is toggled; BoxType names the setting the box controls
public class MessageCheckboxChanged : Message
{
    public string BoxType;

    /// <summary>
    /// Carries the name of the box that changed.
    /// </summary>
    public MessageCheckboxChanged(string boxType) : base(false)
    {
        BoxType = boxType;
        Send();
    }
}
