/*
 * A red "Get More" magnet with a coin model set into a run of spaces in its label. Awake makes
 * DoGetMoreCoins the tap function, which opens the buy-coins interruption, and Tap plays a sound
 * before the base tap handling. CreateInstances makes every label in one MagnetMaker.Make call,
 * then gives each magnet its component, sink, coin and tap registration. Enabling it starts a coin
 * flare orbit after a short wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetMoreCoinsMagnet : HintMagnet
{
	public HintPresentationContainer	OwnerContainer;
	public Transform					CoinTx;
	protected float						mCoinRadius;
	public bool							ShowFlareOnEnable = true;
	/// <summary>
	/// Number of spaces left in the label for the coin; the coin spans SpaceCount minus half a
	/// space, so 5 gives 4.5 space widths.
	/// </summary>
	public static int					SpaceCount = 5;

	protected override void Awake()
	{
		TapFunc = DoGetMoreCoins;
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	void OnEnable()
	{
		if (ShowFlareOnEnable && CoinTx != null)
			StartCoroutine(DoFlare());
	}

	public void ShowFlare()
	{
		StartCoroutine(DoFlare());
	}

	System.Collections.IEnumerator DoFlare()
	{
		yield return new WaitForSeconds(0.1f);
		// The flag is checked again after the wait, so clearing it within 0.1 s cancels a flare,
		// including one started by ShowFlare.
		if (ShowFlareOnEnable)
			PlayAreaConstants.Flares.Coin.BeginOrbit(CoinTx, mCoinRadius);
	}

	void DoGetMoreCoins(object parms)
	{
		new MessageBounceCoins();
		DelayedPurchaseRequest.PurchaseType purchaseType = DelayedPurchaseRequest.PurchaseType.NONE;
		// The purchase is tagged as from the store only while the store is being viewed.
		if (StoreManager.isViewing)
			purchaseType = DelayedPurchaseRequest.PurchaseType.STORE;
		HeartManager.instance.DoBuyCoinsInterrupt(purchaseType, -1);
	}

	void CreateCoin(float textScale, TextMesh text)
	{
		CoinTx = GameObject.Instantiate(BankManager.instance.CoinPrefabTx) as Transform;
		CoinTx.parent = transform;

		FontHeights fonts = PlayAreaConstants.GetFontHeights("Sans");
		float spaceWidth = fonts.SpaceWidth * textScale;
		float totalSpaceWidth = fonts.SpaceWidth * (SpaceCount - 0.5f) * textScale;

		float actualTextWidth = text.renderer.bounds.size.x;

		float coinDiameter = totalSpaceWidth;
		CoinTx.localScale = new Vector3(coinDiameter, coinDiameter, coinDiameter);

		// Measured from the text's middle, this puts the coin's right edge one space in from the
		// right end of the text, over the gap before the "!".
		float coinX = actualTextWidth * 0.5f - (coinDiameter * 0.5f) - spaceWidth;
		float magnetCenterColorZ = magnetSize.z * Magnet.magnetColorRatio - magnetSize.z * 0.5f;
		float coinZ = magnetCenterColorZ + coinDiameter * 0.5f * BankManager.instance.CoinNormalizedRadius;
		// The orbit radius is the coin's scaled radius, the same amount the coin is raised in z.
		mCoinRadius = coinDiameter * 0.5f * BankManager.instance.CoinNormalizedRadius;
		CoinTx.localPosition = new Vector3(coinX, PlayAreaConstants.MagnetTextDepth, coinZ);
	}

	public override bool Tap(FingerHoldNotifier notifier)
	{
		AudioMixer.Play("PlainTiles");
		return base.Tap(notifier);
	}

	public static GetMoreCoinsMagnet CreateInstance(HintPresentationContainer parent, float textScale)
	{
		// Wraps a single parent in the batch path and returns its one magnet.
		return CreateInstances(new HintPresentationContainer[] { parent }, textScale)[0];
	}

	public static GetMoreCoinsMagnet[] CreateInstances(HintPresentationContainer[] parents, float textScale)
	{
		int count = parents.Length;
		MagnetCreationParams[] magParams = new MagnetCreationParams[count];
		string[] texts = new string[count];
		for (int i = 0; i < count; i++)
		{
			texts[i] = "Get More";
			for (int s = 0; s < SpaceCount; s++)
				texts[i] += " ";
			texts[i] += "!";
			magParams[i] = new MagnetCreationParams(
				MagnetMaker.Freezer.RedMagnet,
				textScale,
				TextAnchor.LowerCenter,
				MagnetMaker.SansBoldBlack,
				FridgeHintInput.MagnetParent);
		}

		MagnetController[] controllers = MagnetMaker.Make(texts, magParams);
		GetMoreCoinsMagnet[] newInsts = new GetMoreCoinsMagnet[count];
		for (int i=0; i<count; i++)
		{
			GetMoreCoinsMagnet newInst = controllers[i].gameObject.AddComponent<GetMoreCoinsMagnet>();
			newInsts[i] = newInst;

			// Set data
			newInst.OwnerContainer = parents[i];
			newInst.Magnet = controllers[i].Behavior;
			newInst.SetupSink();
			newInst.mSetupComplete = true;
			// Runs after Magnet is assigned, because CreateCoin reads its color ratio.
			newInst.CreateCoin(textScale, newInst.GetComponentInChildren<TextMesh>());

			FridgeFreezerInput.MakeInteractive(
				newInst,
				FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
		}
		return newInsts;
	}
}
