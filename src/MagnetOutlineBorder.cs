#define _DEBUG

using UnityEngine;

/// <summary>
/// This class defines a set of GameObjects that dynamically grow over time to surround a region. The animation
/// takes the same time for any size region.
/// </summary>
public partial class MagnetOutlineBorder : MonoBehaviour {

    /**
     * This private class encapsulates the state related to each side of the MagnetOutline. 
     * A non-negative bar connects two corners of the outline region.
     */
    private class BorderSection
    {
        /// <summary>
        /// Each bar is one side of the outline; bars are stored in drawing order, so index 0 is the
        /// first side drawn from the starting corner.
        /// </summary>
        public Transform Tx;                        //cached reference	
        public GameObject Go;
        /// <summary>
        /// Sum of Distance over all earlier bars, so bar i owns the perimeter span
        /// [CumulativeDistance, CumulativeDistance + Distance].
        /// </summary>
        public float CumulativeDistance;        	//the sum of all the distances that prior borders have travelled
        public float Distance;					    //the distance this border bar has to travel from base to maximum size
        public Vector3 Center;                      //cached localspace coords
        public Vector3 Forward;                     //cached localspace forward of travel
        public Vector3 InitScale;                   //cached localspace scale at base
        public Vector3 ScaleDir;                    //cached localspace direction of scale-up
        
    }
	#region OutlineVars

	//if the magnet dimensions are undesirable, public vars can be used to override, magnets should then be pivot-anchored
	public float OverrideWidth = -1f;
	/// <summary>
	/// A negative value means no override; zero or more is added to the base bar width to give the
	/// side length.
	/// </summary>
	public float OverrideHeight = -1f;
	
	public enum WindingDirection{ CLOCKWISE, COUNTER_CLOCKWISE };

	public enum StartingCorner { LOWER_LEFT, UPPER_LEFT, UPPER_RIGHT, LOWER_RIGHT };
	
	//Actual Outline State
	private BorderSection[] mBorders = new BorderSection[4];	// an array of the lines that we're going to scale up sequentially

	/// <summary>
	/// Together with Dir, this picks which side is drawn first, through IndependentIndex.
	/// </summary>
	public StartingCorner Corner = StartingCorner.UPPER_RIGHT;
	/// <summary>
	/// Must be non-zero, because Interpolant divides by it while the outline is active.
	/// </summary>
	public float TimeToOutline = 2.0f/3.0f; // how long it should take for the border to animate outwards
	/// <summary>
	/// Must be non-zero, because Interpolant divides by it while the outline is clearing.
	/// </summary>
	public float TimeToClear = 1.0f/3.0f; // how long it should take for the border to animate back into its tiny state
	public bool AnimateOnComplete = true;	// whether the double rotation happens on filling

	public enum MovementType { LINEAR, QUADRATIC, SQRT };
	public MovementType Move;	//determines how the width of the magnets increases over time

	#endregion

	#region ElapsedTime

	public Transform ParentTx;
	public MagnetBorderListener Listener;

	float mElapsed;
	bool mActive;

	//store the computed width and depth of the border lines
	float mWidth;
	float mDepth;
	Transform mLeadTx;
	GameObject mLeadGo;

	//leading border is slightly larger
	float mLeadWidth;
	float mLeadDepth;

    public WindingDirection Dir;

	/// <summary>
	/// -1 means no bar is shown and 4 means all bars are done; Update compares this with the new
	/// bar to find the bars it skipped.
	/// </summary>
	int mCurBar = -1;		// index of the bar currently being drawn
	/// <summary>
	/// Cached in Start, so override changes made later do not affect the drawn length.
	/// </summary>
	float mPerimeterDistance; //calculate the distance one would have to travel from as far as possible from the center to outline the whole region
	#endregion


	//PUBLIC INTERFACE
	#region Public Interface
	/** Access the ith BorderSection	*/
	BorderSection Border(int i) { return mBorders[i]; }

	/**
     * Resets the width and height overrides so the magnet dimensions are used.
     */
	public void ClearOverrides()
	{
		OverrideWidth = -1f;
		OverrideHeight = -1f;
	}
	
	/**
     * Transition-In/Out State 
     */
	public bool OutlineActive
	{
		get{ return mActive; }
		set
		{
			// Progress is read before mActive changes, so the same fraction carries over to the
			// other duration. For example, with 0.5 s elapsed of 2/3 s outlining, s is 0.75, and
			// switching to clear gives 0.75 * 1/3 = 0.25 s.
			float s = Interpolant;
			mActive = value;
			if(mActive)
			{
				// this means we're starting to draw in the outline
                mElapsed = s * TimeToOutline;
			}
			else
			{
				mElapsed = s * TimeToClear;
			}
		}
	}
	
