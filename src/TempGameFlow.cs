/*
 * Drives a single test game. Awake builds a fixed list of prompt and answer strings and a
 * ChooseElimination sized to their count. Start creates the phrase, registers for hint-ready,
 * new-game and prompt-introduced messages, then starts phrase choice and a hearts grant. A
 * new-game request clears the prompt presentation and repeats both steps. When the prompt is
 * introduced, SendWordSelected selects the first word, outlines its fridge magnet, switches input
 * to GameplayOrders and then starts the detective intro.
 */
using UnityEngine;
using System.Collections;

public partial class TempGameFlow : MonoBehaviour {

	/// <summary>
	/// Created in Start; SendWordSelected reads its Words.
	/// </summary>
	public PhraseObject Phrase;

	private string[] PhraseChoices;
	
	private ChooseElimination PhraseChooser;
	
	public int EligibleWordCount = 18;
	
	// Use this for initialization
	void Awake () {
		// Entries share one layout: lead-in text, ^, clue, |, answer, and in some entries a
		// further | and a tag.
		PhraseChoices = new string[] {
			"This phrase is the collective noun (group name) for:^Black birds|A murder of crows",
			"This phrase is the collective noun (group name) for:^Tall mammals|A tower of giraffes",
				
			"This phrase is the collective noun (group name) for:^Talking birds|A pandemonium of parrots",
			"This phrase is the collective noun (group name) for:^Short-legged marsupials|A wisdom of wombats",
			"This phrase is the collective noun (group name) for:^White birds|A pitying of doves",
			"This phrase is the collective noun (group name) for:^Trumpeters|A memory of elephants",
			"This phrase is the collective noun (group name) for:^Relatives of polecats|A business of ferrets",
			"This phrase is the collective noun (group name) for an animal that:^Stands on one leg|A flamboyance of flamingos",
			"This phrase is the collective noun (group name) for:^Freshwater fish|A troubling of goldfish",
			
			"This phrase is the collective noun (group name) for:^Hooting animals|A parliament of owls",
			"This phrase is the collective noun (group name) for:^Edgar Allen Poe birds|An unkindness of ravens",
			"This phrase is the collective noun (group name) for:^A whole lot of fun|A barrel of monkeys",
			"This phrase is the collective noun (group name) for an animal whose name means:^Spined Pig|A prickle of porcupines",
			"This phrase is the collective noun (group name) for:^Look out!|An ambush of tigers",
			
			"This phrase is an anagram (rearranges the letters) of:^Morgan Freeman|Orange Farm Men",
			"This phrase is an anagram (rearranges the letters) of:^Clint Eastwood|Into a Cold Stew",
			"This phrase is an anagram (rearranges the letters) of:^Tom Cruise|Crime to Us",
			"This phrase is an anagram (rearranges the letters) of:^Justin Bieber|Bits be Injure",
			"This phrase is an anagram (rearranges the letters) of:^Kim Kardashian|His Kinda Karma",
			
			"This phrase is an anagram (rearranges the letters) of:^Britney Spears|A Present by IRS",
			"This phrase is an anagram (rearranges the letters) of:^Tiger Woods|Got So Weird",
			"This phrase is an anagram (rearranges the letters) of:^Donald Trump|Damp Old Runt",
			"This phrase is an anagram (rearranges the letters) of:^Beyonce Knowles|Seen Clown OK Bye",
			"This phrase is an anagram (rearranges the letters) of:^Leonardo Dicaprio|I Canoodled a Prior",
			
			"This phrase has to do with:^Foods starting with the letter Q|Quinoa and quail quesadilla|firstletter q",
			"This phrase has to do with:^A custard made with cantankerous clams|Quarrelsome quahog quiche|firstletter q",
			"This phrase has to do with:^Horse-sized duck or duck-sized horse?|Quacking quadruped|firstletter q",
			
			"This phrase has to do with:^A tight spot|Quite the quandary|firstletter q",
			"This phrase has to do with:^Tim Tebow or Mark Sanchez?|A question of quarterback quality|firstletter q",
			"This phrase has to do with:^Proving the unprovable proof|Quixotic quest for QED|firstletter q",
			"This phrase has to do with:^One good division deserves another|Quid pro quotient|firstletter q",
			
			"This phrase has to do with:^Shiver and shake|Quiver and quake|firstletter q",
			"This phrase has to do with:^Everyday oddities|Quotidian quirks|firstletter q",
			"This phrase has to do with:^A perfectly bitter beverage|Quintessential quinine quaff|firstletter q",
			
			"This phrase has to do with:^Five memorable sayings|Quintet of quotable quips|firstletter q",

			"The famous last words of:^Lady Nancy Astor|Am I dying, or is this my birthday",
			"The famous last words of:^Alexander the Great|To the strongest",
			"The famous last words of:^John Belushi|Just don't leave me alone",
			"The famous last words of:^Humphrey Bogart: I should never have|switched from Scotch to Martinis",
			"The famous last words of:^Bing Crosby|That was a great game of golf fellers",

			"The famous last words of:^Salvador Dalí|Where is my clock",
			"The famous last words of:^Jack Daniel|One last drink please",
			"The famous last words of:^Thomas Edison|It's very beautiful over there",
			"The famous last words of:^Richard Feynman|I'd hate to die twice It's so boring",
			"The famous last words of:^Henry Ford|I'll sleep well tonight",

			"The famous last words of:^Genghis Khan|A real hero",
			"The famous last words of:^Jackie Gleason|I always knew what I was doing",
			"The famous last words of:^Alexander Hamilton|This is a mortal wound doctor",
			"The famous last words of:^Mata Hari|Everything is an illusion",
			"The famous last words of:^George Harrison|Love one another",

			"The famous last words of:^Doc Holliday|This is funny",
			"The famous last words of:^Bob Hope|Surprise me",
			"The famous last words of:^James Joyce|Does nobody understand",
			"The famous last words of:^Robert F. Kennedy|Is everyone else all right",
			"The famous last words of:^John-Maynard Keynes|I should have drunk more Champagne",

			"The famous last words of:^Theodore Roosevelt|Please put out the light",
			"The famous last words of:^Babe Ruth|I'm going over the valley",
			"The famous last words of:^George Bernard Shaw|Dying is easy comedy is hard",
			"The famous last words of:^Francisco (\"Pancho\") Villa|Tell them I said something",
			"The famous last words of:^George Washington|I am not afraid to go",
		};
		// The chooser is sized from the entry count, so adding or removing entries changes its
		// range with no other edit.
		PhraseChooser = new ChooseElimination(PhraseChoices.Length);
		
	}
	
