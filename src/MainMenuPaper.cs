using UnityEngine;

/// <summary>
/// The main menu's paper, which GameFlowManager unrolls at launch. Rolling it out sends
/// MessagePaperRoll, which starts the chapter. Its sub-areas overlay parts of the illustration and
/// bend with the paper as it rolls.
/// </summary>
public class MainMenuPaper : RollingPaper {
    public PaperSubArea[] SubAreas;

    /// <summary>
    /// Builds each sub-area on this paper's vertex grid; the paper mesh must exist first.
    /// </summary>
    public void SetupSubAreas() {
        if (this.SubAreas != null) {
            foreach (PaperSubArea oneArea in this.SubAreas) {
                oneArea.Parent = this;
                oneArea.SetupSubArea();
            }
        }
    }

    /// <summary>
    /// Sub-areas follow the parent vertices every time the roll updates.
    /// </summary>
    public override void UpdateUnroll(float sInside, float sOutside) {
        base.UpdateUnroll(sInside, sOutside);

        if (this.SubAreas != null) {
            Vector3[] parentVerts = this.IllustrationMesh.vertices;
            foreach (PaperSubArea oneArea in this.SubAreas) {
                oneArea.UpdateCorrelatedVertices(parentVerts);
            }
        }
    }
}
