/*
 * A display word in a hint that mirrors a PhraseWord: it shows its own bare word once that phrase
 * word is solved and the phrase word's visible text before then, wrapped in its stored
 * punctuation.
 */
using System.Text;

public class HintWord : DisplayableWord {
	public string BareWord;

	public PhraseWord Corresponding;
	public int DuplicateIndex;

	public string LeadPunctuation = string.Empty;
	public string TrailPunctuation = string.Empty;

	public MagnetBehavior AssociatedMagnet;

	public HintWord() {
		Corresponding = null;
		DuplicateIndex = 0;
	}

	/// <summary>
	/// This and HiddenWord read Corresponding directly, so it must be set before they are used.
	/// </summary>
	public string ActualText {
		get {
			return Corresponding.ActualText;
		}
	}

	public string VisibleText {
		get {
			return Corresponding.IsSolved? BareWord : Corresponding.VisibleText;
		}
	}

	public bool isPhraseWord {
		get {
			return true;
		}
	}

	public bool isIconWord {
		get {
			return false;
		}
	}

	public bool isNewline {
		get {
			return false;
		}
	}

	/// <summary>
	/// Example: with BareWord "cat", lead punctuation "(" and trail punctuation ")", a solved word
	/// reads "(cat)".
	/// </summary>
	public string PunctuationWord {
		get {
			return string.Format("{0}{1}{2}", LeadPunctuation, VisibleText, TrailPunctuation);
		}
	}

	public string HiddenWord {
		get {
			return Corresponding.VisibleText;
		}
	}
	
	public override string ToString() {
		StringBuilder sb = new StringBuilder(64);
		sb.Append("Punctuation: ");sb.Append(PunctuationWord);
		sb.Append("\nBare: ");sb.Append(BareWord);
		sb.Append("\nHidden: ");sb.Append(HiddenWord);
		if(Corresponding != null) {
			sb.Append("\nCorresponding: ");sb.Append(Corresponding.SingularLowercaseText);
			sb.Append("\nDuplicateIndex: ");sb.Append(DuplicateIndex);
		}

		return sb.ToString();
	}
}