	void Start()
	{
		// Create the phrase
		Phrase = new PhraseObject();
		
		// Each registered type has a matching handler below whose name starts with an underscore.
		Messenger.Register(typeof(MessagePhraseHintReady), gameObject);
		Messenger.Register(typeof(MessageRequestNewGame), gameObject);
		Messenger.Register(typeof(MessagePromptIntroduced), gameObject);
		
		
		// Phrase choice and the hearts grant run as coroutines, so Start returns before either
		// finishes.
		StartCoroutine(ChoosePhraseToPlay());
		
		StartCoroutine(AddHearts());
	}
	
	// due to the animating, we need to send this a wave later. Messages are processed
	// each frame, i.e. this isn't processed until 1f/60 seconds from now.
	
	IEnumerator SendWordSelected()
	{
		yield return new WaitForEndOfFrame();
		
		// If the phrase has no words yet, one more frame passes before the first word is read.
		if (Phrase.Words == null || Phrase.Words.Length == 0)
			yield return new WaitForEndOfFrame();
		
		new MessagePhraseWordSelected(Phrase.Words[0]);
		
		// The first word's fridge magnet gets the selection outline; a missing magnet is logged as
		// an error and the rest still runs.
		FridgePhraseWord fpw = MagnetMaker.FridgePhrase.PhraseInput.GetCorrespondingWord(Phrase.Words[0]);
		if (fpw != null) {
			
			fpw.NotifyAreaSelectionAndOutline();
		}
		else {
			Debug.LogError("NULL first word!");
		}
		
		// Two half-second pauses separate the selection, the switch to GameplayOrders and the
		// detective intro.
		yield return new WaitForSeconds(0.5f);

		// Enable the freezereplacement orders
		FreezerInputHandler.CurOrderName = "GameplayOrders";

		yield return new WaitForSeconds(0.5f);

		// The prompt's presentation is used as a PromptPresentation to start the detective intro.
		PromptPresentation prompt = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		prompt.IntroDetective();
	}
	
	void _PhraseHintReady(MessagePhraseHintReady msg)
	{
		// Enable the freezereplacement orders
		FreezerInputHandler.CurOrderName = "GameplayOrders";
	}
	
	// wait a while, then give the player extra lives
	IEnumerator AddHearts()
	{
		// After one second, five hearts are added one call at a time with the AUTO entrance.
		yield return new WaitForSeconds(1.0f);
		
		HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
		HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
		HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
		HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
		HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
	}
			
	void _RequestNewGame(MessageRequestNewGame msg)
	{
		// Immediately hide the hint clue - don't fade it up
		PhraseObject.ActivePhrase.PromptClue.Presentation = null;

		StartCoroutine(ChoosePhraseToPlay());
		StartCoroutine(AddHearts());
	}
	
	void _PromptIntroduced(MessagePromptIntroduced msg)
	{
		// Word selection waits for this message, so the first word is selected only after the
		// prompt has been introduced.
		StartCoroutine(SendWordSelected());
	}
	
}
