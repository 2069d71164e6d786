/*
 * Builds a location hint as a bold-plus-normal two-part title, then a bold label and a normal
 * description for each location, then a "Choose …" magnet. CreateInstance lays the parts out top
 * to bottom: it measures the title, derives a working rect, and passes that rect by ref to each
 * location so each one consumes space downward. The magnet is placed at the rect's final top edge.
 * All text boxes and the magnet go into mElements. When DestroyOnDisable is set, deactivation
 * destroys everything after the transit-out time.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class MouseHousePresentation : RootHintPresentation {
	public MouseHouseLocationData Location;
	
	/// <summary>
	/// Slots 0 and 1 hold the title; location i, counted from 1, uses 2i for its label and 2i+1 for
	/// its description.
	/// </summary>
	protected HintTextBox[] SupplementalLines;
	
	enum Layout { HORIZONTAL, VERTICAL };
	
	public bool DestroyOnDisable = true;
		
	public override HintType HType {
		get { return HintType.WORD_MOUSE_HOUSE_HINT; }
	}
	
	public override bool isGameplayPresentation {
		get { return true; }
	}
	
	public override void OnPresentationDeactivated() {
		base.OnPresentationDeactivated();
		if (DestroyOnDisable) {
			StartCoroutine( DelayedDestroy() );
		}
	}
	
	IEnumerator DelayedDestroy() {
		// Waits 1.25 × TransitOutTime before destroying, so the fridge sink's out transition has
		// time to play.
		yield return new WaitForSeconds( StoreManager.FridgeSink.TransitOutTime*1.25f );
		
		Destroy( gameObject );
		foreach (HintPresentationElement el in mElements) {
			el.DestroyElement();
		}
		
		foreach (HintTextBox htb in SupplementalLines) {
			Destroy( htb.gameObject );
		}
	}
	
	protected override void Update() {
		base.Update();
	}
	
	public static MouseHousePresentation CreateInstance( MouseHouseLocationData locData ) {
		
		GameObject go = new GameObject();
		go.name = HintType.WORD_MOUSE_HOUSE_HINT.ToString();
		
		MouseHousePresentation pres = go.AddComponent<MouseHousePresentation>();
		
		go.transform.parent = FridgeHintInput.PresentationParent;
		
		pres.Location = locData;
		
		
		Rect iconRect = FridgeHintInput.HintIconRect;
		Rect lowerRect = FridgeHintInput.HintLowerRect;
		
		FontHeights fBold = PlayAreaConstants.GetFontHeights( "SansBold" );
		FontHeights fNormal = PlayAreaConstants.GetFontHeights( "Sans" );
		
		// One pair of slots per location plus one for the title: 3 locations give 8 slots, and the
		// last location uses 6 and 7.
		pres.SupplementalLines = new HintTextBox[ (locData.Locations.Length+1)*2];
		
		
		// A comma is appended so the first name part reads as a prefix to the second.
		DisplayableWord[] t1 = AnalyzeHintText.GeneratePresentationWords( locData.PlaceName1+"," );
		DisplayableWord[] t2 = AnalyzeHintText.GeneratePresentationWords( locData.PlaceName2 );
		
		
		float titleScale = MagnetMaker.FridgeHint.TitleTextScale*1.25f;
		float hintSpacing = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.TitleTextSpacingSh );
		
		HintTextBox placeName1 = HintTextBox.CreateInstance( pres, t1, "TitleBox1", iconRect, MagnetMaker.SansBoldBlack, fBold, titleScale, titleScale, hintSpacing, 1, false );
		placeName1.ForceLinesBelow(iconRect.yMax);
		// The second name part starts on the same line, to the right of the first part's used edge
		// plus 1.25 × a title-scale whitespace.
		iconRect.xMin = placeName1.BoxUsedRight + fBold.Whitespace(MagnetMaker.FridgeHint.TitleTextScale)*1.25f;
		HintTextBox placeName2 = HintTextBox.CreateInstance( pres, t2, "TitleBox2", iconRect, MagnetMaker.SansBlack, fNormal, MagnetMaker.FridgeHint.TitleTextScale, MagnetMaker.FridgeHint.TitleTextScale, hintSpacing, 1, false );
		placeName2.ForceLinesBelow( iconRect.yMax );
		
		pres.SupplementalLines[0] = placeName1;
		pres.SupplementalLines[1] = placeName2;
	
		// Spacing is measured from the first title box only; one extra gap is added if the title
		// runs below the icon rect, and the result never lies above lowerRect.yMax.
		float textBottom = placeName1.BoxBottom;
		float usableBottom = textBottom - PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.InterRegionSpacingSh);
		if (textBottom < iconRect.yMin) {
			usableBottom -= PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.InterRegionSpacingSh);
		}
		usableBottom = Mathf.Min(usableBottom, lowerRect.yMax);
		
		Rect workingR = lowerRect;
		workingR.yMax = usableBottom;
		// The working area is inset by half of CommonWordOffset1Sh at the top and on the left.
		workingR.yMax -= PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordOffset1Sh)*0.5f;
		workingR.xMin += PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.CommonWordOffset1Sh )*0.5f;
		
		// Starts at 1 because slots 0 and 1 already hold the title.
		int lineNdx = 1;
		foreach (MouseHouseLocationData.MouseHouseLoc mil in locData.Locations) {
			pres.SetupSupportingBoxes( mil, fBold, fNormal, ref workingR, lineNdx);
			lineNdx++;
		}
		
		foreach (HintTextBox box in pres.SupplementalLines) {
			pres.mElements.Add( box );
		}
		
		
		// workingR.yMax has been lowered by every description, so the magnet goes below the last
		// one.
		pres.AddSelectMagnet(workingR.yMax);
		
		return pres;
	}
	
	void SetupSupportingBoxes( MouseHouseLocationData.MouseHouseLoc loc, FontHeights fBold, FontHeights fNormal, ref Rect area, int lineNdx ) {
		
		float spacing = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.CommonWordSupplementSpacingSh ) * 0.85f;
		
		DisplayableWord[] w1 = AnalyzeHintText.GeneratePresentationWords( loc.Label+":" );
		DisplayableWord[] w2 = AnalyzeHintText.GeneratePresentationWords( loc.Description );

		float initialRx = area.xMin;
		
		// The label moves xMin past itself, so the description starts beside it. The description
		// then moves yMax below itself, and xMin is restored for the next label.
		AddSupportingBox( lineNdx*2, w1, ref area, MagnetMaker.SansBoldBlack, fBold, spacing, 0, Layout.HORIZONTAL );
		AddSupportingBox( lineNdx*2+1, w2, ref area, MagnetMaker.SansBlack, fNormal, spacing, 0, Layout.VERTICAL );
	
		area.xMin = initialRx;
	}
	
	HintTextBox AddSupportingBox( int index, DisplayableWord[] words, ref Rect area, Transform font, FontHeights f, float spacing, float appendSpacing, Layout lay ) {
		// Boxes use body text scale with small text scale as the second scale, and are capped at
		// MaxHintBodyLines.
		HintTextBox htb = HintTextBox.CreateInstance( this, words, "SupplementalBox" , area, font, f, MagnetMaker.FridgeHint.BodyTextScale, MagnetMaker.FridgeHint.SmallTextScale, spacing, FridgeHintInput.MaxHintBodyLines, true );
	
		
		SupplementalLines[index] = htb;
		
		
		if (lay == Layout.HORIZONTAL) {
			area.xMin = htb.BoxUsedRight + spacing + appendSpacing;
		}
		else {
			area.yMax = htb.BoxBottom - spacing - appendSpacing;
		}
		
		return htb;
	}
	
	void AddSelectMagnet(float textBottom) {
		MouseHouseSelectMagnet magnet = MouseHouseSelectMagnet.CreateInstance(this, MagnetMaker.Freezer.MagnetTextScale, "Choose "+Location.PlaceName1+"!");
		
		Rect storeArea = StoreManager.instance.PowerPresentation.TotalIconArea;
		// z serves as the vertical layout axis here, so the magnet sits one magnet height below
		// textBottom, centred on the store icon area.
		float fridgePos = textBottom - magnet.magnetSize.z;
		
		Vector3 magnetPos = new Vector3( storeArea.center.x, PlayAreaConstants.instance.MagnetDepth*0.5f, fridgePos);
		
		magnet.transform.position = magnetPos;
		
		magnet.Loc = Location;
		magnet.SetInterfacePos( magnetPos );
		
		StandardSinkBase sink = magnet.SinkAnim;
		// The magnet is set up like the other fridge elements, but uses the store's FridgeSink
		// parameters and is its own target.
		sink.Setup(PlayAreaConstants.instance.FridgeGeometry,
			magnet,
			magnet.magnetSize * 0.5f, 
			StoreManager.FridgeSink,
			0f, magnet);
		
		magnet.transform.parent = transform;
		// Added inactive and parented here, so it is destroyed with the presentation object.
		magnet.gameObject.SetActive(false);
		mElements.Add (magnet);
	}
}
