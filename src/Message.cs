using UnityEngine;

/**
 * Top-level message class. The name of the function this class wants to send an event to is set to the name of the class, prefixed
 * with an underscore
 * 
 * By default, the constructor and send method will combine to instantly queue a message for delivery. This can be disabled and the message can be manually
 * sent by simply calling Send() on a constructed object.
 * */
public class Message
{
    public string functionName;

    public Message(bool autoSend = true)
    {
        // Cuts the first 7 characters, the "Message" prefix, so MessageFoo becomes "_Foo". The
        // type name must start with that prefix and have no namespace.
        functionName = "_" + GetType().ToString().Substring(7); //remove the Message at the front
        // If no Messenger exists, the message is dropped silently.
        if(autoSend && Messenger.instance)
        {
            Messenger.instance.Send(this);
        }
    }

    public void Send()
    {
        if(Messenger.instance)
        {
            Messenger.instance.Send(this);
        }
    }
}
