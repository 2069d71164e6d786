/*
 * Lays out the story screen and manages its navigation arrows and replay checkbox. Start computes
 * a center shifted toward the fridge, then splits the play area into a left arrow strip, the frame
 * and a right arrow strip before the frame is set up, so the rects and Frame depend on that order.
 * Arrival and departure enable and disable the frame and arrows, and the replay checkbox decides
 * whether earlier chapters' puzzles are skipped.
 */
using UnityEngine;
using System.Collections;

public class StoryViewer : MenuComponent, HeartPositionListener {
    public bool ShowArrows = true;
    protected Transform Tx;

    public StoryArrow PrevArrow;
    public StoryArrow NextArrow;
    public StoryFrame Frame;

    public MainMenuPaper MenuPaper;

    private Vector3 mCenter = Vector3.zero;

    public float PanelTransitionTime = 0.333f;
    public float LeftRightWidthCoefficient = 0.075f;
    public float MinLeftRightWidthCoefficient = 0.07f;

    public bool UseReplayCheck;
    public enum REPLAY_CHECK_VIEW {
        DYNAMIC, // do what we always do
        ALWAYS, // always show checkbox
        NONE // never show checkbox
    }
    public REPLAY_CHECK_VIEW CheckView;
    public Checkbox ReplayCheck;
    public Transform CheckboxTx;
    public GameObject CheckboxGo;
    protected Rect mLeft;
    protected Rect mRight;
    protected Rect mFrame;

    void Awake() {
        Tx = this.transform;
    }

    void Start() {
        Messenger.Register(typeof(MessageEndCurrentGame), this.gameObject);
        Messenger.Register(typeof(MessageCheckboxChanged), this.gameObject);

        HeartManager.AddPositionListener(this);

        CalculateCenter();
        CalculateRectAreas();

        if (Frame)
            Frame.SetupFrame(this);
    }
    public override Vector3 Center {
        get {
            return mCenter;
        }
    }
    public float CalculatedWidthCoefficient {
        get {
            // because non 16:9 screens were screwing this up
            float tAR = PlayAreaConstants.instance.Cam.aspect;
            tAR -= 1.1f; // lowest aspect ratio of the range
            tAR /= 0.67777777f; // range width, up to 16:9
            tAR = Mathf.Clamp01(tAR);

            // Maps aspect 1.1 to 0 and 16:9 (about 1.778) to 1, so the strips shrink on narrower
            // screens: aspect 1.5 gives about 0.59 and a coefficient near 0.073.
            return Mathf.Lerp(MinLeftRightWidthCoefficient, LeftRightWidthCoefficient, tAR);
        }
    }
    public Rect LeftRect {
        get { return mLeft; }
    }
    public Rect RightRect {
        get { return mRight; }
    }
    public Rect FrameRect {
        get { return mFrame; }
    }
    public Rect PanelRect {
        get { return Frame.PanelRect; }
    }

    public Rect GetArrowRect(bool isNext) {
        if (isNext)
            return RightRect;
        return LeftRect;
    }

    public float FarLeft {
        get {
            return Center.x - PlayAreaConstants.playAreaWidth * 0.5f;
        }
    }
    public float FrameLeft {
        get {
            // Each arrow strip is the play-area width times the coefficient, measured in from the
            // outer edge.
            return FarLeft + PlayAreaConstants.playAreaWidth * CalculatedWidthCoefficient;
        }
    }
    public float FarRight {
        get {
            return Center.x + PlayAreaConstants.playAreaWidth * 0.5f;
        }
    }
    public float FrameRight {
        get {
            return FarRight - PlayAreaConstants.playAreaWidth * CalculatedWidthCoefficient;
        }
    }

    public override SceneView ViewType {
        get {
            return SceneView.STORY;
        }
    }
    public static bool OnLatestChapter {
        get {
            return GameStateManager.GameFlow.CurChapterIndex == GameStateManager.GameFlow.FurthestChapterViewed;
        }
    }

    public override void Show() {
        base.Show();
    }

    public override void Unshow() {
        base.Unshow();
    }

    protected override void OnArrival() {
        Frame.EnableFrame();
        UpdateArrows();

        // The hint input stays non-interactive while the story screen is showing and is restored
        // on departure.
        FridgeHintInput.instance.MakeNonInteractive();
    }

    protected override void OnDeparture() {
        NextArrow.DisableArrow();
        PrevArrow.DisableArrow();
        Frame.DisableFrame();

        FridgeHintInput.instance.MakeInteractive();
    }

    private void CalculateCenter() {
        float fridgeLeft = PlayAreaConstants.FridgeSize.Left; // it's centered more wrt the fridge
        float leftJust = PlayAreaConstants.playAreaWidth * -.5f - PlayAreaConstants.ShToWorld(5f); // -5 =  extra buffer  room
        // Works out to fridgeLeft + half the play width + 5 sh, so FarLeft lands 5 sh units to the
        // right of the fridge's left edge.
        float center = (fridgeLeft - leftJust);

        mCenter = new Vector3(center, 0, 0);
    }

