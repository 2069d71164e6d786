/*
 * Holds inspector-set audio, skin, layout and coin-chance settings for phrase play, and Start
 * registers this object for phrase-solved and word-solved messages. When a phrase is reported
 * solved, it checks every loaded phrase and creates a victory message only if none is still
 * unsolved; word-solved messages trigger nothing here.
 */
using UnityEngine;

public class GamePhraseManager : MonoBehaviour
{
	public AudioClip	WordSolveClapping;
	public AudioClip	PhraseSolveCheers;
	
	public GUISkin	GSkin1;
	
	public Font		FontToUse;
	
	public float	ThemeWidth = 400.0f;
	public float	HintWidth = 500.0f;
	public float	HintBottomOffset = 15.0f;
	
	public float	EntryWidth = 200.0f;
	public float	EntrySpacing = 10.0f;
	public TextAnchor	EntryAlignment = TextAnchor.MiddleCenter;

	public float PhraseSolveCoinMaxChance;
	public float PhraseCoinChance;

	public Texture2D NormalHoverTexture;
	public Texture2D CoinHoverTexture;
	
	public float ImageCoinChance;
	public float WikipediaChance;
	public float WordSolvedNewCoinChance;
	public float PhraseSolvedNewCoinChance;

	public int	PhraseChances;

	void Start()
	{
		Messenger.Register(typeof(MessagePhraseSolved), gameObject);
		Messenger.Register(typeof(MessageWordSolved), gameObject);
	}

	// Update is called once per frame
	void Update ()
	{
	}
		
	public void _PhraseSolved(MessagePhraseSolved message)
	{
		bool victory = true;
		// Stops at the first unsolved phrase; an empty phrase list counts as victory.
		foreach(PhraseObject phrase in PhraseLoader.instance.Phrases)
		{
			if (!phrase.IsSolved())
			{
				victory = false;
				break;
			}
		}

		// only victory when the last word in the last phrase is solved
		if (victory)
		{
			new MessageVictory();
		}
	}
	
	public void _WordSolved(MessageWordSolved message)
	{
	}

	
}
