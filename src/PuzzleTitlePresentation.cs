/*
 * Root presentation of the PROMPT type that wraps a PuzzleTitlePanel: CreateInstance parents it
 * under the presentation root, stores the panel and attaches the panel to it; further elements are
 * added through AddToElements.
 */
using UnityEngine;

public class PuzzleTitlePresentation : RootHintPresentation
{
   public PuzzleTitlePanel PuzzleTitle;

    public override HintType HType
    { get { return HintType.PROMPT; } }

    public override bool isGameplayPresentation
    { get { return true; } }

    public static PuzzleTitlePresentation CreateInstance(PuzzleTitlePanel pzTitle)
    {
        GameObject go = new GameObject();
        go.name = "TempPuzzleTitle";
        PuzzleTitlePresentation pth = go.AddComponent<PuzzleTitlePresentation>();
        go.transform.parent = FridgeHintInput.PresentationParent;
        
        pth.PuzzleTitle = pzTitle;
        pzTitle.AttachToPuzzleTitlePresentation(pth);        

        return pth;
    }


    public void AddToElements(HintPresentationElement el)
    {
        mElements.Add(el);
    }


  protected override void Update()
  {
      base.Update();
  }


}
