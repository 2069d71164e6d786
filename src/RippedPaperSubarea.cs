/*
 * Places an illustration on a rolling paper from values normalized to the paper's used area,
 * instead of texture pixels, and keeps it bent with the paper. The area's height is a fraction of
 * UsedHeight, its width follows the texture aspect, and it is anchored to the left or right edge.
 * SetupSubArea picks the covering block of parent vertices, builds a matching mesh and texture
 * scale and offset, then copies the parent's vertices pushed along their normals. Roll messages
 * for the owning paper are forwarded to virtual hooks for subclasses.
 */
using UnityEngine;

public class RippedPaperSubarea : GestureReceiver {
  public enum XPositioning {
    LEFT,
    RIGHT
  }
	public float XOffset;
	public float NormalizedYOffset;
  public float NormalizedHeight;
  public XPositioning XPos = XPositioning.RIGHT;
  public float Width {
    // Width keeps the texture's aspect: Height 2 with a 1.5 ratio gives Width 3.
    get { return this.Height * this.Ratio; }
  }
  public float Height {
    get { return this.Parent.UsedHeight * this.NormalizedHeight; }  
  }
	protected Transform Tx;
  
  public float ScreenXOffset {
    get { 
      // LEFT measures the gap from the left edge in multiples of Height; RIGHT places the area
      // that gap away from the right edge. With UsedWidth 10, Height 2, Width 3 and XOffset 0.25,
      // LEFT gives 0.5 and RIGHT gives 6.5.
      if (this.XPos == XPositioning.LEFT) {
        return this.Height * this.XOffset ;
      } else {
        return this.Parent.UsedWidth - (this.Width + this.Height * this.XOffset);
      }
    }
  }
  public float ScreenYOffset {
    get { return this.Parent.UsedHeight * this.NormalizedYOffset ; }
  }
  
  public float PaperXOffset {
    get { 
      // The used area is centered on the paper, so half the unused width is added as a margin.
      float margin = (this.Parent.PaperX - this.Parent.UsedWidth) * 0.5f;
      return margin + this.ScreenXOffset;
    }
  }
  
  public float PaperYOffset {
    get { 
      float margin = (this.Parent.PaperY - this.Parent.UsedHeight) * 0.5f;
      return margin + this.ScreenYOffset;
    }
  }
  
	public RollingPaper Parent;
	public float Ratio { 
    get { 
      // Ratio depends on the material's main texture, so it needs IllustrationMaterial to have
      // one.
      Texture tex = this.IllustrationMaterial.mainTexture;
      return (float)tex.width / (float)tex.height;
    }
  }
	public Material IllustrationMaterial;
	protected Mesh IllustrationMesh;
	protected int[] ParentVertIndices;
	protected Vector2 mIllustrationScale;
	protected Vector2 mIllustrationOffset;
	protected int mRows;
	protected int mCols;
	protected int mParentLeftCol;
	protected int mParentTopRow;
  


	
	void Start() {
		this.Tx = this.transform;
		
		// Register for messages
		Messenger.Register(typeof(MessagePaperRoll), this.gameObject);
	}

	
	/// <summary>
	/// Only messages for this area's own paper are forwarded; roll states other than END_IN,
	/// BEGIN_OUT and END_OUT are ignored.
	/// </summary>
	void _PaperRoll(MessagePaperRoll msg) {
		if (msg.Paper == this.Parent) {
			if (msg.State == MessagePaperRoll.BeginEnd.END_IN) {
				this.OnPaperRollInEnd();
			} else if (msg.State == MessagePaperRoll.BeginEnd.BEGIN_OUT) {
				this.OnPaperRollOutBegin();
			} else if (msg.State == MessagePaperRoll.BeginEnd.END_OUT) {
				this.OnPaperRollOutEnd();
			}
		}
	}
	

