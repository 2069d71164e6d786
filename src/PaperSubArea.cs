/*
 * Places one animated illustration over a rectangle of the main menu paper's texture, given in
 * texture pixels, so that it bends with the paper. SetupSubArea maps the pixel rectangle onto
 * paper space and picks the smallest block of parent grid vertices that covers it. It then builds
 * a mesh with one vertex per chosen parent vertex and sets the material's texture scale and offset
 * so the image fills only the rectangle inside that block. Each later UpdateCorrelatedVertices
 * call copies the parent's bent vertex positions into this mesh, and LateUpdate copies the parent
 * illustration's rotation every frame.
 */
using UnityEngine;

public class PaperSubArea : MonoBehaviour {
	public int LeftOffsetPx;
	public int TopOffsetPx;
	public int Width;
	public int Height;
	protected Transform Tx;
	public MainMenuPaper Parent;
	/// <summary>
	/// Width over Height of the pixel rectangle, used as the mesh's initial width in
	/// CreateVertices.
	/// </summary>
	public float Ratio { get {	return (float)Width / (float)Height; } }
	public AnimatedTextureArray Anim;
	public Material IllustrationMaterial;
	protected Mesh IllustrationMesh;
	/// <summary>
	/// Row-major indices into the parent mesh's vertex array; entry i feeds vertex i of this mesh,
	/// which shares the same row-major order.
	/// </summary>
	protected int[] ParentVertIndices;
	protected Vector2 mIllustrationScale;
	protected Vector2 mIllustrationOffset;
	protected int mRows;
	protected int mCols;
	protected int mParentLeftCol;
	protected int mParentTopRow;

	void Start() {
		this.Tx = this.transform;
		
		
		// Register messages
		Messenger.Register(typeof(MessagePaperRoll), this.gameObject);
	}

	void Update() {
	}

	/// <summary>
	/// Starts the animation only when this area's own parent paper begins rolling out; other papers
	/// and other roll states are ignored.
	/// </summary>
	void _PaperRoll(MessagePaperRoll msg) {
		if (msg.State == MessagePaperRoll.BeginEnd.BEGIN_OUT && msg.Paper == this.Parent
			&& this.Anim != null) {
			this.Anim.Animating = true;
		}
	}

	
	/// <summary>
	/// Parent must already have its illustration mesh and texture, because both are read here.
	/// Example: paperX 10, scale.x 2, texWidth 100, LeftOffsetPx 20, Width 40, ColVerts 11 gives
	/// offLeft 3.5, paperSubX 2, columns 3 to 6 (mCols 4), texture scale.x 1.5 and offset.x -0.25.
	/// </summary>
	public void SetupSubArea() {
		float paperX = this.Parent.PaperX;
		float paperY = this.Parent.PaperY;
		Texture tex = this.Parent.IllustrationTex;
    Vector2 scale = this.Parent.IllustrationScale;
    Vector2 otherScale = new Vector2(1.0f/scale.x, 1.0f/scale.y);
    // The illustration covers 1/scale of the paper and is centered, so the margin on each side is
    // half the leftover.
    float paperXArea = paperX * otherScale.x;
    float paperYArea = paperY * otherScale.y;
    
		float offLeft = (paperX - paperXArea) * 0.5f;
		float offTop = (paperY - paperYArea) * 0.5f;

		int texWidth = tex.width;
		int texHeight = tex.height;
		Asserts.Assert(texWidth >= this.LeftOffsetPx + this.Width);
		Asserts.Assert(texHeight >= this.TopOffsetPx + this.Height);
		
		// Spacing between neighboring parent grid vertices along each axis.
		float px2LeftDist = paperX / (float)(this.Parent.ColVerts - 1);
		float px2TopDist = paperY / (float)(this.Parent.RowVerts - 1);
		
		float ratioLeft = (float)this.LeftOffsetPx / (float)texWidth;
		float ratioTop = (float)this.TopOffsetPx / (float)texHeight;
		offLeft += paperXArea * ratioLeft;
		offTop += paperYArea * ratioTop;
		
		// topLeftX and topLeftY below are offset plus size, the far edge of the area on each axis.
		float paperSubX = (float)Width / (float)texWidth * paperXArea;
		float paperSubY = (float)Height / (float)texHeight * paperYArea;
		float topLeftX = offLeft + paperSubX;
		float topLeftY = offTop + paperSubY;
		
		// Find indices
		int leftPaperCol = Mathf.FloorToInt(offLeft / px2LeftDist);
		// Floor on the near edge and ceil on the far edge widen the block to whole grid cells;
		// with a positive size this yields at least two rows and two columns, which CreateVertices
		// and CreateUvs need to avoid dividing by zero.
		int rightPaperCol = Mathf.CeilToInt(topLeftX / px2LeftDist);
		
		int topPaperRow = Mathf.FloorToInt(offTop / px2TopDist);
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
		
		float xDist = (this.mCols-1) * px2LeftDist;
		float yDist = (this.mRows-1) * px2TopDist;
		
		Asserts.Assert(xDist >= paperSubX);
		Asserts.Assert(yDist >= paperSubY);
		
		float usedLeftX = leftPaperCol * px2LeftDist;
		// The vertical offset is measured from the bottom row of the block because UV v runs from
		// 1 on the top row down to 0 on the bottom row.
		float usedTopY = bottomPaperRow * px2TopDist;
		
		// Scale above 1 stretches UV space so the image occupies just the pixel rectangle's share
		// of the wider grid block; the offset shifts it to the rectangle's start.
		this.mIllustrationScale = new Vector2(xDist / paperSubX , yDist / paperSubY);
		this.mIllustrationOffset = new Vector2(-(offLeft - usedLeftX) / paperSubX , 
										-(usedTopY - topLeftY) / paperSubY );
		
		
		// CreateMesh must run after mRows, mCols and the texture transform are computed, and
		// before the vertex copy, which returns early while the mesh is null.
		this.CreateMesh();
			
		
		this.UpdateCorrelatedVertices(this.Parent.IllustrationMesh.vertices);
		
		this.transform.localScale = this.Parent.IllustrationTx.transform.localScale;
	}
	
