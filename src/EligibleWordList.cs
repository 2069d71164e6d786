/*
 * Holds the candidate words for one phrase word, each as an EligibleWord that keeps its position
 * in the source list and a PlayState. Lists are built from a string array, either supplied or
 * taken from the shared game word list. The state properties group the five PlayState values for
 * gameplay checks, and ForceToSolved settles the list against Parent.PerfectMatch.
 */
#define _DEBUG

using UnityEngine;
using System;

public class EligibleWordList {

  public EligibleWord[] Eligible;
  public PhraseWord Parent;
  public float MinimumWordWidth = 1.25f;

  public EligibleWordList(PhraseWord associatedPhrase) { 
    Parent = associatedPhrase;
    // Reads the word list through the RandomWordChooser singleton, so that instance must exist
    // before this constructor runs.
    SetWordList(RandomWordChooser.instance.GameWords);
  }
  
  public EligibleWordList(string[] words, PhraseWord associatedPhrase) { 
    SetWordList(words);
    Parent = associatedPhrase;
  }
  
  public override bool Equals(object obj) { 
    return Equals(obj as EligibleWordList);
  }
  
  /// <summary>
  /// Two lists are equal when both arrays are null, or when they have the same length and each
  /// position holds the same Word; states and ListIndex values are ignored.
  /// </summary>
  public bool Equals(EligibleWordList ewl) { 
    if (ewl == null) { 
      return false;
    }
    if (Eligible == null) { 
      if (ewl.Eligible == null) { 
        return true;
      }
      return false;
    }
    if (ewl.Eligible == null || Eligible.Length != ewl.Eligible.Length) { 
      return false;
    }
    for (int i=0; i < Eligible.Length; i++) { 
      if (!string.Equals(Eligible[i],ewl.Eligible[i])) { 
        return false;
      }
    }
    return true;
  }
  
  public override int GetHashCode() { 
    return base.GetHashCode();
  }
  
  /// <summary>
  /// A null list leaves Eligible null. Otherwise every word starts INITIAL and records its
  /// position, so ["a","b"] gives ListIndex 0 and 1.
  /// </summary>
  public void SetWordList(string[] list) { 
    if (list == null) { 
      Eligible = null;
      return;
    }
    Eligible = new EligibleWordList.EligibleWord[list.Length];
    for (int i=0; i < list.Length; i++) { 
      Eligible[i] = new EligibleWordList.EligibleWord(list[i]);
      Eligible[i].ListIndex = i;
    }
  }
  
  /// <summary>
  /// Takes the array as given, without renumbering ListIndex or resetting states.
  /// </summary>
  public void SetWordList(EligibleWordList.EligibleWord[] list) { 
    Eligible = list;
  }
  
  /// <summary>
  /// The first word that Parent.PerfectMatch accepts is marked GUESSED_RIGHT and every other word
  /// is CULLED.
  /// </summary>
  public void ForceToSolved() { 
    bool PerfectFound = false;
    foreach (EligibleWordList.EligibleWord e in Eligible) { 
      if (Parent.PerfectMatch(e) && !PerfectFound) { 
        e.State = PlayState.GUESSED_RIGHT;
        PerfectFound = true;
      } else { 
        e.State = PlayState.CULLED;
      }
    }
    // When no word matches, every word has already been set to CULLED before this check runs.
    Asserts.Assert(PerfectFound);
  }

  public class EligibleWord {
    public string Word; 
    public int ListIndex; // What index in the overall list does this Eligible word point at?
    public PlayState State;
    
    public EligibleWord(string word) {
      Word = word;
      State = PlayState.INITIAL;
    }
    public EligibleWord(string word, PlayState s) {
      Word = word;
      State = s;
    }
    
    public int Length {
      get {
        return Word.Length;
      }
    }
    
    /// <summary>
    /// Only CULLED and the two guessed states block guessing, so INITIAL and SELECTED words stay
    /// guessable.
    /// </summary>
    public bool isGuessable {
      get {
        switch (State) { 
          case PlayState.CULLED:
          case PlayState.GUESSED_WRONG:
          case PlayState.GUESSED_RIGHT:
            return false;
          default:
            return true;
        }
      }
    }
    
    public bool selected {
      get {
        return State == PlayState.SELECTED;
      }
    }
    
    // Am I involved with this round in some way?
    public bool inPlay {
      get {
        return (State != PlayState.CULLED) &&
          (State != PlayState.GUESSED_WRONG);
      }
    }
    
    // In the Probability list, or the Selected list?
    public bool FlexibleState { 
      get {
        return (State == PlayState.INITIAL || State == PlayState.SELECTED);
      }
    }
    
    /// <summary>
    /// Lets an entry stand in for its Word wherever a string is expected, as in the string.Equals
    /// comparison above.
    /// </summary>
    public static implicit operator string(EligibleWord w) {
      return w.Word;
    }
  }

  public enum PlayState {
    INITIAL,
    SELECTED, 
    CULLED, 
    GUESSED_WRONG,
    GUESSED_RIGHT   
  }
}