    /**
     * Toggles the current state of the outline from active to inactive or inactive to active. 
     *
     * \return Returns the value of the current state after toggling.
     */
	public bool ToggleActive()
	{
		// Goes through the property setter, so elapsed time is rescaled rather than reset.
		OutlineActive = !mActive;
		return mActive;
	}
	
    /**
     * Getter that identifies whether the MagnetOutline is currently spinning.
     */
	public bool IsSpinning { get { return mSpinning; } }
	/**
     * Getter that identifies whether the MagnetOutline has completed animating in.
     */
	public bool IsComplete { get { return mElapsed >= TimeToOutline; } }
	/// <summary>
	/// The result is in 0..1 because Update clamps mElapsed to the duration of the current
	/// direction.
	/// </summary>
	public float Interpolant { get { return mElapsed / (mActive ? TimeToOutline : TimeToClear) ; } }
	
    /**
     * Sets the state of the MagnetOutline to completely inactive.
     */
	public void Clear()
	{
		//this all gets the magnets completely out of the way.
		mElapsed = 0.0f;
		// This must match Update's "nothing drawn" state, so the next growth re-enables the bars
		// from the first one.
		mCurBar = -1;
		
		for(int i = 0; i < 4; ++i)
		{
			// This assumes Start has already built the bars; before that the array entries are
			// null.
			mBorders[i].Go.SetActive(false);
		}
		
		if(mLeadGo)
		{
			// The listener is told only if something was actually visible, so clearing an empty
			// outline raises no event.
			if(mLeadGo.activeInHierarchy)
			{
				NotifyListenerCleared();
			}
			mLeadGo.SetActive(false);
		}

		// Stops any spin in progress; mSpinning is reset as well because MarkSpinningDone will no
		// longer run.
		iTween.Stop(gameObject);
		mSpinning = false;
	}
	
