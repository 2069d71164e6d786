/// <summary>
/// Read-only word contract with separate visible and actual text and three kind flags.
/// </summary>
public interface DisplayableWord {
	string VisibleText { get; }
	string ActualText { get; }
	bool isPhraseWord { get; }
	bool isIconWord { get; }
	bool isNewline { get; }
}
