/*
 * Builds and runs a sliding description panel for a store item: an optional strip of stars, a coin
 * and a cost on the left, wrapped description text with inline heart or clue-power icons, optional
 * label and level titles, and a background scaled to fit. CreateResources must run once first; it
 * instantiates every child object, sizes the pools and leaves the panel inactive. One of the Setup
 * overloads then activates the panel and lays it out. SetupCost fills mCostWidth through
 * PlaceStars, and SetupMainDescription reads it to shift the text right of the stars. Visibility
 * is driven by assigning transitState, which Update then animates between OffscreenPos and
 * OnscreenPos until DeactivateDescription resets and hides the panel.
 */
using System;
using System.Text;
using UnityEngine;

public class StoreItemDescription : MonoBehaviour
{
    /// <summary>
    /// Scaled by SetupBackground to Width across and the panel height deep; Update also checks
    /// whether its renderer is visible to end a slide-out early.
    /// </summary>
    public Transform Background;

    /// <summary>
    /// Created in CreateResources; its font heights and line count decide the panel height and
    /// where the description lines go.
    /// </summary>
    HintTextUnit Text;

    /// <summary>
    /// Pools of two entries each, filled in CreateResources; a description can show at most two
    /// inline icons of each kind.
    /// </summary>
    public FallApartHeart[] DescriptionHearts;
    public Transform[] CluePowerIcons;

    public EquipmentType ItemToDescribe;
    public int DescriptionUpgradeLevel;

    /// <summary>
    /// mStarCount is the star pool size. mStarScale is shared by stars, coin and spacing.
    /// mCostWidth is how far the description text is pushed right to clear the stars.
    /// </summary>
    int mStarCount;
    float mStarScale;
    float mCostWidth;

    UpgradeStar[] Stars;
    TextMesh CostText;
    Transform CoinTx;
    Transform CostTx;

    public float LabelScale
    {
        get { return MagnetMaker.FridgeHint.BodyTextScale; }
    }

    /// <summary>
    /// Caps how many lines PackMultiline may use, and multiplies the line height in every
    /// panel-height calculation.
    /// </summary>
    public int MaxDescriptionLines = 2;

    /// <summary>
    /// Half the height of a full text block, used as the top edge when placing multi-line
    /// descriptions.
    /// </summary>
    float mBackgroundTop;

    // label and level name
    Transform LabelTx;
    TextMesh Label;
    Transform LevelTx;
    TextMesh Level;

    public Vector3 OffscreenPos;
    public Vector3 OnscreenPos;
    public Transform Tx;

    public bool WhiteText = true;

    String mDescription;

    public String Description
    {
        get { return mDescription; }
    }

    float mWidth;
    public float Width
    {
        get { return mWidth; }
    }

    float mHeight;
    public float Height
    {
        get { return mHeight; }
    }

    public static float ElementSpacing
    {
        get
        {
            return PlayAreaConstants.ShToWorld(StoreManager.Preso.DescriptionElementSpacingSh);
        }
    }

    TransitionState mTransitState;
    float mTransitElapsed;
    float mWaitingElapsed;

    /// <summary>
    /// Seconds to wait after each BeginTransit before the slide-in starts moving.
    /// </summary>
    public float WaitTime;
    public float EntranceDelay;

    /// <summary>
    /// Falls back to this object's own transform when no transform was assigned in the inspector.
    /// </summary>
    void Awake()
    {
        if (Tx == null)
        {
            Tx = transform;
        }
    }

    void Update()
    {
        // update transit
        if (inTransition)
        {
            float tt = StoreManager.Preso.DescriptionTransitTime;
            if (mTransitState == TransitionState.TRANSIT_IN)
            {
                float dt = Time.deltaTime;
                // Only the time past WaitTime counts toward the transit: with WaitTime 0.5, waited
                // 0.45 and a 0.1 frame, waited becomes 0.55 and dt is 0.05.
                if (mWaitingElapsed < WaitTime)
                {
                    mWaitingElapsed += Time.deltaTime;
                    dt = Mathf.Max(0.0f, mWaitingElapsed - WaitTime);
                }
                // Clamped to the transit time so the interpolant never passes 1.
                mTransitElapsed = Mathf.Min(
                    tt,
                    mTransitElapsed + dt
                    );
            }
            else
            {
                // Sliding out runs with no wait, and is clamped at 0 so the interpolant never goes
                // negative.
                mTransitElapsed = Mathf.Max(
                    0.0f,
                    mTransitElapsed - Time.deltaTime
                    );
            }

            float tpoint = TransitInterpolant;

            // SmoothStep eases both ends, so the panel speeds up and slows down instead of moving
            // linearly.
            tpoint = Mathf.SmoothStep(0.0f, 1.0f, tpoint);
            Vector3 pos = Vector3.Lerp(OffscreenPos, OnscreenPos, tpoint);
            Tx.localPosition = pos;

            // Reaching either end returns the state to IDLE, which stops this transit branch on
            // later frames.
            if (mTransitState == TransitionState.TRANSIT_IN && tpoint >= 1.0f)
            {
                mTransitState = TransitionState.IDLE;
            }
            else if (mTransitState == TransitionState.TRANSIT_OUT && tpoint <= 0.0f)
            {
                mTransitState = TransitionState.IDLE;
            }

            // deactivate description if needed
            // should happen when transit elapsed lands on zero, or in rare cases
            // when the renderer is offscreen
            if (!this.inTransition && mTransitElapsed <= 0.0f)
            {
                DeactivateDescription();
            }
            else if (mTransitState == TransitionState.TRANSIT_OUT
                     && tpoint < 0.333f
                     && !Background.renderer.isVisible)
            {
                DeactivateDescription();
            }
        }
    }
    