	public bool LeadActive { get { return mLeadGo.activeInHierarchy; }}
	/**
     * Fully activates the MagnetOutline instantly.
     */
	public void Fill()
	{
		// Notifies only on the transition to full, so calling Fill twice does not fire twice.
		if(mElapsed < TimeToOutline) NotifyListenerDone();
		//this shows the full border region
		mElapsed = TimeToOutline;
		// Update then sees a jump from -1 up to bar 4 and fills every bar in between.
		mCurBar = -1;
	}
	/**
     * Produces the entire perimeter distance of the region that should be outlined.
     *
     * \return Returns the computed perimeter distance.
     */
    public float PerimeterDistance()
    {
        float w = WidthSideDistance();
        float h = HeightSideDistance();

        // Each pair of opposite sides uses the same length. For example, w = 3 and h = 2 gives 10.
        return 2.0f * w + 2.0f * h;
    }
	/**
     * Produces the max width of the border region, taking PlayAreaConstants into account.
     *
     * \return Returns the max width that the magnet should be.
     */
    public float WidthSideDistance()
    {
        //if the magnet dims are undesirable, you can override it here
        return OverrideWidth >= 0.0f ? OverrideWidth + mWidth : mWidth;
    }
	/**
     * Produces the max height of the border region, taking PlayAreaConstants into account.
     *
     * \return Returns the max height that the magnet should be.
     */
    public float HeightSideDistance()
    {
        // The base is mWidth here as well, so with no override both sides equal mWidth.
        return OverrideHeight >= 0.0f ? OverrideHeight + mWidth : mWidth;
    }
	/**
     * Converts a numerated border out of 4 into a board index, depending on the starting corner and the direction.
     *
     * \param relativeIndex The index of the order of the border out of 4 that should become a board index.
     *
     * \return Returns the computed border index, between 0 and 3.
     */
	public int IndependentIndex(int relativeIndex)
	{
		int result = 0;
        switch (Corner)
        {
            case StartingCorner.LOWER_LEFT:
                // These are the board-side indices of the first side for each corner and
                // direction; even indices are width sides and odd ones are height sides.
                result = Dir == WindingDirection.CLOCKWISE ? 3 : 2;
                break;
            case StartingCorner.UPPER_LEFT:
                result = Dir == WindingDirection.CLOCKWISE ? 0 : 3;
                break;
            case StartingCorner.UPPER_RIGHT:
                result = Dir == WindingDirection.CLOCKWISE ? 1 : 0;
                break;
            case StartingCorner.LOWER_RIGHT:
                result = Dir == WindingDirection.CLOCKWISE ? 2 : 1;
                break;
            default: break;
        }

        if(Dir == WindingDirection.CLOCKWISE)
        {
		    result = (result + relativeIndex) % 4;
        }
        else
        {
            // In C#, % keeps the sign of the dividend, so -1 % 4 is -1 and needs the +4 to wrap to
            // 3.
            result = (result - relativeIndex) % 4;
            if (result < 0)
                result += 4;
        }
		return result;
	}
	/**
     * Calculates the distance that should theoretically be travelled by an outline over its animation, depending on
     * the Movement type.
     *
     * \return Returns the calculated distance.
     */
	float CalculateDistanceTravelled()
	{
        float t = Interpolant;
		if(Move == MovementType.QUADRATIC)
		{
			// Written as max * 0.5 * t², this equals perimeter * t², so it still reaches the full
			// perimeter at t = 1.
			float max = 2 * mPerimeterDistance;
			return max * 0.5f * (t*t);
		}
		else if(Move == MovementType.LINEAR)
		{
			return t * mPerimeterDistance;
		}
		else // f(x) = sqrt(x)
		{
			return Mathf.Sqrt(t) * mPerimeterDistance;
		}
	}
	/**
     * Determines the index of the bar that is currently being drawn for the given travelled distance.
     *
     * \param distance The distance travelled along the perimeter.
     *
     * \return Returns the index of the bar being drawn, -1 if nothing is drawn, or 4 if all bars are done.
     */
    int CalculateCurBar(float distance)
    {
        // Zero travel counts as empty, so a fully cleared outline reports -1 rather than bar 0.
        if (distance <= 0.0f)
            return -1;
        if (distance >= mPerimeterDistance)
            return 4; //all bars done

        int i = 0;
        foreach(BorderSection bs in mBorders)
        {
            // <= gives a distance that sits exactly on a boundary to the earlier bar.
            if(distance <= bs.CumulativeDistance + bs.Distance)
                return i; // this bar is currently being drawn

            i++;
        }
        return 4; //all bars done
		
	}
	/**
     * Calculates the maximum amount of time to take for the border outline to either be created or completely faded out.
     *
     * \return Returns the maximum time that the MagnetOutline is allowed to take.
     */
    float CurMaxTime()
    {
        return mActive ? TimeToOutline : TimeToClear;
    }
	#endregion
		
	/**
     * Creates a MagnetOutline and attaches it as a child to the provided Transform.
     *
     * \param parentTx The intended parent of the MagnetOutline.
     * \param attachToParent Whether or not to attach the MagnetOutline and initialize its local state.
     *
     * \return Returns the newly-created MagnetOutlineBorder.
     */
    public static MagnetOutlineBorder Factory(Transform parentTx, bool attachToParent)
    {
        GameObject go = new GameObject("_Outline");
        Transform tx = go.transform;
        
        if (attachToParent)
        {
            // The object is parented directly and its local transform is zeroed, so it sits on the
            // parent.
            tx.parent = parentTx;
            tx.localPosition = Vector3.zero;
            tx.localRotation = Quaternion.identity;
        }
        else if(parentTx != null)
        {
            // Only the pose is copied; the object stays a root object in the scene.
            tx.position = parentTx.position;
            tx.rotation = parentTx.rotation;
        }        
		MagnetOutlineBorder ret = go.AddComponent<MagnetOutlineBorder>();
        // The bars are parented to this object's own transform, which is also what the spin
        // rotates.
        ret.ParentTx = tx;
        return ret;
	}

    /**
     * Creates a MagnetOutline and attaches it as a child to the provided Transform.
     *
     * \param toOutline The Transform that will be outlined.
     * \param localPos The desired local position of the MagnetOutline.
     * \param rotation The desired local rotation of the MagnetOutline.
     *
     * \return Returns the newly-created MagnetOutlineBorder.
     */
    public static MagnetOutlineBorder Factory(Transform toOutline, Vector3 localPos, Quaternion rotation)
    {
        GameObject go = new GameObject("_Outline");
        Transform tx = go.transform;

        go.transform.parent = toOutline;

        tx.localPosition = localPos;
        tx.localRotation = rotation;

		MagnetOutlineBorder ret = go.AddComponent<MagnetOutlineBorder>();
        ret.ParentTx = tx;
        return ret;
	}