    private void CalculateRectAreas() {
        float left = FarLeft;
        float fleft = FrameLeft;
        float right = FarRight;
        float fright = FrameRight;
        float playHeight = PlayAreaConstants.playAreaHeight;

        // All three rects span the full play height centred on 0 and together cover FarLeft to
        // FarRight without gaps.
        mLeft = new Rect(left, playHeight * -0.5f, fleft - left, playHeight);
        mRight = new Rect(fright, playHeight * -0.5f, right - fright, playHeight);
        mFrame = new Rect(fleft, playHeight * -.5f, fright - fleft, playHeight);
    }

    public void UpdateArrows() {
        if (ChapterManager.Resources == null) return;
        if (!Frame.enabled) return;

        StoryArrow.FillState fillState = StoryArrow.FillState.FILLED;
        // The next arrow is drawn empty when the next resource is a puzzle.
        if (ChapterManager.isNextPuzzle)
            fillState = StoryArrow.FillState.EMPTY;

        int curPanel = Frame.CurPanel.ResourceIndex;
        // A negative ResourceIndex leaves the arrows as they are. Without a previous story only
        // the next arrow is enabled, and the previous arrow is always filled.
        if (curPanel >= 0 && ShowArrows) {

            if (!ChapterManager.Resources.HasPrevStory) {
                PrevArrow.DisableArrow();
                NextArrow.EnableArrow(fillState);
            } else {
                PrevArrow.EnableArrow(StoryArrow.FillState.FILLED);
                NextArrow.EnableArrow(fillState);
            }
        }
    }

    public void DelayArrowBounces() {
        PrevArrow.DelayBounce();
        NextArrow.DelayBounce();
    }
    #region -- checkbox --

    public bool ShowCheckbox {
        get {
            if (!UseReplayCheck)
                return false;

            switch (CheckView) {
                case REPLAY_CHECK_VIEW.NONE:
                    return false;
                case REPLAY_CHECK_VIEW.ALWAYS:
                    return true;
                // Dynamic mode shows the box only when replaying a chapter earlier than the
                // furthest one viewed.
                default:
                    if (ChapterManager.instance == null) return false;
                    int furthestViewed = GameStateManager.GameFlow.FurthestChapterViewed;
                    int chapterIndex = GameStateManager.GameFlow.CurChapterIndex;

                    return chapterIndex < furthestViewed;
            }
        }
    }

    public void SetupCheckbox(float left, float right) {
        PlayerData.LoadReplayPuzzlesFromPrefs();

        Vector3 target;
        // Placed 47% of the way from left to right, near the bottom of the magnet area, raised by
        // half the spacing and half the box's final depth.
        target.x = Mathf.Lerp(left, right, 0.47f);
        target.y = PlayAreaConstants.MagnetTextDepth;
        target.z = PlayAreaConstants.magAreaHeight * -0.5f + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterRegionSpacingSh) * 0.5f + ReplayCheck.FinalScale.z * 0.5f;
        CheckboxTx.position = target;
        ReplayCheck.Center = Vector3.zero;
    }
    public bool SkipPuzzles {
        get { 
            // On the furthest chapter viewed, puzzles are never skipped; elsewhere they are
            // skipped when the replay box is in use but unticked.
            if(GameStateManager.GameFlow.CurChapterIndex == GameStateManager.GameFlow.FurthestChapterViewed) {
                return false;
            }

            return UseReplayCheck && !ReplayCheck.Tapped;
        }
    }

    public bool ReplayPuzzlesSetting {
        get { return ReplayCheck.Tapped; }
        set { ReplayCheck.Tapped = value; }
    }
    public void UpdateCheckbox() {
        bool storyLayer = ChapterManager.Resources.CurResource.IsStory;
        // Shown only on story resources; showing activates the checkbox object, while hiding uses
        // the checkbox's scale-out.
        if(this.ShowCheckbox && storyLayer) {
            if (!ReplayCheck.Showing) {
                CheckboxGo.SetActive(true);
            }
        } else {
            if(ReplayCheck.Showing) {
                ReplayCheck.DoScaleOut();
            }
        }

    }
    #endregion

    #region -- interface stuf --

    /// <summary>
    /// Sets up both arrows once heart positions are calculated and finishes at once without
    /// waiting.
    /// </summary>
    public IEnumerator OnHeartPositionsCalculated() {
        if(PrevArrow)
            PrevArrow.SetupArrow(this, false);
        if(NextArrow)
            NextArrow.SetupArrow(this, true);

        yield break;
    }

    private void _EndCurrentGame(MessageEndCurrentGame msg) {
    }

    private void _CheckboxChanged(MessageCheckboxChanged msg) {
        if (msg.BoxType == "ReplayPuzzles") {
            // Only the ReplayPuzzles box matters. Resource marks are refreshed before the arrows
            // read them, and the setting is saved last.
            ChapterManager.Resources.MarkUnusedAfterCurrent();
            UpdateArrows();
            PlayerData.SaveReplayPuzzlesToPrefs();
        }
    }
    #endregion
}