	/// <summary>
	/// Same block selection and texture fitting as the pixel-based sub-area, but the rectangle
	/// comes from PaperXOffset, PaperYOffset, Width and Height in paper units.
	/// </summary>
	public virtual void SetupSubArea() {
		float paperX = this.Parent.PaperX;
		float paperY = this.Parent.PaperY;
    float xOffset = this.PaperXOffset;
    float yOffset = this.PaperYOffset;
		
		float px2LeftDist = paperX / (float)(this.Parent.ColVerts - 1);
		float px2TopDist = paperY / (float)(this.Parent.RowVerts - 1);
		
		float xDist = this.Width;
    float yDist = this.Height; 
		float topLeftX = xOffset + xDist;
		float topLeftY = yOffset + yDist;
		
		// Find indices
		int leftPaperCol = Mathf.FloorToInt(xOffset / px2LeftDist);
		int rightPaperCol = Mathf.CeilToInt(topLeftX / px2LeftDist);
		
		int topPaperRow = Mathf.FloorToInt(yOffset / px2TopDist);
		int bottomPaperRow = Mathf.CeilToInt(topLeftY / px2TopDist);
		
		
		this.mRows = bottomPaperRow - topPaperRow + 1;
		this.mCols = rightPaperCol - leftPaperCol + 1;
		Asserts.Assert(topPaperRow + this.mRows <= this.Parent.RowVerts);
		Asserts.Assert(leftPaperCol + this.mCols <= this.Parent.ColVerts);
		
		this.ParentVertIndices = new int[this.mRows * this.mCols];
		
		int count = 0;
		int pCols = this.Parent.ColVerts;
		for (int r = topPaperRow; r < topPaperRow + this.mRows; ++r) {
			for (int c = leftPaperCol; c < leftPaperCol + this.mCols; ++c) {
				this.ParentVertIndices[count] = r * pCols + c;
				++count;
			}	
		}
		
		float xDist2 = (this.mCols-1) * px2LeftDist;
		float yDist2 = (this.mRows-1) * px2TopDist;
		
		Asserts.Assert(xDist2 >= xDist);
		Asserts.Assert(yDist2 >= yDist);
		
		float usedLeftX = leftPaperCol * px2LeftDist;
		// Vertical offset is taken from the bottom row because UV v runs from 1 at the top row to
		// 0 at the bottom.
		float usedTopY = bottomPaperRow * px2TopDist;

		// Scale above 1 shrinks the image to the rectangle's share of the block; the offset moves
		// it to the rectangle's start.
		this.mIllustrationScale = new Vector2(xDist2 / xDist , yDist2 / yDist);
		this.mIllustrationOffset = new Vector2(-(xOffset - usedLeftX) / xDist , 
										-(usedTopY - topLeftY) / yDist );
		
		
		// Must follow the scale and offset computation, which CreateMesh writes into the material.
		this.CreateMesh();
			
		
		this.UpdateCorrelatedVertices(this.Parent.IllustrationMesh.vertices);
		
		this.transform.localScale = this.Parent.IllustrationTx.transform.localScale;
	}
	
	protected virtual void OnPaperRollInEnd() {

	}
	
	protected virtual void OnPaperRollOutBegin() {
	
	}
	
	protected virtual void OnPaperRollOutEnd() {
	
	}
	

	private void CreateMesh() {
		Transform tx = this.transform;
		
	  MeshFilter mf = tx.gameObject.AddComponent<MeshFilter>();
	  Renderer r = tx.gameObject.AddComponent<MeshRenderer>();
	  r.material = this.IllustrationMaterial;
	  this.IllustrationMaterial.SetTextureScale("_MainTex", this.mIllustrationScale);
	  this.IllustrationMaterial.SetTextureOffset("_MainTex", this.mIllustrationOffset);

		Mesh mesh = new Mesh();
		mf.sharedMesh = mesh;
		
		// Get number of vertices in the paper
		int rows = this.mRows;
		int cols = this.mCols;
		
		Vector3[] verts = this.CreateVertices(rows, cols);
    Vector2[] uvs = this.CreateUvs(rows, cols);
		int[] indices = this.CreateIndices(rows, cols, verts.Length);
		
		mesh.vertices = verts;
    mesh.uv = uvs;
		mesh.triangles = indices;
    mesh.RecalculateNormals();
	
		this.IllustrationMesh = mesh;
	}

