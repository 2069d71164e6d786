/*
 * Ripped paper variant of the rolling paper, with a fixed 5 by 23 vertex grid whose first row gets
 * set depth offsets. It owns sub-areas that it sets up, shows, hides and keeps attached to its
 * bending mesh. Each UpdateUnroll passes the freshly bent vertices to every sub-area.
 */
using UnityEngine;

public class RippedPaper : RollingPaper {
	public RippedPaperSubarea[] SubAreas;
	public RippedNextButton Next;
	public bool PlayBackgroundMusic = true;
	
	public override Transform CreatePaperMesh(int rVerts, int cVerts) {
		// Offsets are filled before base.CreatePaperMesh runs so they are in place while the mesh
		// is built.
		this.CreateZOffsets(rVerts, cVerts);
		
		return base.CreatePaperMesh(rVerts, cVerts);
	}
	
	public void SetupSubAreas() {
		if (this.SubAreas != null) {
			foreach (RippedPaperSubarea oneArea in this.SubAreas) {
				oneArea.SetupSubArea();
			}
		}
	}
	
	public override void UpdateUnroll(float sInside, float sOutside) {
		base.UpdateUnroll(sInside, sOutside);
		
		// Read after the base update so sub-areas follow this frame's bent vertices.
		Vector3[] parentVerts = this.IllustrationMesh.vertices;
		
		if (this.SubAreas != null) {
			foreach (RippedPaperSubarea oneArea in this.SubAreas) {
				oneArea.UpdateCorrelatedVertices(parentVerts);
			}			
		}
	}
	
	private void CreateZOffsets(int rVerts, int cVerts) {
		this.mZOffsets = new float[rVerts * cVerts];
		// The table below has exactly 23 entries for the first row, so the grid size is fixed.
		Asserts.Assert(rVerts == 5);
		Asserts.Assert(cVerts == 23);
    this.mZOffsets[0] = 0.09704f;
    this.mZOffsets[1] = 0.05921f;
    this.mZOffsets[2] = 0.06908f;
    this.mZOffsets[3] = 0.06579f;
    this.mZOffsets[4] = 0.04605f;
    this.mZOffsets[5] = 0.03618f;

    this.mZOffsets[6] = 0.03289f;
    this.mZOffsets[7] = 0.06908f;
    this.mZOffsets[8] = 0.07266f;
    this.mZOffsets[9] = 0.04605f;
    this.mZOffsets[10] = 0.03947f;
    this.mZOffsets[11] = 0.03947f;

    this.mZOffsets[12] = 0.02961f;
    this.mZOffsets[13] = 0.01974f;
    this.mZOffsets[14] = 0.03618f;
    this.mZOffsets[15] = 0.01974f;
    this.mZOffsets[16] = 0.00329f;
    this.mZOffsets[17] = 0.01974f;

    this.mZOffsets[18] = 0.00000f;
    this.mZOffsets[19] = 0.00000f;

    this.mZOffsets[20] = 0.00000f;

    this.mZOffsets[21] = 0.02161f;
    this.mZOffsets[22] = 0.04534f;
    
    for (int i = 0; i < 23; ++i) {
      // First-row values are negated and shifted down by one fixed amount; all later rows get
      // zero.
      this.mZOffsets[i] = -this.mZOffsets[i] - 0.023026315f;
    }
    
		for (int i = 23; i < cVerts * rVerts; ++i) {
			this.mZOffsets[i] = 0.0f;
		}
	}
	
	public void DeactivateSubareas() {
		if (this.SubAreas == null) {
			return;
		}
		
		foreach (RippedPaperSubarea one in this.SubAreas) {
			one.gameObject.SetActive(false);
		}			
	}
	
	public void ActivateSubareas() {
		if (this.SubAreas == null) {
			return;
		}
		
		foreach (RippedPaperSubarea one in this.SubAreas) {
			one.gameObject.SetActive(true);
		}			
	}
	
	/// <summary>
	/// Only the first sub-area is checked, on the basis that all are toggled together by the two
	/// methods above.
	/// </summary>
	public bool AreSubareasActive() {
		if (this.SubAreas == null || this.SubAreas.Length == 0) {
			return false;
		}
		
		return this.SubAreas[0].gameObject.activeSelf;
	}
}