	#region UnityHooks

	void Awake()
	{
		// Awake requires PlayAreaConstants.instance; every bar size comes from MagnetDepth. For
		// example, a depth of 1 gives width 0.5, lead depth 1.5 and lead width 1.
		mDepth = PlayAreaConstants.instance.MagnetDepth;
		mWidth = mDepth / 2.0f;
		mLeadDepth = mWidth + mDepth;
		mLeadWidth = mDepth;
          
		mSpinning = false;
	}
	
    // Use this for initialization
    void Start () 
    {
        // Without the maker no bars are built, and mBorders stays full of nulls.
        if(MagnetMaker.instance == null)
        {
            return;
        }

        // This must run before the loop, since Interpolant-based distances are measured against
        // this total.
        mPerimeterDistance = PerimeterDistance();

		for(int i = 0; i < 4; ++i)
		{
            mBorders[i] = new BorderSection();
			mBorders[i].Tx = Instantiate(MagnetMaker.instance.MagnetOutlineBorderPrefab) as Transform;
            mBorders[i].Go = mBorders[i].Tx.gameObject;
			mBorders[i].Tx.parent = ParentTx;
			mBorders[i].Tx.localRotation = Quaternion.identity;			
			mBorders[i].Go.SetActive(false);
			int independentIndex = IndependentIndex(i);
			// Even board indices are width sides and odd ones are height sides.
			mBorders[i].Distance = independentIndex % 2 == 0 ? WidthSideDistance() : HeightSideDistance();
			// The running total is built in drawing order, which CalculateCurBar depends on.
			if(i == 0) mBorders[i].CumulativeDistance = 0;
			else mBorders[i].CumulativeDistance = mBorders[i-1].CumulativeDistance + mBorders[i-1].Distance;
			
            SideProperties(independentIndex, out mBorders[i].Center, out mBorders[i].Forward, out mBorders[i].InitScale, out mBorders[i].ScaleDir);
        }
		
		mLeadTx = Instantiate(MagnetMaker.instance.MagnetOutlineBorderPrefab) as Transform;
        mLeadGo = mLeadTx.gameObject;
		mLeadTx.parent = ParentTx;
		mLeadTx.localRotation = Quaternion.identity;
		mLeadGo.SetActive(false);

		// The lead piece is sized once here; Update only moves it.
		mLeadTx.localScale = new Vector3(mLeadWidth, mLeadDepth, mLeadWidth);
        mCurBar = -1;
	}
	
	bool mSpinning;
    // Update is called once per frame
    void Update()
    {
		// Time is frozen while spinning, so the outline stays full until iTween's callback.
		if(IsSpinning) return;

		//update
		if(OutlineActive) mElapsed = Mathf.Clamp(mElapsed + Time.deltaTime, 0.0f, TimeToOutline);
		else mElapsed = Mathf.Clamp(mElapsed - Time.deltaTime, 0.0f, TimeToClear);

		//check number of lines currently vis
		float distance = CalculateDistanceTravelled();
		// The outline may skip several bars in one frame, so the bars in between are handled
		// below.
		int drawBar = CalculateCurBar(distance);

		// Example: going from bar 0 to bar 3 gives count 3 and a step of +1, so bars 0, 1 and 2
		// are filled fully.
		int diff = drawBar - mCurBar; //positive means growing, negative means unwinding
		int count = Mathf.Abs(diff);
		diff = Mathf.Clamp(diff, -1, 1);

        // This is reached only on clearing, when the distance has fallen to zero.
        if(drawBar < 0) //nothing left to draw
		{
            if (mCurBar >= 0) //the cluster has now run out
			{
                foreach(BorderSection bs in mBorders)
				{
                    bs.Go.SetActive(false);
				}
                mCurBar = drawBar;
                mLeadGo.SetActive(false);
				NotifyListenerCleared();
            }
			return;
		}

		//animate in-betweens
		for(int i = 0; i < count; ++i)
		{
			// Unwinding starts at the current bar and moves down; the bar being drawn keeps its
			// partial fill below.
			int index = mCurBar + i * diff;

			//out of bounds of array
			if(index < 0 || index > 3) continue;
			
			// A ratio of 0 hides the bar; 1 fills it completely.
			UpdateBar(diff > 0 ? 1.0f : 0.0f, index);
		}

		//check if we've finished either operation
		if(mElapsed >= CurMaxTime()) //the outline has been completed
        {
            // The lead is active only when this is the end of a fill, so clearing to zero or an
            // already finished outline does not spin again.
            if(mLeadGo.activeInHierarchy)
			{
                //this makes sure the lead is finished
                UpdateBar(1.0f, mCurBar);

				//disable lead
				mLeadGo.SetActive(false);
                
				//start spin
                BeginSpin();                
			}
			return;
		}
		
		// The lead is brought back when drawing restarts from the first bar.
		if(mCurBar <= 0 && mLeadGo.activeInHierarchy == false)
		{
			mLeadGo.SetActive(true);
		}

		mCurBar = drawBar;
		
		//check if we've completed the next bar
		if(mCurBar < 4)
		{
            //calculate interior distance
            float barDistance = distance - mBorders[mCurBar].CumulativeDistance;

            //calculate interior ratio
            float barRatio = barDistance / mBorders[mCurBar].Distance;
            UpdateBar(barRatio, mCurBar);

            //update lead
            BorderSection section = mBorders[mCurBar];
            // Half the grown length plus an offset that moves from +mWidth to -mWidth, which
            // places the lead at the growing tip.
            float adv = barRatio * section.Distance * 0.5f;
            float off = Mathf.Lerp(mWidth, -mWidth, barRatio);
            mLeadTx.localPosition = section.Tx.localPosition + section.Forward * (adv + off);
		}
	}

