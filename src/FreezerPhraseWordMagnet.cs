/*
 * Freezer list magnet for one phrase word, with a small rarity label box above its top right
 * corner. CreateInstances builds the magnets and boxes in batches, places each box, attaches this
 * component and installs it as the magnet's geometry. InitRarityLabel keeps the label matched to
 * the word's selection state, rebuilding it red with bold white text when selected and white with
 * black text otherwise; it runs at creation, on enable, and when a phrase-word-selected message
 * arrives. Holding or tapping reports the word to the notifier.
 */
#define _DEBUG

using UnityEngine;

#region FreezerPhraseWordMagnet
public class FreezerPhraseWordMagnet : FreezerInterfaceItem {
	ColoredBox mRarityBox;
	TextMesh mRarityLabel;
	public PhraseWord Word;
	/// <summary>
	/// True while the red label is shown; used to skip rebuilding when nothing changed and to skip
	/// graying.
	/// </summary>
	bool mIsRed;
	public ColoredBox RarityBox { get { return mRarityBox; } }
	public TextMesh RarityLabel { get { return mRarityLabel; } }
	protected override void Awake() {
		// Bounds are sized from children before base.Awake, which then keeps them because
		// mBoundsInitialized is set.
		mBounds=new Bounds();
		mBounds.size=InterfaceUtils.CombinedBoundsSizeFromChildren(transform, PlayAreaConstants.instance.MagnetDepth);
		mBoundsInitialized=true;
		mIsRed=false;
		base.Awake();
	}
	protected override void Start() {
		base.Start();
		// Registers this object for MessagePhraseWordSelected; _PhraseWordSelected handles it by
		// refreshing the label.
		Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
	}
	void _PhraseWordSelected(MessagePhraseWordSelected msg) {
		InitRarityLabel();
	}
	protected virtual void OnEnable() {
		// AddComponent runs OnEnable before CreateInstances assigns mRarityBox, so the label is
		// still missing on that first call.
		if(mRarityBox==null) {return;}
		InitRarityLabel();
	}
	void InitRarityLabel() {
		// Position and rotation are captured before the box is destroyed, so its replacement takes
		// the same place.
		Transform tRarityBox=mRarityBox.transform;
		Vector3 p=tRarityBox.localPosition;
		Quaternion q=tRarityBox.localRotation;
		// A null Word counts as unselected.
		if(Word==null || !Word.IsSelected()) {
			// On the first call mIsRed is false, so an unselected word keeps the box built by
			// CreateInstances.
			if(!mIsRed) {
				return;
			}
			mIsRed=false;
			Destroy(mRarityBox.gameObject);
			BoxCreationParams bcp=new BoxCreationParams(MagnetMaker.Freezer.White_RarityLabel,
			                                            MagnetMaker.Freezer.RarityLabelTextScale,
			                                            TextAnchor.LowerRight,
			                                            MagnetMaker.SansBlack);
			mRarityBox=MagnetMaker.Make(PhraseWord.RarityString(Word.Rarity),bcp);
			mRarityLabel=mRarityBox.GetComponent<TextMesh>();
			tRarityBox=mRarityBox.transform;
			tRarityBox.parent=Tx;
			tRarityBox.localPosition=p;
			tRarityBox.localRotation=q;
		}
		else {
			if(mIsRed) {
				return;
			}
			mIsRed=true;
			Destroy(mRarityBox.gameObject);
			// Selected labels use text 10% larger.
			BoxCreationParams bcp=new BoxCreationParams(MagnetMaker.Freezer.Red_RarityLabel,
			                                            MagnetMaker.Freezer.RarityLabelTextScale*1.1f,
			                                            TextAnchor.LowerRight,
			                                            MagnetMaker.SansBoldWhite);
			mRarityBox=MagnetMaker.Make(PhraseWord.RarityString(Word.Rarity),bcp);
			mRarityLabel=mRarityBox.GetComponent<TextMesh>();
			tRarityBox=mRarityBox.transform;
			tRarityBox.parent=Tx;
			tRarityBox.localPosition=p;
			tRarityBox.localRotation=q;
		}
	}
	public override float ItemSpacing { get { 
		return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.MenuSpacingSh);
	} }
	public override bool GrayedOut {
		set {
			base.GrayedOut=value;
			// don't do this, because if red box overlails back box, the gray returns...
			// and begins looking smudgy
			if(!mIsRed) {
				mRarityBox.GrayOut(value);
			}
		}
	}
	protected override void SetupCollider() {
		if(Magnet==null) {
			return;
		}
		mCollider=Magnet.collider as BoxCollider;
		if(mCollider==null) {
			return;
		}
		float w=Magnet.magnetWidth;
		float d=Magnet.magnetDepth;
		float h=Magnet.magnetHeight;
		// Tap area is 1.75 spacings taller than the magnet, wider than the base class's single
		// spacing.
		float s=ItemSpacing*1.75f;
		mCollider.size=new Vector3(w, d, h+s);
	}
	#region tap methods
	//===============TAP
	public override bool BeginHold(FingerHoldNotifier notifier) {
		// Holding completes at once: the word is reported as soon as the hold begins.
		TapResponse.ApplyTapResponse(gameObject);
		// breaking with instructions that make this more complicated
		notifier.OnHoldComplete(Word);
		return true;
	}
	public override void EndHold(FingerHoldNotifier notifier, bool fingerDown) {
	}
	public override bool Tap(FingerHoldNotifier notifier) {
		TapResponse.ApplyTapResponse(gameObject);
		notifier.OnHoldComplete(Word);
		return true;
	}
	public override bool IsTapped() {
		// Never reports itself as tapped.
		return false;
	}
	#endregion
	
	#region constructors
	public static FreezerPhraseWordMagnet CreateInstance(PhraseWord word, int colorIndex) {
		// A null word or text yields null instead of creating a magnet.
		if(word==null || word.Text==null) {
			return null;
		}
		return CreateInstances(new PhraseWord[] {word}, colorIndex, null)[0];
	}
	public static FreezerPhraseWordMagnet[] CreateInstances(PhraseWord[] words, int colorIndex=-1, Transform parentTx=null) {
		FreezerPhraseWordMagnet[] ret=new FreezerPhraseWordMagnet[words.Length];
		string[] strings=new string[words.Length];
		MagnetCreationParams[] p=new MagnetCreationParams[words.Length];
		// C# remainder keeps the sign, so the default -1 stays negative and each word takes color
		// i modulo the color count; 7 with 5 colors becomes 2.
		colorIndex%=MagnetMaker.Freezer.Colors.Length;
		int cnt=words.Length;
		string[] raritys=new string[words.Length];
		BoxCreationParams[] rp=new BoxCreationParams[words.Length];
		for(int i=0; i<cnt; ++i) {
			int ci=colorIndex;
			if(ci<0) {
				ci=i%MagnetMaker.Freezer.Colors.Length;
			}
			strings[i]=words[i].VisibleText;
			p[i]=new MagnetCreationParams(MagnetMaker.Freezer.Colors[ci],
			                              MagnetMaker.Freezer.MagnetTextScale,
			                              TextAnchor.LowerRight,
			                              MagnetMaker.SansBlack,
			                              parentTx);
			raritys[i]=PhraseWord.RarityString(words[i].Rarity);
			rp[i]=new BoxCreationParams(MagnetMaker.Freezer.RarityLabel,MagnetMaker.Freezer.RarityLabelTextScale,
			                            TextAnchor.LowerRight,MagnetMaker.SansBlack);
		}
		// Magnets and boxes are made in one batch each, in the same order as words.
		MagnetController[] mcs=MagnetMaker.Make(strings, p);
		ColoredBox[] boxes=MagnetMaker.Make(raritys, rp);
		float rarityPad=PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.RarityLabelSpacingSh);
		for(int i=0; i<cnt; ++i) {
			Transform tb=boxes[i].transform;
			Vector3 mcsize=mcs[i].magnetSize;
			float halfMagnetHeight=mcsize.z*0.5f;
			float halfMagnetWidth=mcsize.x*0.5f;
			Vector3 bscale=boxes[i].Scale;
			// Label's right edge lines up with the magnet's and its bottom sits one pad above the
			// top; magnet 3 by 1, box 0.8 by 0.4, pad 0.1 gives x 1.1, z 0.8.
			float posLabelX=halfMagnetWidth-bscale.x*0.5f;
			float posLabelY=halfMagnetHeight+rarityPad+bscale.z*0.5f;
			tb.parent=mcs[i].transform;
			tb.localPosition=new Vector3(posLabelX, 0.0f, posLabelY);
			FreezerPhraseWordMagnet fpwm=mcs[i].gameObject.AddComponent<FreezerPhraseWordMagnet>();
			fpwm.mRarityBox=boxes[i];
			fpwm.mRarityLabel=boxes[i].GetComponentInChildren<TextMesh>();
			fpwm.Word=words[i];
			// Keeps the original geometry in Magnet, then installs this component as the
			// controller's geometry.
			fpwm.Magnet=mcs[i].Geometry as ColoredMagnet;
			mcs[i].Geometry=fpwm;
			ret[i]=fpwm;
			// Runs after Word and the box are assigned, so the first call sees the real selection
			// state.
			fpwm.InitRarityLabel();
		}
		return ret;
	}
	#endregion
}
#endregion
