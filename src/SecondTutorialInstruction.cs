using UnityEngine;

/// <summary>
/// Tutorial step that waits for a stamp hit, then awards a flare to the store and shows the bank
/// panel.
/// </summary>
public class SecondTutorialInstruction : TutorialMessage
{
	protected override void OnInstructionPanelReveal(int panelNdx)
	{
		// On the first panel the Next buttons are told not to advance, so only the stamp hit moves
		// the tutorial on.
		if(panelNdx == 0)
		{
			Messenger.Register(typeof(MessageStampHit), gameObject);
			
			Asserts.Assert(mButton != null);
			if(mButton != null)
			{
				var nexts = mButton.GetComponentsInChildren<InstructionNextHandler>();
				Asserts.Assert(nexts != null);
				if(nexts != null)
				{
					foreach(var next in nexts)
						next.GoToNext = false;
				}
			}
		}
	}
	
	protected override Vector3 CalculateInstructionPanelLocalPos(int panelNdx, Transform panel, Vector3 panelSize)
	{
		if(panelNdx == 1)
		{
			MessagePanel prompting = Panels[panelNdx];
			
			Vector3 pos = new Vector3(0.0f, GameStateManager.GameFlow.InstructionPanelDepth, 0.0f);
			
			//	Calculate the horizontal position.  First the half panel width in world units,
			//	then the effects of it's Horizontal setting
			float useful = PlayAreaConstants.FridgeSize.Top - PlayAreaConstants.ShToWorld(StoreManager.Preso.TopOffsetSh);
			BankDisplay bd = BankManager.instance.StoreBank;
			float bankTopZ = useful - bd.BankSize.z;
			bankTopZ -= PlayAreaConstants.ShToWorld(StoreManager.Preso.Bank_RegionSpacingSh) * 0.5f;
			
			float x = GameFlowManager.CalculateInstructionPosition(panelSize, prompting.Horizontal);
			
			pos.x = x;
			
			pos.z = bankTopZ - panelSize.z * 0.5f;
			
			//	Bring in the bank.
			BankManager.instance.TransitInStoreBank();
			return pos;
		}

		return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
	}
	
	private void _StampHit(MessageStampHit msg)
	{
		//	Advance to the next tutorial part.
		NextPanel(0.5f);
		
		BankDisplay bd = BankManager.instance.StoreBank;
		
		//	The store bank might be full, and thus added a flare already...
		bd.SkipFlareRelease = true;
		
		SecondFlow s = FlowParent as SecondFlow;
		Asserts.Assert(s != null);
		if(s != null)
		{
			//	Award a flare to the store.
			s.AddFlareToStore();
		}
	}
	
	private void _HintApplied(MessageHintApplied msg)
	{
	}
}