	private void CreateMesh() {
		Transform tx = this.transform;
		MeshFilter mf = tx.gameObject.AddComponent<MeshFilter>();
    Renderer r = tx.gameObject.AddComponent<MeshRenderer>();
		r.material = this.IllustrationMaterial;
    // Scale and offset are written into IllustrationMaterial itself, so every renderer using that
    // material gets them.
    this.IllustrationMaterial.SetTextureScale("_MainTex", this.mIllustrationScale);
    this.IllustrationMaterial.SetTextureOffset("_MainTex", this.mIllustrationOffset);
	
		
		Mesh mesh = new Mesh();
		mf.sharedMesh = mesh;
		
		// Get number of vertices in the paper
		int rows = this.mRows;
		int cols = this.mCols;
		
		// These starting vertices form a flat placeholder grid; UpdateCorrelatedVertices replaces
		// them right after.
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
		
		// Flat grid centered at the origin on the XZ plane, Ratio wide and 1 deep, top row at z =
		// 0.5.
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
	/// Two triangles per grid cell, six indices each; a 4 by 3 vertex grid has 3 by 2 cells and so
	/// 36 indices.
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
				
				// Both triangles keep the same winding order, so each one faces the same way.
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
		// Tx is only set in Start, so frames before Start skip the copy.
		if (this.Tx != null && this.Parent.IllustrationTx != null) { 
			this.Tx.localRotation = this.Parent.IllustrationTx.localRotation;
		}
  }
  
	public void UpdateCorrelatedVertices(Vector3[] parentVerts) {
		if (this.IllustrationMesh == null) {
			return;			
		}
		
		Vector3[] vertices = this.IllustrationMesh.vertices;
		PaperVert[] pVertData = this.Parent.VertData;
		
		int cnt = 0;
		foreach (int at in this.ParentVertIndices) {
			// Each vertex is lifted off the parent surface along its normal by SubAreaOffset so
			// the area sits just above the paper.
			vertices[cnt] = parentVerts[at] + pVertData[at].SurfaceNormal * this.Parent.SubAreaOffset;
			++cnt;
		}
		
		this.IllustrationMesh.vertices = vertices;
    this.IllustrationMesh.RecalculateNormals();	
	}
}