    /// <summary>
    /// Call once before any Setup. nStars sets the star pool size, and SetupCost asserts that it is
    /// never asked for more. With nStars 0, no stars, cost text or coin are made and mStarScale
    /// stays 0.
    /// </summary>
    public void CreateResources(int nStars, float width)
    {
        mStarCount = nStars;
        mWidth = width;

        float textScale = MagnetMaker.FridgeHint.SmallTextScale;

        if (nStars > 0)
        {
            float starTextScale = MagnetMaker.FridgeHint.BodyTextScale;

            // do stars
            Stars = new UpgradeStar[nStars];
            for (int i = 0; i < Stars.Length; ++i)
            {
                Stars[i] = UnityEngine.Object.Instantiate(StoreManager.Prefabs.Star) as UpgradeStar;
                // Scales stars by the ratio of body to small text; for example, 1.2 / 0.8 × 0.5
                // gives 0.75. The value is the same on every pass of the loop.
                mStarScale = (starTextScale / textScale) * StoreManager.Preso.CostStarScale;
                Stars[i].Tx.localScale = new Vector3(mStarScale, mStarScale, mStarScale);
                Stars[i].Tx.parent = Tx;
            }

            // do cost text
            CostTx = UnityEngine.Object.Instantiate(MagnetMaker.SansBlack) as Transform;
            CostText = CostTx.GetComponent<TextMesh>();
            CostText.anchor = TextAnchor.MiddleLeft;
            CostTx.localScale = new Vector3(starTextScale, starTextScale, starTextScale);
            CostTx.parent = transform;

            // do coin icon
            CoinTx = UnityEngine.Object.Instantiate(BankManager.instance.CoinPrefabTx) as Transform;
            CoinTx.localScale = new Vector3(mStarScale, mStarScale, mStarScale);
            CoinTx.parent = transform;
        }

        // do description hearts
        DescriptionHearts = new FallApartHeart[2];
        for (int i = 0; i < DescriptionHearts.Length; ++i)
        {
            DescriptionHearts[i] = HeartManager.MakeDisposableHeart();
            float heartScale = StoreManager.Preso.DescriptionHeartScale;
            DescriptionHearts[i].transform.localScale = new Vector3(heartScale, heartScale, heartScale);
            DescriptionHearts[i].transform.parent = Tx;
            DescriptionHearts[i].gameObject.SetActive(false);
        }

        // do cluepower icons
        CluePowerIcons = new Transform[2];
        for (int i = 0; i < CluePowerIcons.Length; ++i)
        {
            CluePowerIcons[i] = UnityEngine.Object.Instantiate(HeartManager.Clues.CluePowerIcon) as Transform;
            float heartScale = StoreManager.Preso.DescriptionHeartScale;
            CluePowerIcons[i].localScale = new Vector3(heartScale, heartScale, heartScale);
            CluePowerIcons[i].parent = Tx;
            CluePowerIcons[i].gameObject.SetActive(false);
        }

        // do description text
        Transform model = WhiteText ? MagnetMaker.SansWhite : MagnetMaker.SansBlack;
        Text = new HintTextUnit(model, textScale, 0, PlayAreaConstants.GetFontHeights("Sans"));
        Text.Text.transform.parent = Tx;

        // Reserves room for MaxDescriptionLines lines plus one spacing. With a full height of 1.0,
        // text scale 0.8, 2 lines and spacing 0.1, the height is 1.7 and mBackgroundTop is 0.8.
        mHeight = Text.FontH.FullHeight * textScale * MaxDescriptionLines + ElementSpacing;
        mBackgroundTop = Text.FontH.FullHeight * textScale * MaxDescriptionLines * 0.5f;

        // do label and level
        LabelTx = UnityEngine.Object.Instantiate(MagnetMaker.SansBoldBlack) as Transform;
        LabelTx.parent = transform;
        LabelTx.localScale = new Vector3(LabelScale, LabelScale, LabelScale);
        Label = LabelTx.GetComponent<TextMesh>();
        Label.anchor = TextAnchor.MiddleLeft;

        LevelTx = UnityEngine.Object.Instantiate(MagnetMaker.SansBlack) as Transform;
        LevelTx.parent = transform;
        LevelTx.localScale = new Vector3(LabelScale, LabelScale, LabelScale);
        Level = LevelTx.GetComponent<TextMesh>();
        Level.anchor = TextAnchor.MiddleLeft;

        // start off
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The plain overload has no cost strip: mCostWidth is zeroed and all stars are hidden, so the
    /// text spans the full width.
    /// </summary>
    public void Setup(string description)
    {
        gameObject.SetActive(true);
        mCostWidth = 0.0f;
        for (int i = 0; i < mStarCount; ++i)
        {
            Stars[i].gameObject.SetActive(false);
        }
        SetupMainDescription(description);
    }

    public void Setup(string description, int nStars, int cost, bool implemented)
    {
        gameObject.SetActive(true);
        SetupCost(nStars, cost, implemented);
        SetupMainDescription(description);
    }

    /// <summary>
    /// Titles are positioned last, so the cost and labels are laid out after the stars and
    /// description.
    /// </summary>
    public void Setup(string description, int nStars, int cost,
                      string labelTitle, string levelTitle)
    {
        gameObject.SetActive(true);
        SetupCost(nStars, cost, true);
        SetupMainDescription(description);
        SetupTitles(labelTitle, levelTitle, cost);
    }

    protected void SetupMainDescription(string description)
    {
        mDescription = description;

        Text.Text.gameObject.SetActive(true);
        Background.gameObject.SetActive(true);

        // With Width 10 and spacing 0.2, the usable width is 9.8 and the text starts at -4.9. With
        // mCostWidth 1.5, the text shifts right by 1.7, to -3.2, and narrows to 8.1.
        float width = Width - ElementSpacing;

        float descX = width * -0.5f;
        if (mCostWidth > 0.0f)
        {
            float sideElementWidth = mCostWidth + ElementSpacing;
            width -= sideElementWidth;
            descX += sideElementWidth;
        }

        int iconsPlaced = 0;
        DisplayableWord[] descriptionWords;
        bool isCluePower = false;
        // A case-sensitive substring test picks the icon kind; one description never mixes hearts
        // and clue icons.
        if (description.Contains("cluepower"))
        {
            isCluePower = true;
            descriptionWords = AnalyzeHintText.GenerateCluePowerWords(
                description,
                CluePowerIcons,
                out iconsPlaced,
                StoreManager.Preso.DescriptionCluePowerScale);
        }
        else
        {
            descriptionWords = AnalyzeHintText.GenerateHeartWords(
            description,
            DescriptionHearts,
            out iconsPlaced,
            StoreManager.Preso.DescriptionHeartScale);
        }

        StringBuilder sb = new StringBuilder();
        // Wraps the words to the available width and stops at MaxDescriptionLines; LineCount
        // afterwards decides the vertical placement.
        Text.PackMultiline(descriptionWords,
                           width,
                           Tx,
                           0,
                           String.Empty,
                           sb,
                           MaxDescriptionLines);

        // Several lines hang from the top of the text block. A single line is instead offset by
        // half a line height, minus baseline and empty space above, to center it vertically.
        if (Text.LineCount > 1)
        {
            Text.PlaceLineFromTop(
                descriptionWords,
                MagnetMaker.FridgeHint.SmallTextScale,
                descX,
                mBackgroundTop);
        }
        else
        {
            float lineHeightScaled = Text.FontH.FullHeight * MagnetMaker.FridgeHint.SmallTextScale;
            float baselineScaled = Text.FontH.Baseline * MagnetMaker.FridgeHint.SmallTextScale;
            float vacantSpaceAbove = Text.FontH.VacantSpaceAbove(MagnetMaker.FridgeHint.SmallTextScale);

            Text.PlaceLineFromTop(
                descriptionWords,
                MagnetMaker.FridgeHint.SmallTextScale,
                descX,
                lineHeightScaled * 0.5f - baselineScaled - vacantSpaceAbove);
        }

        // Only the icons the generator placed are shown; the rest are made inactive here.
        for (int i = 0; i < DescriptionHearts.Length; ++i)
        {
            DescriptionHearts[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < CluePowerIcons.Length; ++i)
        {
            CluePowerIcons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < iconsPlaced; ++i)
        {
            if (isCluePower)
            {
                GameObjectUtils.SetActiveRecursively(CluePowerIcons[i].gameObject, true);
            }
            else
            {
                GameObjectUtils.SetActiveRecursively(DescriptionHearts[i].gameObject, true);
            }
        }

        // Runs after the text is placed because it adjusts the text transform's depth.
        SetupBackground();
    }

    /// <summary>
    /// Lays elements out left to right: each Position call returns the x where the next element may
    /// start, and spacing is added between them.
    /// </summary>
    void SetupTitles(string labelTitle, string levelTitle, int cost)
    {
        LabelTx.gameObject.SetActive(true);
        LevelTx.gameObject.SetActive(true);

        float left = Width * -0.5f;
        left = PositionCost(cost, left);
        left += ElementSpacing;

        left = PositionLabel(Label, LabelTx, labelTitle, left);
        left += ElementSpacing * 0.5f;

        PositionLabel(Level, LevelTx, levelTitle, left);
    }

    /// <summary>
    /// A cost of 0 or less hides the coin and the cost text, and returns left unchanged so the
    /// labels start at the panel edge.
    /// </summary>
    float PositionCost(int cost, float left)
    {
        if (cost <= 0)
        {
            CostTx.gameObject.SetActive(false);
            CoinTx.gameObject.SetActive(false);
            return left;
        }

        CostTx.gameObject.SetActive(true);
        CoinTx.gameObject.SetActive(true);

        // The "n0" format adds group separators and no decimals, so 12500 shows as "12,500" under
        // an English culture.
        CostText.text = String.Format("{0:n0}", cost);
        float textScale = CostTx.localScale.x;
        FontHeights fh = PlayAreaConstants.GetFontHeights("Sans");
        float centerY = Height * 0.5f;

        // The coin is centered half a star width in from left and raised slightly relative to the
        // middle of the panel.
        Vector3 pos = new Vector3(left + mStarScale * 0.5f,
                                  PlayAreaConstants.PlainTextDepth,
                                  centerY + mStarScale * 0.45f + fh.SpaceBelowBaseline(textScale)
                                  );
        CoinTx.localPosition = pos;

        float spaceWidth = fh.SpaceWidth * textScale;
        float spaceTimes = 0.333f;
        // The cost text starts a third of a space past the coin.
        float fudge = left + mStarScale + spaceWidth * spaceTimes;

        pos = new Vector3(fudge,
                          PlayAreaConstants.PlainTextDepth,
                          centerY
                          );
        CostTx.localPosition = pos;

        spaceTimes = 2.5f;
        // The returned edge is the cost text's rendered width plus 2.5 spaces past its start.
        fudge += spaceWidth * spaceTimes
            + CostTx.renderer.bounds.size.x;

        return fudge;
    }

    /// <summary>
    /// Sets the text, places it at left at the panel's vertical center, and returns left plus the
    /// rendered width for the next element.
    /// </summary>
    float PositionLabel(TextMesh label, Transform labelTx, String text, float left)
    {
        label.text = text;
        Vector3 bds = Label.renderer.bounds.size;

        float centerY = Height * 0.5f;
        Vector3 pos = new Vector3(left,
                                  PlayAreaConstants.PlainTextDepth,
                                  centerY);
        labelTx.localPosition = pos;
        return left + bds.x;
    }

    /// <summary>
    /// Recomputes the same height as mHeight, so the background always covers the full
    /// MaxDescriptionLines even for shorter text.
    /// </summary>
    void SetupBackground()
    {
        FontHeights fh = Text.FontH;
        float textScale = MagnetMaker.FridgeHint.SmallTextScale;
        float height = fh.FullHeight * textScale * MaxDescriptionLines + ElementSpacing;

        Background.localScale = new Vector3(Width,
                                            PlayAreaConstants.instance.MagnetDepth,
                                            height);

        Background.localPosition = new Vector3(0.0f,
                                               0.0f,
                                               0.0f);

        // Only the text's y is rewritten to MagnetTextDepth; the x and z from PlaceLineFromTop are
        // kept.
        Transform descTx = Text.Tx;

        if (Text.LineCount < MaxDescriptionLines)
        {
            Vector3 ltp = descTx.localPosition;
            ltp.y = PlayAreaConstants.MagnetTextDepth;
            descTx.localPosition = ltp;
        }
        else
        {
            Vector3 ltp = descTx.localPosition;
            ltp.y = PlayAreaConstants.MagnetTextDepth;
            descTx.localPosition = ltp;
        }
    }

    /// <summary>
    /// Shows the first nStars stars and hides the rest of the pool, then lays out the visible ones
    /// and records their width.
    /// </summary>
    void SetupCost(int nStars, int cost, bool implemented)
    {
        Asserts.Assert(nStars <= mStarCount);

        for (int i = 0; i < nStars; ++i)
        {
            Stars[i].gameObject.SetActive(true);
            // Textures are swapped only when ShowUnimplemented is on; otherwise stars keep their
            // current material.
            if (StoreManager.Preso.ShowUnimplemented)
            {
                if (implemented)
                {
                    Stars[i].renderer.material.SetTexture("_MainTex",
                                                          StoreManager.Prefabs.StarTexture);
                }
                else
                {
                    Stars[i].renderer.material.SetTexture("_MainTex",
                                                          StoreManager.Prefabs.UnimplementedTexture);
                }
            }
        }

        for (int i = nStars; i < mStarCount; ++i)
        {
            Stars[i].gameObject.SetActive(false);
        }

        // add on our side decoration
        PlaceStars(nStars);
        // PlaceStars leaves half a spacing plus a star width plus one step per star; one step is
        // then taken off. With spacing 0.2, scale 0.5 and step 0.6, three stars give 2.4 - 0.6 =
        // 1.8.
        mCostWidth -= StarSpacing;
    }

    public float StarSpacing
    {
        get { return mStarScale * StoreManager.Preso.CostStarSpacingCoeff; }
    }

    float PlaceStars(int nStars)
    {
        float offset = StarSpacing;

        // left side clearance
        float left = Width * -0.5f + ElementSpacing * 0.5f;
        // advance to the first star
        left += mStarScale * 0.5f;

        mCostWidth = ElementSpacing * 0.5f + mStarScale;
        for (int i = 0; i < nStars; ++i)
        {
            Stars[i].Tx.localPosition = new Vector3(left, PlayAreaConstants.MagnetTextDepth, 0.0f);
            left += offset;
            mCostWidth += offset;
        }
        // we don't need sidespacing here, answer is how much shall we move the rest of
        // the text to the right.
        return left + mStarScale * 0.5f;
    }

    /// <summary>
    /// True whenever any part of the slide has happened, including during a slide-out.
    /// </summary>
    public bool Exposed
    {
        get { return mTransitElapsed > 0.0f; }
    }

    /// <summary>
    /// Assigning the state goes through BeginTransit, so setting IDLE hides the panel immediately.
    /// </summary>
    public TransitionState transitState
    {
        get { return mTransitState; }
        set { this.BeginTransit(value); }
    }

    public bool inTransition
    {
        get { return mTransitState != TransitionState.IDLE; }
    }

    /// <summary>
    /// 0 means fully offscreen and 1 fully onscreen; Update eases it before interpolating the
    /// position.
    /// </summary>
    public float TransitInterpolant
    {
        get { return mTransitElapsed / StoreManager.Preso.DescriptionTransitTime; }
    }

    /// <summary>
    /// Repeating the current state is ignored. A reversal mid-slide keeps mTransitElapsed, so the
    /// panel turns around from where it is. Asking to move in when already fully in, or out when
    /// already fully out, goes straight to IDLE.
    /// </summary>
    void BeginTransit(TransitionState state)
    {
        if (state == TransitionState.IDLE)
        {
            DeactivateDescription();
            return;
        }

        if (mTransitState == state)
        {
            return; // no change
        }

        mTransitState = state;

        if (inTransition)
        {
            // skip ahead as needed if we are already transiting
            if (mTransitState == TransitionState.TRANSIT_IN)
            {
                if (TransitInterpolant >= 1.0f)
                {
                    mTransitState = TransitionState.IDLE;
                }
            }
            else
            {
                if (mTransitElapsed <= 0.0f)
                {
                    mTransitState = TransitionState.IDLE;
                }
            }
        }

        // always want to wait at the beginning
        mWaitingElapsed = 0.0f;
    }

    /// <summary>
    /// Clears the transit timers and item, snaps to OffscreenPos and deactivates the object, so
    /// Update stops running until a Setup call reactivates it.
    /// </summary>
    public void DeactivateDescription()
    {
        mTransitState = TransitionState.IDLE;
        ItemToDescribe = null;
        mTransitElapsed = 0.0f;
        mWaitingElapsed = 0.0f;
        Tx.localPosition = OffscreenPos;
        gameObject.SetActive(false);
    }
}
