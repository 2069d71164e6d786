using UnityEngine;

/// <summary>
/// Debug jobs reached through FridgeFreezerInput's secret two-finger gestures: open every chapter
/// and puzzle for selection, or make the current place the furthest reached. Progress is saved
/// afterwards.
/// </summary>
public class DebugGestureHandler : MonoBehaviour
{
    /// <summary>
    /// Marks the last puzzle of the last chapter as reached, so chapter and puzzle select lock
    /// nothing.
    /// </summary>
    public void RequestCompleteAllPuzzles()
    {
        GameFlowManager flowMgr = GameStateManager.GameFlow;
        int chapterCount = ChapterManager.instance.ChapterCount;
        flowMgr.FurthestChapter = chapterCount;
        flowMgr.FurthestPuzzle = flowMgr.ChapterPuzzleNames(chapterCount - 1).Length - 1;
        flowMgr.FurthestChapterViewed = chapterCount;
        Debug.Log("Debug: all puzzles complete, furthest chapter " + flowMgr.FurthestChapter + " puzzle " + flowMgr.FurthestPuzzle);
        GameStateManager.SavePlayerPrefs();
    }

    /// <summary>
    /// Makes the chapter and puzzle being played the furthest reached.
    /// </summary>
    public void RequestSetFurthestToCurrent()
    {
        GameFlowManager flowMgr = GameStateManager.GameFlow;
        flowMgr.FurthestChapter = flowMgr.CurChapterIndex;
        flowMgr.FurthestPuzzle = flowMgr.CurPuzzleIndex;
        Debug.Log("Debug: furthest set to chapter " + flowMgr.FurthestChapter + " puzzle " + flowMgr.FurthestPuzzle);
        GameStateManager.SavePlayerPrefs();
    }
}