	private Vector3[] CreateVertices(int rows, int cols) {
		Vector3[] verts = new Vector3[rows * cols];
		
		// Flat placeholder grid, Ratio wide and 1 deep on the XZ plane; UpdateCorrelatedVertices
		// replaces it during setup.
		float xMin = -0.5f * this.Ratio;
		float yMax = 0.5f;
		float yDist = 1.0f / (rows - 1);
		float xDist = this.Ratio / (cols - 1);
		for (int r = 0; r < rows; ++r) {
			float y = yMax - r * yDist;
			for (int c = 0; c < cols; ++c) {
				Vector3 v = new Vector3(xMin + c * xDist, 0.0f, y);
				verts[r * cols + c] = v;
			}			
		}
		
		return verts;
	}

	private Vector2[] CreateUvs(int rows, int cols) {
		Vector2[] uv = new Vector2[rows * cols];
		
		float xMin = 0.0f;
		float yMax = 1.0f;
		float yDist = 1.0f / (rows - 1);
		float xDist = 1.0f / (cols - 1);
		
		for (int r = 0; r < rows; ++r) {
			float y = yMax - r * yDist;
			for (int c = 0; c < cols; ++c) {
				Vector2 u = new Vector2(xMin + c * xDist, y);
				uv[r * cols + c] = u;
			}			
		}
		
		return uv; 
	}

	/// <summary>
	/// Two triangles per cell with the same winding, six indices per cell.
	/// </summary>
	private int[] CreateIndices(int rows, int cols, int nVerts) {
		int nuRows = rows - 1;
		int nuCols = cols - 1;
		int[] indices = new int[nuRows * nuCols * 3 * 2];
		
		int idx = 0;
		for (int r = 0; r < nuRows; ++r) {
			for (int c = 0; c < nuCols; ++c) {
				int topLeft = r * cols + c;
				int topRight = topLeft + 1;
				int bottomLeft = (r + 1) * cols + c;
				int bottomRight = bottomLeft + 1;
				Asserts.Assert(bottomRight < nVerts);
				
				indices[idx] = topLeft;
				indices[idx+1] = topRight;
        indices[idx+2] = bottomLeft;
        
				indices[idx+3] = bottomLeft;
				indices[idx+4] = topRight;
        indices[idx+5] = bottomRight;
				idx += 6;
			}			
		}
		
		return indices;
	}
	
	
  protected void LateUpdate() {
		this.UpdateAreaRotation();
  }
  
  public void UpdateAreaRotation() {
		// Tx is only set in Start, so frames before that skip the rotation copy.
		if (this.Tx != null && this.Parent.IllustrationTx != null) { 
			this.Tx.localRotation = this.Parent.IllustrationTx.localRotation;
		}
  }
  
	
	/// <summary>
	/// Returns without doing anything until CreateMesh has run. Vertex i takes parent vertex
	/// ParentVertIndices[i], lifted along its surface normal by SubAreaOffset.
	/// </summary>
	public void UpdateCorrelatedVertices(Vector3[] parentVerts) {
		if (this.IllustrationMesh == null) {
			return;			
		}
		
		Vector3[] vertices = this.IllustrationMesh.vertices;
		PaperVert[] pVertData = this.Parent.VertData;
		
		int cnt = 0;
		foreach (int at in this.ParentVertIndices) {
			vertices[cnt] = parentVerts[at] + pVertData[at].SurfaceNormal * this.Parent.SubAreaOffset;
			++cnt;
		}
		
		this.IllustrationMesh.vertices = vertices;
    this.IllustrationMesh.RecalculateNormals();	
	}
	
}
