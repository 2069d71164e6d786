/*
 * Tapping plays the tap response and hides the linked victory/defeat menu, if there is one. After
 * 0.25 seconds it opens the categories view with a red Back magnet, whose callback hides
 * categories and shows that menu again.
 */
using UnityEngine;
using System.Collections;

public class CategoriesButton : GestureReceiver 
{
	public VictoryDefeatMenu VdMenu;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
	{
		TapResponse.ApplyTapResponse(gameObject);
			
		if (VdMenu != null)
		{
			VdMenu.Unshow();
		}
		
		StartCoroutine(GoToCategories());
	}
	
	private void ReturnToVdMenu(object parms)
	{
		FreezerInputHandler.instance.HideCategories();
		VdMenu.Show();
	}
	
	
	private IEnumerator GoToCategories()
	{
		yield return new WaitForSeconds(0.25f);
		FreezerInputHandler.instance.ShowCategories(
				new ButtonBlueprint("Back",
						MagnetMaker.Freezer.RedMagnet,
						ReturnToVdMenu));
	}
}
