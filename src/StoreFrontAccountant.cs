/*
 * Debug logging that totals the store's power upgrade costs and compares them with the money
 * gameplay can earn. Powers comes from a PowerManager on the parent transform. The money figures
 * use the BankManager, ChapterResources and BankIntroFlow found in the scene by type.
 */
using UnityEngine;
using System;

public class StoreFrontAccountant : MonoBehaviour
{						
	public PowerManager Powers
	{
		get
		{
			Transform parent = transform.parent;
			if (parent == null) { return null;	}			
			return parent.GetComponent<PowerManager>();
		}
	}
	

	public void PrintPowers()
	{
		PowerManager pm = Powers;
		if (pm == null) { return; }
		
		int totalCost = 0;
		// For each power except NONE, sums its first UpgradeCount purchase levels. For example,
		// costs 100, 250 and 500 log "850 (100,250,500)".
		foreach(PowerEquipmentType pt in pm.PowerEquipment)
		{
			if (pt.PowerT == PowerType.NONE) { continue;	}
			int ptCost = 0;
			string str = "("; 
			for (int i = 0; i < pt.UpgradeCount; ++i)
			{
				ptCost += pt.PurchaseLevels[i].Cost;
				if (i < pt.UpgradeCount - 1)
				{
					str = str + pt.PurchaseLevels[i].Cost + ",";
				}
				else
				{
					str = str + pt.PurchaseLevels[i].Cost + ")";
				}
			}
			totalCost += ptCost;
			Debug.Log(pt.PowerT + ": " + ptCost + " " + str );
		}
		
		Debug.Log("TotalCost: " + totalCost + ", " + TotalGameplayMoney );
	}

	public void PrintEarnings()
	{
		BankManager bank = (BankManager) FindObjectOfType(typeof(BankManager));
		if (bank == null)
		{
			Debug.LogWarning("No bank");
			return;
		}
		int total = bank.StartingMoney;
		ChapterResources[] res = (ChapterResources[]) FindObjectsOfType(typeof(ChapterResources));
		if (res == null || res.Length == 0)
		{
			Debug.LogWarning("No resources");
		}
		// Chapters are sorted by name so the log lists them in order.
		Array.Sort(res, delegate( ChapterResources x, ChapterResources y) 
		{		return string.Compare(x.name,y.name);	} );
		BankIntroFlow bif = (BankIntroFlow) FindObjectOfType(typeof(BankIntroFlow));
		if (bif == null) 
		{ 
			Debug.LogWarning("No bank intro flow");
			return;
		}
		int bonusPerChapter = bif.MoneyToAdd;

	 
		int hearts = 5;
		// Value of one solved puzzle: five times DepositValue plus SolveValue.
		int solvedValue = hearts * bank.DepositValue + bank.SolveValue;
		// Start money minus two puzzles' value plus one bonus, then every chapter's puzzles. With
		// StartingMoney 100, DepositValue 10, SolveValue 50, bonus 200 and chapters of 10 and 12
		// puzzles: 100 - 200 + 200 + 2200 = 2300.
		total -= (solvedValue) * 2;
		total += bonusPerChapter;
	 
	 		
		Debug.Log("Starting money: " + bank.StartingMoney);
		Debug.Log("Bonus money: " + bif.MoneyToAdd );	 
		Debug.Log("Solved Value: " + bank.SolveValue + ", Heart value: " + hearts * bank.DepositValue);
		
		int totalPuzz = 0;
        foreach(ChapterResources r in res)
        {
			total += r.PuzzleCount * solvedValue;
			int count = r.PuzzleCount;
			// Chapters 1 and 3 count one fewer only in the per-chapter log line; the total uses
			// the full PuzzleCount.
			if ((r.name.Contains("Chapter 1")) || (r.name.Contains("Chapter 3")))
			{
				count--;
			}
			int goodPlusBad = count * solvedValue;



			Debug.Log(r.name + ": " + goodPlusBad + "(" + r.PuzzleCount + ")");
			totalPuzz += r.PuzzleCount;
        }
		Debug.Log("Total money: " + total + " (" + totalPuzz + ")");
		
		
	}
	
	public int TotalGameplayMoney
	{
		get 
		{			
			BankManager bank = (BankManager) FindObjectOfType(typeof(BankManager));
			if (bank == null)
			{
				Debug.LogWarning("No bank");
				return 0;
			}
			int total = bank.StartingMoney;
			ChapterResources[] res = (ChapterResources[]) FindObjectsOfType(typeof(ChapterResources));
			if (res == null || res.Length == 0)
			{
				Debug.LogWarning("No resources");
				// With no chapters, returns just the starting money.
				return total;
			}
			BankIntroFlow bif = (BankIntroFlow) FindObjectOfType(typeof(BankIntroFlow));
			if (bif == null) 
			{ 
				Debug.LogWarning("No bank intro flow");
				return 0;
			}
			int bonusPerChapter = bif.MoneyToAdd;
			int hearts = 5;
			int solvedValue = hearts * bank.DepositValue + bank.SolveValue;
			
			total -= (solvedValue) * 2;
			total += bonusPerChapter;            
        	foreach(ChapterResources r in res)
        	{
				total += r.PuzzleCount * solvedValue;
			}
			return total;
		}
	}
}
