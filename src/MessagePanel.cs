/*
 * Holds the serializable settings for one tutorial message panel: where it sits vertically and
 * horizontally, its texture or texture path, and its button text and placement. Derived properties
 * report whether the button counts toward the panel's size, give the texture path without its
 * extension, and tell whether a texture has been assigned.
 */
using UnityEngine;

[System.Serializable]
public class MessagePanel
{
	protected int mPanelIndex;
	
    public MessageVertical      Vertical;
    public MessageHorizontal    Horizontal;

    public Texture PanelTex;
	public string TexturePath;
	public string ButtonText = "OK";
    public bool ButtonBelow = true;
    public bool NoButtonOverride;
	
    public MessagePanel()
    {
        Vertical = MessageVertical.TOP_HEARTS;
        Horizontal = MessageHorizontal.LEFT_FRIDGE;
        ButtonText = "OK";
        NoButtonOverride = false;
    }
	
	public int PanelIndex
	{
		get{return mPanelIndex;}
		set{mPanelIndex = value;}
	}
	
    public bool IncludeButtonInSize
    {
        get {
            // Bottom-anchored panels count the button when it sits below them, and top-anchored
            // panels count it when it sits above them; any other vertical value never counts it.
            switch(Vertical)
            {
			case MessageVertical.BOT_PHRASE: 
			case MessageVertical.BOT_PROMPT:
			case MessageVertical.BOT_SCREEN:
				return ButtonBelow;
				
			case MessageVertical.TOP_HEARTS:
			case MessageVertical.TOP_SCREEN:
			case MessageVertical.TOP_ICON:
				return ButtonBelow == false;
				
			default:
				return false;
            }
        }
    }
	
	public string StrippedTexName
	{
		get{
			//Grab The Chunk of The String Upto the .png.
			if(TexturePath == null)
				return null;
			
			// Cuts at the last dot, so "ui/panel.one.png" gives "ui/panel.one"; a path with no
			// dot, or with its only dot at index 0, comes back unchanged.
			int end = TexturePath.LastIndexOf('.');
			if(end > 0)
				return TexturePath.Substring(0,end);

			return TexturePath;
		}
	}

	public bool PanelLoaded
	{
		get{return PanelTex != null;}
	}
}
