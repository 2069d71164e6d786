/*
 * A prefab-built hint magnet that sends freezer input to the word hint list when tapped.
 * CreateInstance instantiates it under a container, measures its bounds, sets up its sink from
 * them, registers it for tap gestures and returns it inactive.
 */
using UnityEngine;

public class DetectiveMagnet : HintMagnet
{
	public Texture2D Tex;
	public HintPresentationContainer OwnerContainer;
	protected Bounds mMagnetBounds;

	public Bounds GetBounds()	{ return mMagnetBounds; }

	// Event handler for tap
	public override bool Tap(FingerHoldNotifier notifier)
	{
		FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
		TapResponse.ApplyTapResponse(gameObject);
		return true;
	}

	public override void SetInterfacePos(Vector3 p)
	{
		mInterfacePos = p;
		transform.localPosition = p;
	}

	public static DetectiveMagnet CreateInstance(HintPresentationContainer parent)
	{
		// Instantiate object
		Transform newMagnetTx = GameObject.Instantiate(MagnetMaker.FridgeHint.DetectiveMagnetPrefab) as Transform;
		DetectiveMagnet newInst = newMagnetTx.gameObject.AddComponent<DetectiveMagnet>();

		// Configure new tx container
		Transform parentTx = parent.transform;
		newMagnetTx.parent = parentTx;

		// Set data
		newInst.OwnerContainer = parent;
		newInst.Magnet = newMagnetTx.gameObject.GetComponent<MagnetBehavior>();
		// The bounds must be set before SetupSink, which reads both their extents and their
		// center.
		newInst.mMagnetBounds = InterfaceUtils.CombinedOverallBoundsFromChildren(newMagnetTx, PlayAreaConstants.instance.MagnetDepth);

		newInst.SetupSink();
		newInst.mSetupComplete = true;

		FridgeFreezerInput.MakeInteractive(
			newInst,
			FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);

		// The new magnet starts inactive, so showing it is up to whoever created it.
		GameObjectUtils.SetActiveRecursively(newInst.gameObject, false);
		return newInst;
	}

	protected override void SetupSink()
	{
		if (mSink != null)
		{
			mSink.Setup(
				PlayAreaConstants.instance.FridgeGeometry,
				this,
				mMagnetBounds.extents,
				FridgeFreezerInput.instance.FridgeSinkParams,
				0.0f,
				this);
			// Only the horizontal offset of the transform from the bounds center is kept; for
			// example position (1,2,3) with center (0.5,0,3) gives (0.5,0,0).
			Vector3 posOffset = transform.position - mMagnetBounds.center;
			posOffset.y = 0;
			mSink.OverallPosOffset = posOffset;
		}
		else
		{
			Asserts.Assert(false);
		}
	}
}
