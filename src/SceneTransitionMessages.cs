/// <summary>
/// The departure and arrival messages both carry the view being left and the view being entered, in
/// that argument order, and each is dispatched after both are stored.
/// </summary>
public class MessageViewDepart : Message
{
    public SceneView DepartView;
    public SceneView ArriveView;

    public MessageViewDepart(SceneView depart, SceneView arrive) : base(false)
    {
        DepartView = depart;
        ArriveView = arrive;
        Send();
    }
}

public class MessageViewArrive : Message
{
    public SceneView DepartView;
    public SceneView ArriveView;

    public MessageViewArrive(SceneView depart, SceneView arrive) : base(false)
    { 
        DepartView = depart;
        ArriveView = arrive;
        Send();
    }
}