    /// <summary>
    /// Board side 0 is the top (+z), 1 the right (+x), 2 the bottom and 3 the left; clockwise travel
    /// runs +x along the top, and counter-clockwise travel runs the other way.
    /// </summary>
    void SideProperties(int side, out Vector3 center, out Vector3 forward, out Vector3 initScale, out Vector3 scaleDir)
    {
        float halfW = WidthSideDistance() * 0.5f;
        float halfH = HeightSideDistance() * 0.5f;
        Vector3[] centers = { new Vector3(0f, 0f, halfH), new Vector3(halfW, 0f, 0f), new Vector3(0f, 0f, -halfH), new Vector3(-halfW, 0f, 0f) };
        Vector3[] clockwise = { Vector3.right, Vector3.back, Vector3.left, Vector3.forward };
        center = centers[side];
        forward = Dir == WindingDirection.CLOCKWISE ? clockwise[side] : -clockwise[side];
        initScale = new Vector3(mWidth, mDepth, mWidth);
        scaleDir = side % 2 == 0 ? Vector3.right : Vector3.forward;
    }

    /// <summary>
    /// s is the fill ratio in 0..1; a value of 0 or less hides the bar.
    /// </summary>
    void UpdateBar(float s, int barIndex)
    {
        Asserts.Assert(barIndex >= 0);
        BorderSection section = mBorders[barIndex];
        if (s <= 0.0f)
        {
            section.Go.SetActive(false);
            return;
        }
        if (section.Go.activeInHierarchy == false)
        {
            section.Go.SetActive(true);
        }
        float change = s * section.Distance;
        float dist = section.Distance;
        // This shifts the centre so the bar grows from its start corner. At s = 1 the shift is
        // -mWidth/2, which overlaps the corner.
        float adv = (-mWidth + dist * (1.0f - s)) * 0.5f;

        section.Tx.localScale = section.InitScale + section.ScaleDir * change;
        section.Tx.localPosition = section.Center - section.Forward * adv;
    }

    void BeginSpin()
	{
        if (AnimateOnComplete)
        {
            mSpinning = true;
            // A half turn around local x takes as long as a full fill plus a clear; the listener
            // is told only once it finishes.
            iTween.RotateAdd(gameObject, iTween.Hash("x", 180, "space", Space.Self,
                                                    "time", TimeToOutline + TimeToClear,
                                                    "easeType", iTween.EaseType.easeOutCubic,
                                                    "oncomplete", "MarkSpinningDone"));
        }
        else
        {
            NotifyListenerDone();
        }
	}

    void MarkSpinningDone()
	{
        mSpinning = false;
        // The filled notification is delayed until the spin ends.
        NotifyListenerDone();
	}
    void NotifyListenerDone()
    {
		if(Listener != null)
			Listener.OnBorderFilled();
    }

    void NotifyListenerCleared()
    {
		if(Listener != null)
			Listener.OnBorderCleared();
    }

    #endregion
}
