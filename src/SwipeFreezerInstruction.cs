/*
 * Tutorial instruction about swiping the freezer. When its panel is positioned, it first blocks
 * taps on the eligible-word list and then uses the base placement raised by 1.5 units on y.
 */
using UnityEngine;

public class SwipeFreezerInstruction : TutorialMessage
{
	protected override Vector3 CalculateInstructionPanelLocalPos(int panelNdx, Transform panel, Vector3 panelSize)
	{
		PreventEligibleWordTaps();
		Vector3 p = base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
		p.y += 1.5f;
		return p;
	}
	
	private Vector3 CalculatePos(Transform panel, Vector3 panelSize)
	{
		//	It's 20 units wide.  Let's put it near the left side
		float z = 0.0f;
		
		float z2 = PlayAreaConstants.playAreaLeft + panelSize.x * 0.6f;
		return new Vector3(z2, MagnetMaker.Tutorial.InstructionHeight, z);
	}
	
	private void PreventEligibleWordTaps()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		
		var list = order.GetList(FreezerEligibleWordList.NAME) as FreezerEligibleWordList;
		list.PreventTaps();
	}
}
