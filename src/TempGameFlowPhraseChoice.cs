using UnityEngine;
using System.Collections;

/// <summary>
/// The phrase choosing half of TempGameFlow.
/// </summary>
public partial class TempGameFlow
{
	/// <summary>
	/// Waits a frame, then picks a phrase not played since the list was last used up, builds a
	/// puzzle from it (one word per word of the answer, each with the entry's optional selector as
	/// its eligible-word rule), puts it on the phrase and shows its prompt.
	/// </summary>
	IEnumerator ChoosePhraseToPlay()
	{
		yield return new WaitForEndOfFrame();

		int choice;
		PhraseChooser.Choose(out choice);
		string[] fields = PhraseChoices[choice].Split('|');

		StoryChapterPuzzle puzzle = new StoryChapterPuzzle();
		puzzle.name = fields[1];
		puzzle.prompt = fields[0];
		puzzle.ew_count = EligibleWordCount;
		string[] words = fields[1].Split(' ');
		puzzle.pword = new StoryChapterPuzzlePword[words.Length];
		for (int i = 0; i < words.Length; i++)
		{
			puzzle.pword[i] = new StoryChapterPuzzlePword();
			puzzle.pword[i].solution = words[i];
			puzzle.pword[i].ew_algorithm = fields.Length > 2 ? fields[2] : string.Empty;
		}

		Phrase.SetPuzzle(puzzle);
		PhraseObject.ActivePhrase = Phrase;
		Phrase.CreatePromptPresentation();
	}
}
