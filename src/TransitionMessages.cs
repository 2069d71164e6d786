using UnityEngine;

public class MessageBoardBeginMove : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessageBoardBeginMove() : base(true) { }
}

public class MessageBoardEndMove : Message
{
    public MessageBoardEndMove() : base(true) { }
}

//sent at the start of a camera transition
public class MessageCameraTransitionBegin : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessageCameraTransitionBegin() : base(true) { }
}

//sent at the end of a camera transition
public class MessageCameraTransitionComplete : Message
{
    public MessageCameraTransitionComplete() : base(true) { }
}

/**Message sent when the board moving between up and down should tell everything in the bin to move*/
public class MessageClearBoardBegin : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessageClearBoardBegin() : base(true) { }
}

/**
 * Start and End signals sent back and forth when the scroll of words is exiting or entering the screen
 * These are required for display purposes, the UI elements that obscure touch must be disabled to allow
 * a device to take the sometimes multiple hundred-finger-touches involved in scrolling through a large
 * number of words.
 * */

/** Sent to the fridge input handler and game state controller when the words are requesting entry into the board */
public class MessageDisableScrollStrip : DeferredMessage { }

/** Sent when the words wish to depart again */
public class MessageEnableScrollStrip : DeferredMessage { }

//sent to fridge
public class MessageGameBegin : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessageGameBegin() : base(true) { }
}

//Sent from the ui responsible for the hint when it can show up to the user.
public class MessagePhraseHintIntroduced : Message
{
    //This message fills the visible area, broken into a hint title area and a
    //hint to display
    public string FormattedHint;
    public string CompleteHint;
    public MessagePhraseHintIntroduced() : base(false) 
    {
        FormattedHint = "Blah";
        // Needs PhraseLoader.instance and its Phrase1 to be set.
        CompleteHint = PhraseLoader.instance.Phrase1.CompleteHint;
        
        Send();
    }
}

//sent into the fridge game loop when a game has been won
public class MessagePhraseSolved : Message
{
    public PhraseObject Phrase;

    //if non-solve type cheats are coming into use, this should be set to false when the phrase is solved,
    //so nothing like ticket completion or heart boosts aren't applied
    public bool OriginalSolve = true;
    /// <summary>
    /// Never sent by itself; the caller must set Phrase and call Send.
    /// </summary>
    public MessagePhraseSolved() : base(false) { }

    /// <summary>
    /// Also built without sending.
    /// </summary>
    public MessagePhraseSolved(bool originalSolve) : base(false)
    {
        OriginalSolve = originalSolve;
    }
}

//sent into the fridge via the stateless controller when either the loader has finished, or
//the theme has been directed to display
public class MessagePhraseWordsArrived : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessagePhraseWordsArrived() : base(true) { }
}

/**Message sent when words are ready to be on the fridge*/
public class MessagePhraseWordsCreated : Message
{
    public MessagePhraseWordsCreated() : base(true) { }
}

/**Message sent when the PhraseLoader has loaded phrases*/
public class MessagePhrasesLoaded : Message
{
    public MessagePhrasesLoaded() : base(true) { }
}

/**Initiate the sequence that moves the theme onto the screen*/
public class MessageThemeIntroduced : Message
{
    public string Theme;
    public MessageThemeIntroduced() : base(false)
    {
        // Needs PhraseLoader.instance to be set.
        Theme = PhraseLoader.instance.Theme;
        Send();
    }
}

/**Message sents into the fridge when the theme board has been completed*/
public class MessageVictory : Message
{
    public MessageVictory() : base(true) {  }
}

/**Message sent all the way up the event chain internally to the phrase prefab when a word has been solved and is hitting the screen*/
public class MessageWordSolved : Message
{
    public PhraseWord Word;

    /// <summary>
    /// Never sent by itself; the caller sets Word and then calls Send.
    /// </summary>
    public MessageWordSolved() : base(false) {}
}

/**Message sent out when each letter has been created*/
public class MessageWordsCreated : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessageWordsCreated() : base(true) { }
}
