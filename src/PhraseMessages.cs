/*
 * Messages for phrase area selection, defeat, hints, layout, word readiness, guesses, prompts and
 * new-game requests. Most set their fields and then call Send(); MessagePromptIntroduced has no
 * payload and dispatches from the base constructor instead. Each is delivered to the handler named
 * by an underscore plus the type name without its Message prefix, so MessagePlayerGuess goes to
 * _PlayerGuess.
 */
using UnityEngine;

public class MessagePhraseAreaSelection : Message
{
    public FridgePhraseWord Word;

    public MessagePhraseAreaSelection(FridgePhraseWord w) : base(false)
    {
        Word = w;
        Send();
    }
}

public class MessagePhraseDefeat : Message
{
    public PhraseObject Phrase;

    public MessagePhraseDefeat(PhraseObject phrase) : base(false)
    {
        Phrase = phrase;
        Send();
    }
}

public class MessagePhraseHintReady : Message
{
    public WebHintResult Result;

    public MessagePhraseHintReady(WebHintResult r) : base (false)
    {
        Result = r;
        Send();
    }
}

public class MessagePhraseLaidOut : Message
{
    public FridgePhraseLayout Layout;

    public MessagePhraseLaidOut(FridgePhraseLayout l) : base (false)
    {
        Layout = l;
        Send();
    }
}

public class MessagePhraseWordSelected : Message
{
    public PhraseWord Word;

    public MessagePhraseWordSelected(PhraseWord w) : base(false)
    {
        Word = w;
        Send();
    }
}

//now passes the words and whether the message responder
//should disable the strips, hide the cards, transit the words in, etc
public class MessagePhraseWordsReady : Message
{
    public PhraseWord[] Words;
    public bool TransitIn;
    public bool ShowNewPuzzleMsg;
    /// <summary>
    /// Both flags default to true, so a caller that passes only the words gets both the transit-in
    /// and the new-puzzle message.
    /// </summary>
    public MessagePhraseWordsReady(PhraseWord[] w, bool transitIn = true, bool showNewPuzzle = true) : base(false)
    {
        Words = w;
        TransitIn = transitIn;
        ShowNewPuzzleMsg = showNewPuzzle;
        Send();
    }
}

public class MessagePreparePhraseWords : Message
{
    public PhraseWord[] Words;

    public MessagePreparePhraseWords(PhraseWord[] w) : base(false)
    {
        Words = w;
        Send();
    }
}

public class MessageTransitInPhraseWords : Message
{
    public bool ShowNewPuzzleMsg;

    /// <summary>
    /// ShowNewPuzzleMsg defaults to true, the same default MessagePhraseWordsReady uses.
    /// </summary>
    public MessageTransitInPhraseWords(bool showNewPuzzle = true) : base(false)
    {
        ShowNewPuzzleMsg = showNewPuzzle;
        Send();
    }
}

public class MessagePlayerGuess : Message
{
    public bool Correct;
    public string Guess;
    public PhraseWord Word;

    /// <summary>
    /// Correct is passed in alongside the guess text; nothing here compares Guess with the word.
    /// </summary>
    public MessagePlayerGuess(bool c, string guess, PhraseWord w) : base(false)
    {
        Correct = c;
        Guess = guess;
        Word = w;

        Send();
    }
}

public class MessagePromptCreated : Message
{
    public PromptResult Prompt;

    public MessagePromptCreated(PromptResult r) : base(false)
    {
        Prompt = r;
        Send();
    }
}

public class MessagePromptIntroduced : Message
{ 
    public MessagePromptIntroduced() : base(true) { }    
}

public class MessageRequestNewGame : Message
{
    public bool GoToNextPhrase;

    /// <summary>
    /// The parameterless form sets GoToNextPhrase to true; the second overload lets the caller pass
    /// false instead.
    /// </summary>
    public MessageRequestNewGame() : base(false)
    {
        GoToNextPhrase = true;
        Send();
    }

    public MessageRequestNewGame(bool goToNextPhrase) : base (false)
    {
        GoToNextPhrase = goToNextPhrase;
        Send();
    }
}
