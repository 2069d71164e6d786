/*
 * Central singleton for clues: it holds the clue equipment table, turns clue-applied messages into
 * per-type hint behaviours, and runs image search requests whose completion it polls each frame.
 * Its static accessors all read the one instance set in Awake, so they need that Awake to have run
 * first. Start registers for three message types, and the underscore handlers either attach a
 * result to every word of the active phrase or build a behaviour on a new child object. Clues a
 * word already holds are rebuilt through CreateExistingBehaviorOfType after a frame delay. In the
 * editor it can also check canned clue data and try downloading every image clue.
 */
#define _DEBUG

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintFactory : StoreFrontManager<HintType> {
	/// <summary>
	/// Tuning values read through the static WebSearchParams accessor; nothing in this class reads
	/// the individual fields.
	/// </summary>
	[System.Serializable]
	public class WebSearchParameters {

		public int MaxStandardSearchOffset;
		public int MaxCommonSearchOffset;
		public int SearchCount;
		public int SolutionPoolSize;

		public float RelevanceThreshold;
		public float SelectionRelevanceMinimum;
	}

	public enum ClueSortOrder {
		ORDERED,
		RANDOM
	}

	/// <summary>
	/// Set by the first Awake to run; the static accessors below dereference it without a null
	/// check.
	/// </summary>
	public static HintFactory instance;

	public EquipmentInventory Inventory;

	public bool ValidateClueCounts = true;
	public bool ValidateImageClues;

	public ClueSortOrder ClueOrdering = ClueSortOrder.RANDOM;
	public int RandomSortingPasses = 2;

	/// <summary>
	/// One-based chapter numbers for the image check; null or empty means every chapter.
	/// </summary>
	public int[] ChaptersToImageValidate;

	public CannedHackerClues HackerClueCan;

	public Texture2D ImageDownloadErrorTex;

	/// <summary>
	/// Requests started by MakeImageSearch; Update delivers their results and destroys each one's
	/// GameObject once it stops working.
	/// </summary>
	List<JsonRequest> WorkingHints;
	public WebSearchParameters WebSearchP;

	public override StoreFront Front {
		get {
			return StoreFront.CLUES;
		}
	}

	public static EquipmentInventory EquipInventory {
		get {
			return instance.Inventory;
		}
	}

	public static CannedHackerClues HackerClues {
		get {
			return instance.HackerClueCan;
		}
	}

	public static ClueSortOrder SortOrder {
		get {
			return instance.ClueOrdering;
		}
	}

	public static int RandomSortPasses {
		get {
			return instance.RandomSortingPasses;
		}
	}

	public static WebSearchParameters WebSearchParams {
		get {
			return instance.WebSearchP;
		}
	}
	
	public ClueEquipmentType[] HintEquipment;

	public static ClueEquipmentType[] Equipment {
		get {
			return instance.HintEquipment;
		}
	}

	/// <summary>
	/// Linear search that returns the first entry whose ClueT matches, or null when no equipment is
	/// set up for that type.
	/// </summary>
	public static ClueEquipmentType GetEquipment(HintType hType) {
		foreach (var equip in instance.HintEquipment) {
			if (equip.ClueT == hType)
				return equip;
		}

		return null;
	}

	/// <summary>
	/// Builds a new array parallel to StoreAvailable: slot i holds the equipment for
	/// StoreAvailable[i], or null when GetEquipment finds none, so callers must allow null entries.
	/// </summary>
	public static ClueEquipmentType[] StoreEquipment {
		get {
			int n = instance.StoreAvailable.Count;
			ClueEquipmentType[] ret = new ClueEquipmentType[n];
			for (int i = 0; i < n; ++i) {
				ret[i] = GetEquipment(instance.StoreAvailable[i]);
			}
			return ret;
		}
	}

	public override EquipmentType[] GetAvailableEquipment {
		get {
			return StoreEquipment;
		}
	}

	/// <summary>
	/// Besides the base bookkeeping, takes the matching equipment off the player so an unavailable
	/// clue type does not stay equipped; skipped when no equipment matches or no inventory is
	/// assigned.
	/// </summary>
	public override void MakeUnavailable(HintType ht) {
		base.MakeUnavailable(ht);
		ClueEquipmentType ept = GetEquipment(ht);
		if (ept != null && Inventory != null) {
			Inventory.Unequip(ept);
		}
	}

	/// <summary>
	/// Returns the whole equipment table, not a list filtered by what the inventory holds.
	/// </summary>
	public ClueEquipmentType[] PlayerEquippedClues {
		get {
			return HintEquipment;
		}
	}

	/// <summary>
	/// Singleton guard: a later copy destroys its GameObject and returns before touching any state,
	/// so only the first one sets up WorkingHints and the store.
	/// </summary>
	private void Awake() {
		if(instance == null) {
			instance = this;
		} else {
			Destroy( gameObject );
			return;
		}

		BaseInstance = this;

		WorkingHints = new List<JsonRequest>();

		// Keeps the factory across scene loads, so hint behaviours parented to it survive scene
		// changes.
		DontDestroyOnLoad(this);

		SetAvailabilityTo(StartingAvailabile, false);
	}

	/// <summary>
	/// Adds the search component to go, or to a new GameObject when go is null, starts the query
	/// and tracks it in WorkingHints. Update later destroys that GameObject when the request
	/// finishes, so a caller-supplied go is destroyed along with it.
	/// </summary>
	public JsonBingImageSearch MakeImageSearch(PhraseWord pw, GameObject go, string searchTerms, int offset, int count, ImgSearchCompletedFunc searchComplete, ImageLoadedFunc loadComplete, object userParams, BingImageFilter filters = BingImageFilter.DEFAULT) {
		if(go == null) {
			go = new GameObject();
		}
		
		var bre = go.AddComponent<JsonBingImageSearch>();
		bre.AssociatedWord = pw;
		bre.Initialize(searchComplete, loadComplete, userParams, true, false);
		bre.BeginQuery(searchTerms, count, offset, filters);
		WorkingHints.Add(bre);
		return bre;
	}

	/// <summary>
	/// Same setup as the query overload, but feeds already fetched results to the component instead
	/// of starting a new search.
	/// </summary>
	public JsonBingImageSearch MakeImageSearch(PhraseWord pw, GameObject go, Image_BingShell results, ImgSearchCompletedFunc searchComplete, ImageLoadedFunc loadComplete, object userParams) {
		if(go == null) {
			go = new GameObject();
		}
		
		var bre = go.AddComponent<JsonBingImageSearch>();
		bre.AssociatedWord = pw;
		bre.Initialize(searchComplete, loadComplete, userParams, true, false);
		bre.ProcessExistingResults(results);

		WorkingHints.Add(bre);
		return bre;
	}
	
	// Use this for initialization
	void Start() {
		// _HintApplied, _PhraseHintReady and _PromptCreated each take one of these message types
		// as their only parameter.
		Messenger.Register(typeof(MessageHintApplied), this.gameObject);
		Messenger.Register(typeof(MessagePhraseHintReady), this.gameObject);
		Messenger.Register(typeof(MessagePromptCreated), this.gameObject);
		// Both data checks are coroutines and run only in the editor.
		if(Application.isEditor) {
			if(ValidateClueCounts) {
				StartCoroutine(RunClueCountValidation());
			}
			if(ValidateImageClues) {
				StartCoroutine(RunImageClueValidation());
			}
		}
	}
	
	// Update is called once per frame
	void Update() {
		// Walks backwards so RemoveAt(i) only shifts entries already visited. Results are
		// delivered before the isWorking test, so a request that stops working with results still
		// pending notifies before it is destroyed.
		int n = WorkingHints.Count;
		for(int i = n - 1; i >= 0; --i) {
			JsonRequest bre = WorkingHints[i];
			if(bre.shouldSendResults) {
				bre.NotifyCompletion();
			}
			if( !bre.isWorking ) {
				WorkingHints.RemoveAt(i);
				Destroy(bre.gameObject);
			}
		}
	}

	/// <summary>
	/// Does nothing without a result or an active phrase; otherwise every word of the phrase
	/// receives the same phrase-level result.
	/// </summary>
	void _PhraseHintReady(MessagePhraseHintReady msg) {
		if(msg == null || msg.Result == null) {
			return;
		}

		PhraseObject po = PhraseObject.ActivePhrase;
		if(po == null) {
			return;
		}

		foreach(var w in po.Words) {
			w.Hints.AttachHintResult(msg.Result);
		}
	}

	void _PromptCreated(MessagePromptCreated msg) {
		if(msg == null || msg.Prompt == null) {
			return;
		}

		PhraseObject po = PhraseObject.ActivePhrase;
		if(po == null) {
			return;
		}

		// The prompt is marked successful before it is shared with each word of the active phrase.
		msg.Prompt.Result = HintResult.ResultValue.SUCCESS;
		foreach(var w in po.Words) {
			w.Hints.AttachHintResult(msg.Prompt);
		}
	}

	/// <summary>
	/// A set OverrideType decides which behaviour is built, but the message's Hint is still what
	/// gets passed on as the displayed type.
	/// </summary>
	void _HintApplied(MessageHintApplied msg) {
		if(msg.OverrideType != HintType.NONE ) {
			CreateBehaviorOfType(msg, msg.OverrideType);
		} else {
			CreateBehaviorOfType(msg, msg.Hint);
		}
	}

	void CreateBehaviorOfType(MessageHintApplied msg, HintType h) {
		// Each listed type gets its own behaviour; any other type, such as PROMPT or NONE, only
		// moves the hint listener to that type and index.
		switch(h) {
		case HintType.PHRASE_WEB_SEARCH:
			MakeHintBehavior<PhraseWebSearchBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		case HintType.WORD_IMAGE_SEARCH:
			// The image behaviour is flagged as paid only for a fresh purchase that was not handed
			// out automatically.
			MakeHintBehavior<ImageHintBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType, msg.IsNewPurchase && !msg.IsAutoClue);
			break;
		case HintType.WORD_WIKI_SEARCH:
			MakeHintBehavior<WikipediaHintBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		case HintType.WORD_HACKER_HINT:
			MakeHintBehavior<HackerHintBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		case HintType.WORD_TWITTER_SEARCH:
			MakeHintBehavior<TwitterHintBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		case HintType.WORD_COMMON_HINT:
			MakeHintBehavior<CommonWordHintBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		case HintType.WORD_WEB_SEARCH:
			MakeHintBehavior<WebSearchBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		case HintType.WORD_NEWS_HINT:
			MakeHintBehavior<NewsSearchBehavior>(msg.Word, msg.Hint, msg.OverrideType, msg.IndexOfType);
			break;
		default:
			OrderRequest(h, msg.IndexOfType);
			break;
		}
	}

	/// <summary>
	/// Rebuilds a clue that a word already holds, using the override type when one is set, and
	/// defers the work by framesToWait frames through DoExistingResult.
	/// </summary>
	public void CreateExistingBehaviorOfType(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex, int framesToWait) {
		HintType actualHintOfInterest = overrideType;
		if(overrideType == HintType.NONE) {
			actualHintOfInterest = h;
		}

		w.Hints.GetResult(actualHintOfInterest, indexOfType);
		StartCoroutine(DoExistingResult(w, h, overrideType, indexOfType, xmlLookupIndex, framesToWait));
	}

	IEnumerator DoExistingResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex, int framesToWait) {
		int workedFrames = 0;
		// Waits framesToWait end-of-frame points; zero or a negative count goes straight to
		// building.
		while(workedFrames < framesToWait) {
			yield return new WaitForEndOfFrame();
			++workedFrames;
		}
		HintType typeToCreate = overrideType;
		if(overrideType == HintType.NONE) {
			typeToCreate = h;
		}
		// PHRASE_WEB_SEARCH has no rebuild path here and falls through to the warning.
		switch(typeToCreate) {
		case HintType.WORD_IMAGE_SEARCH:
			ImageHintBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		case HintType.WORD_WIKI_SEARCH:
			WikipediaHintBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		case HintType.WORD_HACKER_HINT:
			HackerHintBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		case HintType.WORD_TWITTER_SEARCH:
			TwitterHintBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		case HintType.WORD_COMMON_HINT:
			CommonWordHintBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		case HintType.WORD_WEB_SEARCH:
			WebSearchBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		case HintType.WORD_NEWS_HINT:
			NewsSearchBehavior.GenerateResult(w, h, overrideType, indexOfType, xmlLookupIndex);
			break;
		default:
			Debug.LogWarning("Unknown type " + typeToCreate);
			break;
		}
		// A rebuilt clue starts hidden, as if it had transited out, until it is shown.
		HintResult made = w.Hints.GetExistingResult(typeToCreate, indexOfType);
		if(made.Presentation != null) {
			made.Presentation.OnTransitionEnded(TransitionState.TRANSIT_OUT);
		}
	}
	/// <summary>
	/// Builds one behaviour on a new child of the factory. If the word already shows this type at
	/// this index, no behaviour is made and the listener is just pointed at the existing one.
	/// </summary>
	void MakeHintBehavior<T>(PhraseWord w, HintType associatedType, HintType overrideType, int indexOfType, bool paidFor = false) where T : HintBehavior {
		if(w != null && w.IsHintInUse(associatedType, indexOfType)) {
			FridgeHintInput.HintListener.RequestTo(associatedType, indexOfType);
			return;
		}
		GameObject go = new GameObject();
		go.transform.parent = transform;
		HintBehavior bre = go.AddComponent<T>();
		// Phrase-level hints belong to the whole phrase, so only word hints get an owner word.
		if(!HintTypeUtils.IsPhraseHintType(associatedType)) {
			bre.OwnerWord = w;
		}
		bre.DisplayType = associatedType;
		bre.OverrideType = overrideType;
		bre.PaidFor = paidFor;
		bre.BeginHint(w, indexOfType);

		// Uses DisplayType, which is the associated type set above, not the override.
		FridgeHintInput.HintListener.RequestTo(bre.DisplayType, indexOfType);
	}

	void OrderRequest(HintType hType, int indexOfType) {
		FridgeHintInput.HintListener.RequestTo(hType, indexOfType);
	}

	void ApplyPhraseWebHint(PhraseWord w) {
		Asserts.Assert(w == null);
	}

	void ApplyImageHint(PhraseWord w) {

	}

	void ApplyWordWikiHint(PhraseWord w) {

	}

	void ApplyWordTwitterHint(PhraseWord w) {

	}

	public void QueuePromptAddition(HintPresentationContainer preso) {
		StartCoroutine(PromptAdditionWatch(preso));
	}

	/// <summary>
	/// Polls once per frame for up to three seconds until the active phrase has a prompt clue whose
	/// presentation is a PromptPresentation. The add is attempted after the loop whether or not
	/// both were found, so a timeout still calls AttemptPromptAdd.
	/// </summary>
	IEnumerator PromptAdditionWatch(HintPresentationContainer preso) {
		PromptResult res = null;
		PromptPresentation pp = null;
		float maxTime = 3f;
		float t = 0f;
		while((res == null || pp == null) && t < maxTime) {
			yield return new WaitForEndOfFrame();
			if(res == null) {
				res = PhraseObject.ActivePhrase.PromptClue;
			}
			if(res != null && pp == null) {
				pp = res.Presentation as PromptPresentation;
			}
			t += Time.deltaTime;
		}

		if(preso != null) {
			bool worked = preso.AttemptPromptAdd(false);
			if(!worked) {
				Debug.LogWarning("PromptAdditionWatch failed");
			}
		}
	}

	/// <summary>
	/// Waits two frames, then logs for each canned word, chapter by chapter, whether it has enough
	/// canned clue types.
	/// </summary>
	IEnumerator RunClueCountValidation() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// Index 0 of AllChapters is not checked.
		int startingChapter = 1;
		for(int i = startingChapter; i < ChapterManager.instance.AllChapters.Length; ++i) {
			ChapterContainer cc = ChapterManager.instance.AllChapters[i];
			foreach(var puzzle in cc.Chapter.puzzle) {
				if(puzzle.isEmpty) {
					continue;
				}
				string header = cc.Chapter.chptr_name + " " + puzzle.name + ": ";
				foreach(var pw in puzzle.pword) {
					ValidateCannedClueContents(pw);
					bool isOkay = false;
					HintType[] ht = pw.CannedClueTypes;
					if(ht == null) {
						Debug.LogError(header + pw.solution + ": empty canned clues");
						continue;
					}
					// A word is okay with three or more types. With fewer it still passes if it
					// has override search and clue text, at least one type and more than three
					// images, or if it is a common word with at least two types. Example: two
					// types, not common, four images and both override fields set passes by the
					// first rule.
					if(ht.Length < 3) {
						if(!string.IsNullOrEmpty(pw.over_search) && !string.IsNullOrEmpty(pw.over_clue) &&
						   ht.Length >= 1 && pw.cimage != null && pw.cimage.Length > 3) {
							isOkay = true;
						}
						if(PhraseWord.IsCommon(pw.solution) && ht.Length >= 2) {
							isOkay = true;
						}
					} else {
						isOkay = true;
					}

					if(isOkay) {
						Debug.Log(pw.solution + " okay");
					} else {
						Debug.LogError(header + pw.solution + ": insufficient canned clues (" + ht.Length + ")");
					}
				}
			}
		}
	}

	/// <summary>
	/// Warns for each empty field of every twitter, web and news clue, and for dates that
	/// DateTime.Parse rejects; missing arrays are skipped.
	/// </summary>
	void ValidateCannedClueContents(StoryChapterPuzzlePword pw) {
		TwitterClueXml[] twits = pw.ctwitter;
		WebClueXml[] webs = pw.cweb;
		NewsClueXml[] news = pw.cnews;
		if(twits != null) {
			foreach(var twit in twits) {
				ValidateField(pw, twit.twit_fu, "twitter", "twit_fu");
				ValidateField(pw, twit.twit_fun, "twitter", "twit_fun");
				ValidateField(pw, twit.twit_text, "twitter", "twit_text");
				ValidateField(pw, twit.twit_time, "twitter", "twit_time");
				ValidateDate(pw, twit.twit_time);
			}
		}
		if(webs != null) {
			foreach(var web in webs) {
				ValidateField(pw, web.ctype, "web", "ctype");
				ValidateField(pw, web.descrip, "web", "descrip");
				ValidateField(pw, web.title, "web", "title");
				ValidateField(pw, web.url, "web", "url");
			}
		}
		if(news != null) {
			foreach(var n in news) {
				ValidateField(pw, n.descrip, "news", "descrip");
				ValidateField(pw, n.source, "news", "source");
				ValidateField(pw, n.title, "news", "title");
				ValidateField(pw, n.url, "news", "url");
				ValidateField(pw, n.date, "news", "date");
				ValidateDate(pw, n.date);
			}
		}
	}

	/// <summary>
	/// Any parse failure, including a null date, is caught and logged as a warning rather than
	/// stopping the check.
	/// </summary>
	void ValidateDate(StoryChapterPuzzlePword pw, string date) {
		try {
			System.DateTime.Parse(date);
		} catch(System.Exception) {
			Debug.LogWarning("Invalid date " + date + " in word \"" + pw.solution + "\"");
		}
	}

	void ValidateField(StoryChapterPuzzlePword pw, string field, string type, string fieldName) {
		if(string.IsNullOrEmpty(field)) {
			Debug.LogWarning("Word \"" + pw.solution + "\" has null field : " + type + ", " + fieldName);
		}
	}

	IEnumerator RunImageClueValidation() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		int[] chptrs = null;
		// Listed entries are shifted from one-based to zero-based by writing back into the same
		// array; otherwise every chapter index is used, including 0.
		if(ChaptersToImageValidate != null && ChaptersToImageValidate.Length > 0) {
			chptrs = ChaptersToImageValidate;

			for(int i = 0; i < chptrs.Length; ++i) {
				chptrs[i] = chptrs[i] - 1;
				Asserts.Assert(chptrs[i] >= 0);
			}
		} else {
			chptrs = new int[ChapterManager.instance.AllChapters.Length];
			for(int i = 0; i < ChapterManager.instance.AllChapters.Length; ++i) {
				chptrs[i] = i;
			}
		}

		for(int q = 0; q < chptrs.Length; ++q) {
			ChapterContainer cc = ChapterManager.instance.AllChapters[chptrs[q]];
			foreach(var puzzle in cc.Chapter.puzzle) {
				if(puzzle.isEmpty) {
					continue;
				}
				string header = cc.Chapter.chptr_name + " " + puzzle.name + " ";
				foreach(var pw in puzzle.pword) {
					string w = header + pw.solution + " ";
					if(pw.cimage != null) {
						var imgs = pw.cimage;
						foreach(var img in imgs) {
							// Downloads run one at a time because each is yielded on before the
							// next starts.
							yield return StartCoroutine(AttemptImgDownload(img, w));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses a texture format from the URL's last four characters, waits up to three seconds for
	/// the download, then logs an error, a timeout or success.
	/// </summary>
	IEnumerator AttemptImgDownload(ImageClueXml img, string header) {
		WWW imageWww = new WWW(img.url);
		float t = 0f;
		// Example: a URL ending in ".png" gives ".png", so ARGB32; ".jpeg" gives "jpeg" and ".jpg"
		// gives ".jpg", both RGB24. A URL shorter than four characters makes Substring throw.
		string last = img.url.Substring(img.url.Length - 4, 4);
		TextureFormat format = TextureFormat.RGB24;
		if(last.Contains("png")) {
			format = TextureFormat.ARGB32;
		} else if(last.Contains("jpeg") || last.Contains("jpg")) {
			format = TextureFormat.RGB24;
		} else {
			Debug.LogError("Illegal image format at link " + img.url);
		}
		// int.Parse throws on missing or non-numeric sizes, which ends this coroutine.
		int w = int.Parse(img.img_width);
		int h = int.Parse(img.img_height);

		float timeout = 3f;
		float stop = Time.time + timeout;
		Texture2D t2d = new Texture2D(w, h, format, false);
		// Time.time bounds the wait; t only sums frame times for the log line.
		while(!imageWww.isDone && stop > Time.time) {
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Debug.Log(string.Format("Image download took {0} with timeout {1}", t, timeout));
		if(!string.IsNullOrEmpty(imageWww.error)) {
			Debug.LogError(header + "(" + img.url + "): " + imageWww.error);
		}
		// A finished download is loaded into the texture even when an error was logged above.
		if(!imageWww.isDone) {
			imageWww.Dispose();
			Debug.LogError(header + "(" + img.url + "): image Download timed out");
		} else {
			imageWww.LoadImageIntoTexture(t2d);
			Debug.Log(header + ": image okay");
		}
	}

}
