using System;
using UnityEngine;

/// <summary>
/// Singleton holding the play-area geometry and tuning values, and the conversions between screen
/// pixels, "Sh" units (percent of the play-area height) and world space.
///
/// The play surface is the plane y = 0, seen by Cam looking straight down; world x runs along the
/// screen width and world z along the screen height. Magnets sit on the surface, MagnetDepth
/// thick. The freezer takes the left part of the play area and the fridge the rest. The areas
/// are measured from the camera in Awake, so the camera must be in its start position by then.
/// </summary>
public class PlayAreaConstants : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static PlayAreaConstants instance;

    /// <summary>
    /// The scene camera; Camera.main when not set.
    /// </summary>
    public Camera Cam;

    public float MagnetDepth = 0.1f;
    /// <summary>
    /// The magnet's thickness above the surface, the same as MagnetDepth.
    /// </summary>
    public float MagnetHeight { get { return MagnetDepth; } }

    /// <summary>
    /// Height of magnet text over a magnet's centre, just above its top face.
    /// </summary>
    public float TextAboveMagnet = 0.055f;
    /// <summary>
    /// Height of text laid on notices over their magnet base.
    /// </summary>
    public float NoticeTextOffset = 0.11f;
    /// <summary>
    /// Height of plain text above the surface, clear of the magnets.
    /// </summary>
    public float PlainTextHeight = 0.12f;

    public bool AutoProvideClues = false;
    public bool AddTwitterToAll = false;
    public bool ShowFreezerInstructions = true;

    /// <summary>
    /// Share of the play-area width taken by the freezer, on the left.
    /// </summary>
    public float FreezerWidthFraction = 0.35f;
    /// <summary>
    /// Border kept around the freezer and fridge, and the gap between them, in Sh.
    /// </summary>
    public float AreaBorderSh = 2f;
    /// <summary>
    /// Inset of the fridge's near edges (hearts, hint icons, hint presentations) from its sides,
    /// in Sh.
    /// </summary>
    public float FridgeNearInsetSh = 3f;

    public FridgeValues FridgeSettings = new FridgeValues();
    public FreezerValues FreezerSettings = new FreezerValues();

    public FlareSet FlareSettings = new FlareSet();
    public ShootingStars StarsObject;
    public ButterflySpawner ButterflySpawnerObject;

    /// <summary>
    /// The play text fonts: their shapes, looked up by name.
    /// </summary>
    public FontHeights[] Fonts = new FontHeights[]
    {
        new FontHeights("Sans", 1f),
        new FontHeights("SansBig", 1f),
        new FontHeights("SansBold", 1f),
        new FontHeights("SerifBold", 1f),
        new FontHeights("SerifSpaced", 1f),
        new FontHeights("SerifItalic", 1f),
    };

    /// <summary>
    /// A rectangle of the play surface (world x from Left to Right, world z from Bottom to Top);
    /// also the surface geometry that sink animations move through.
    /// </summary>
    [Serializable]
    public class SurfaceGeometry
    {
        public float Left;
        public float Right;
        public float Top;
        public float Bottom;
        /// <summary>
        /// World height (y) of the surface.
        /// </summary>
        public float SurfaceHeight;

        public float Width { get { return Right - Left; } }
        public float Height { get { return Top - Bottom; } }
    }

    [Serializable]
    public class FridgeValues
    {
        public float TransitionEntranceDelay = 0.25f;

        [NonSerialized] public float FridgeFarLeft;
        [NonSerialized] public float FridgeFarRight;
        [NonSerialized] public float FridgeNearLeft;
        [NonSerialized] public float FridgeNearRight;
        [NonSerialized] public float FridgeTop;
    }

    [Serializable]
    public class FreezerValues
    {
        public float TransitionEntranceDelay = 0.25f;
        /// <summary>
        /// Yaw, in degrees, of the freezer's list items.
        /// </summary>
        public float AngleOfTilt = 0f;
        public float UpOffsetSh = 10f;
        public float DownOffsetSh = 10f;
        public float AbsoluteOffsetSh = 5f;
        public float InstructionSpacingSh = 2f;
        /// <summary>
        /// Share of the freezer width a list item spans.
        /// </summary>
        public float ItemWidthFraction = 0.9f;

        [NonSerialized] public float ItemLength;
        [NonSerialized] public float RightAlignX;
    }

    /// <summary>
    /// The lens flares that orbit highlighted items, handed out in turn, and the coin flare.
    /// </summary>
    [Serializable]
    public class FlareSet
    {
        public FlareOrbit[] Flares = new FlareOrbit[0];
        public CoinFlare Coin;

        private int mNext;

        /// <summary>
        /// The next flare in turn; after the last one it starts again from the first.
        /// </summary>
        public FlareOrbit NextFlare
        {
            get
            {
                FlareOrbit f = Flares[mNext % Flares.Length];
                mNext = (mNext + 1) % Flares.Length;
                return f;
            }
        }
    }

    private SurfaceGeometry mFridge = new SurfaceGeometry();
    private SurfaceGeometry mFreezer = new SurfaceGeometry();
    private SurfaceGeometry mPlayArea = new SurfaceGeometry();
    private Vector2 mMagArea;
    private static Vector3 sCameraStartPos;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);

        if (Cam == null)
        {
            Cam = Camera.main;
        }
        sCameraStartPos = Cam.transform.position;
        CalculateAreas();
    }

    /// <summary>
    /// Measures the play area from the camera and divides it between the freezer and fridge.
    /// </summary>
    void CalculateAreas()
    {
        Vector2 dim = DimensionsAtHeight(0f);
        mPlayArea.Left = sCameraStartPos.x - dim.x * 0.5f;
        mPlayArea.Right = sCameraStartPos.x + dim.x * 0.5f;
        mPlayArea.Bottom = sCameraStartPos.z - dim.y * 0.5f;
        mPlayArea.Top = sCameraStartPos.z + dim.y * 0.5f;
        mMagArea = DimensionsAtHeight(MagnetDepth);

        float border = ShToWorld(AreaBorderSh);
        float split = mPlayArea.Left + dim.x * FreezerWidthFraction;

        mFreezer.Left = mPlayArea.Left + border;
        mFreezer.Right = split - border * 0.5f;
        mFreezer.Top = mPlayArea.Top - border;
        mFreezer.Bottom = mPlayArea.Bottom + border;

        mFridge.Left = split + border * 0.5f;
        mFridge.Right = mPlayArea.Right - border;
        mFridge.Top = mPlayArea.Top - border;
        mFridge.Bottom = mPlayArea.Bottom + border;

        float inset = ShToWorld(FridgeNearInsetSh);
        FridgeSettings.FridgeFarLeft = mFridge.Left;
        FridgeSettings.FridgeFarRight = mFridge.Right;
        FridgeSettings.FridgeNearLeft = mFridge.Left + inset;
        FridgeSettings.FridgeNearRight = mFridge.Right - inset;
        FridgeSettings.FridgeTop = mFridge.Top - inset;

        FreezerSettings.ItemLength = mFreezer.Width * FreezerSettings.ItemWidthFraction;
        FreezerSettings.RightAlignX = mFreezer.Right - (mFreezer.Width - FreezerSettings.ItemLength) * 0.5f;
    }

    // ------------------------------------------------------------------------------------------
    // Areas

    public SurfaceGeometry FridgeGeometry { get { return mFridge; } }
    public SurfaceGeometry FreezerGeometry { get { return mFreezer; } }

    public static SurfaceGeometry FridgeSize { get { return instance.mFridge; } }
    public static SurfaceGeometry FreezerSize { get { return instance.mFreezer; } }
    public static FridgeValues FridgeProps { get { return instance.FridgeSettings; } }
    public static FreezerValues FreezerProps { get { return instance.FreezerSettings; } }

    public static float playAreaWidth { get { return instance.mPlayArea.Width; } }
    public static float playAreaHeight { get { return instance.mPlayArea.Height; } }
    public static float playAreaLeft { get { return instance.mPlayArea.Left; } }
    public static float playAreaRight { get { return instance.mPlayArea.Right; } }
    public static float playAreaTop { get { return instance.mPlayArea.Top; } }

    /// <summary>
    /// Size of the visible area at the height of the magnets' top faces.
    /// </summary>
    public static float magAreaWidth { get { return instance.mMagArea.x; } }
    public static float magAreaHeight { get { return instance.mMagArea.y; } }

    /// <summary>
    /// Where the camera stood at startup; views return the camera here.
    /// </summary>
    public static Vector3 CameraStartPos { get { return sCameraStartPos; } }

    /// <summary>
    /// Visible width (x) and depth along world z (y) of the plane at the given height, seen from
    /// the camera's start position.
    /// </summary>
    public Vector2 DimensionsAtHeight(float height)
    {
        Vector3 lowerLeft = StartViewPointAtHeight(Vector2.zero, height);
        Vector3 upperRight = StartViewPointAtHeight(new Vector2(Screen.width, Screen.height), height);
        return new Vector2(upperRight.x - lowerLeft.x, upperRight.z - lowerLeft.z);
    }

    Vector3 StartViewPointAtHeight(Vector2 screenPos, float height)
    {
        Ray r = Cam.ScreenPointToRay(screenPos);
        // The ray's direction does not depend on where the camera stands, so it is cast again
        // from the start position.
        Vector3 origin = sCameraStartPos + (r.origin - Cam.transform.position);
        float t = (height - origin.y) / r.direction.y;
        return origin + r.direction * t;
    }

    // ------------------------------------------------------------------------------------------
    // Depths

    public static float MagnetTextDepth { get { return instance.TextAboveMagnet; } }
    public static float MagnetTextOffset { get { return instance.NoticeTextOffset; } }
    public static float PlainTextDepth { get { return instance.PlainTextHeight; } }

    // ------------------------------------------------------------------------------------------
    // Conversions

    /// <summary>
    /// Sh units are percent of the play-area height: 100 Sh is the whole height.
    /// </summary>
    public static float ShToWorld(float sh)
    {
        return sh * 0.01f * playAreaHeight;
    }

    public static Vector3 ShToWorld(Vector3 sh)
    {
        return sh * (0.01f * playAreaHeight);
    }

    public static float WorldToSh(float world)
    {
        return world / playAreaHeight * 100f;
    }

    /// <summary>
    /// Sh units as screen pixels.
    /// </summary>
    public static float ScreenHeightToPx(float sh)
    {
        return sh * 0.01f * Screen.height;
    }

    /// <summary>
    /// Vertical screen pixels as world distance on the play surface.
    /// </summary>
    public static float PxHeightToWorld(float px)
    {
        return px / Screen.height * playAreaHeight;
    }

    /// <summary>
    /// Horizontal screen pixels as world distance on the play surface.
    /// </summary>
    public static float PxWidthToWorld(float px)
    {
        return px / Screen.width * playAreaWidth;
    }

    /// <summary>
    /// The point at the given world height under a screen position, through the camera as it
    /// stands now.
    /// </summary>
    public static Vector3 ScreenToSurface(Vector2 screenPos, float height)
    {
        Ray r = instance.Cam.ScreenPointToRay(screenPos);
        float t = (height - r.origin.y) / r.direction.y;
        return r.origin + r.direction * t;
    }

    public static Vector3 ScreenToPlaySurface(Vector2 screenPos)
    {
        return ScreenToSurface(screenPos, 0f);
    }

    /// <summary>
    /// The point on the magnets' top faces under a screen position.
    /// </summary>
    public static Vector3 ScreenToMagnetSurface(Vector2 screenPos)
    {
        return ScreenToSurface(screenPos, instance.MagnetDepth);
    }

    /// <summary>
    /// The point at the given height that the camera sees in line with a world point, so a raised
    /// object covers the same part of the screen.
    /// </summary>
    public static Vector3 WorldToSurfaceHeight(Vector3 world, float height)
    {
        Vector3 cam = instance.Cam.transform.position;
        Vector3 dir = world - cam;
        float t = (height - cam.y) / dir.y;
        return cam + dir * t;
    }

    // ------------------------------------------------------------------------------------------
    // Fonts

    /// <summary>
    /// The shape of a named play font; the first font when the name is unknown.
    /// </summary>
    public static FontHeights GetFontHeights(string fontName)
    {
        foreach (FontHeights fh in instance.Fonts)
        {
            if (fh.Name == fontName)
            {
                return fh;
            }
        }
        return instance.Fonts[0];
    }

    /// <summary>
    /// The shape of the text mesh's font, sized by the mesh's own character size and font size.
    /// </summary>
    public static FontHeights GetFontHeights(TextMesh tm)
    {
        FontHeights named = GetFontHeights(tm.font != null ? tm.font.name : null);
        return new FontHeights(named, tm);
    }

    // ------------------------------------------------------------------------------------------
    // Shared scene objects

    public static FlareSet Flares { get { return instance.FlareSettings; } }
    public static ShootingStars Stars { get { return instance.StarsObject; } }
    public static ButterflySpawner Butterflies { get { return instance.ButterflySpawnerObject; } }

    public static bool ShowInstructions { get { return instance.ShowFreezerInstructions; } }

    /// <summary>
    /// The running play time, kept by the bank.
    /// </summary>
    public static double TotalPlayTime
    {
        get { return BankManager.instance.TotalPlayTime; }
        set { BankManager.instance.TotalPlayTime = value; }
    }
}
