using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the tutorial instruction prefabs. Shows its Panels one at a time: each panel is the
/// Panel quad textured with the panel's texture, placed by CalculateInstructionPanelLocalPos, with
/// a Next button (or, on the last panel, an OK button) beside it. The owning flow hears every panel
/// open and close and the end of the message; the message destroys itself when done.
/// </summary>
public class TutorialMessage : MonoBehaviour
{
    public MessagePanel[] Panels = new MessagePanel[0];

    /// <summary>
    /// Child quad that shows the current panel's texture.
    /// </summary>
    public Transform Panel;
    /// <summary>
    /// Child button carrying an InstructionNextHandler, shown under every panel but the last.
    /// </summary>
    public Transform NextButton;
    /// <summary>
    /// Child button carrying an InstructionOkHandler, shown under the last panel.
    /// </summary>
    public Transform OkButton;

    /// <summary>
    /// Gap between a panel and its button, in screen-height units.
    /// </summary>
    public float ButtonSpacingSh = 0.5f;

    /// <summary>
    /// The flow that launched this message; told about panel changes. May be null.
    /// </summary>
    public GameFlow FlowParent;

    protected int mCurPanel = 0;
    protected bool mPanelOpen = false;
    protected bool mClosed = false;
    protected bool mCloseNotified = false;

    /// <summary>
    /// The button object of the current panel (NextButton or OkButton), null between panels.
    /// </summary>
    protected Transform mButton;
    protected Transform mPanelTx;
    protected Material mMaterial;
    protected Vector3 mPanelScale = Vector3.one;
    protected Vector3 mPanelSize = Vector3.one;

    /// <summary>
    /// Index of the panel on screen, or -1 while no panel is showing.
    /// </summary>
    public int CurPanelIndex
    {
        get { return mPanelOpen ? mCurPanel : -1; }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Loads the panel textures, hides every child and starts at the first panel.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        LoadTextures();
        DeactivateAllChildren();
        StartSetup();
        yield break;
    }

    /// <summary>
    /// Loads each panel texture named by TexturePath from Resources; panels already holding a
    /// texture keep it, so calling this twice costs nothing.
    /// </summary>
    public void LoadTextures()
    {
        foreach (MessagePanel mp in Panels)
        {
            if (mp.PanelLoaded || string.IsNullOrEmpty(mp.TexturePath))
            {
                continue;
            }
            mp.PanelTex = Resources.Load(mp.StrippedTexName, typeof(Texture2D)) as Texture;
            if (mp.PanelTex == null)
            {
                Debug.LogWarning("No tutorial texture at " + mp.StrippedTexName);
            }
        }
    }

    public void DeactivateAllChildren()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Begins the sequence at panel 0.
    /// </summary>
    protected virtual void StartSetup()
    {
        mCurPanel = 0;
        mPanelOpen = false;
        mClosed = false;
        mCloseNotified = false;
        if (Panels.Length == 0)
        {
            Close();
            return;
        }
        StartCoroutine(RevealPanel(mCurPanel, 0f));
    }

    /// <summary>
    /// The panel that follows the current one; past the last panel the message completes.
    /// </summary>
    public virtual int GetNextPanelIndex()
    {
        return mCurPanel + 1;
    }

    public void NextPanel()
    {
        NextPanel(0f);
    }

    /// <summary>
    /// Closes the current panel if it is still open, then shows the next one after delay seconds,
    /// or closes the whole message when there is no next panel.
    /// </summary>
    public void NextPanel(float delay)
    {
        if (mClosed)
        {
            return;
        }
        int closing = mCurPanel;
        CloseCurrent();
        if (mClosed || mCurPanel != closing)
        {
            // The flow already moved the message on while hearing of the close.
            return;
        }
        int next = GetNextPanelIndex();
        if (next < 0 || next >= Panels.Length)
        {
            Close();
            return;
        }
        mCurPanel = next;
        StartCoroutine(RevealPanel(next, delay));
    }

    /// <summary>
    /// Takes the current panel down and tells the flow, but stays on that panel index until
    /// NextPanel is called.
    /// </summary>
    public void CloseCurrent()
    {
        if (!mPanelOpen)
        {
            return;
        }
        mPanelOpen = false;
        CloseOutPanel(mPanelTx);
        NotifyPanelClose();
    }

    // The flow hears of each panel's close once.
    private void NotifyPanelClose()
    {
        if (mCloseNotified)
        {
            return;
        }
        mCloseNotified = true;
        if (FlowParent != null)
        {
            FlowParent.OnInstructionPanelClose(this, mCurPanel);
        }
    }

    /// <summary>
    /// Ends the message: the current panel closes (the flow hears of it even if it never got on
    /// screen), the flow hears of completion, and the object is destroyed.
    /// </summary>
    public void Close()
    {
        if (mClosed)
        {
            return;
        }
        CloseCurrent();
        NotifyPanelClose();
        mClosed = true;
        if (FlowParent != null)
        {
            FlowParent.OnInstructionComplete(this);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Hides a panel and its button.
    /// </summary>
    public virtual void CloseOutPanel(Transform panel)
    {
        if (panel != null)
        {
            panel.gameObject.SetActive(false);
        }
        if (mButton != null)
        {
            mButton.gameObject.SetActive(false);
        }
        mButton = null;
    }

    /// <summary>
    /// Lets input reach the rest of the game again while the current panel stays up.
    /// </summary>
    public void ClearButtonOverride()
    {
        if (mButton == null)
        {
            return;
        }
        foreach (InstructionButton b in mButton.GetComponentsInChildren<InstructionButton>())
        {
            FridgeFreezerInput.RemoveOverride(b);
        }
    }

    /// <summary>
    /// The panel quad, made active.
    /// </summary>
    public Transform GetPanelTx()
    {
        if (mPanelTx == null)
        {
            mPanelTx = Panel;
            mMaterial = mPanelTx.renderer.material;
        }
        mPanelTx.gameObject.SetActive(true);
        return mPanelTx;
    }

    /// <summary>
    /// Sizes the panel quad to its texture (the longer side is GameFlowManager.InstrSize) and
    /// applies the texture. Sets mPanelScale and mPanelSize.
    /// </summary>
    protected virtual Transform PreparePanelMessage(MessagePanel panel)
    {
        Transform panelTx = GetPanelTx();
        Material instrMat = GameFlowManager.NextInstructionMaterial;
        if (instrMat != null)
        {
            mMaterial = new Material(instrMat);
            panelTx.renderer.material = mMaterial;
        }

        float wPerH = 1f;
        if (panel.PanelTex != null && panel.PanelTex.height > 0)
        {
            wPerH = (float)panel.PanelTex.width / (float)panel.PanelTex.height;
        }
        float size = GameFlowManager.InstrSize;
        float sx = size * Mathf.Min(wPerH, 1.0f);
        float sz = size / Mathf.Max(wPerH, 1.0f);
        panelTx.localScale = new Vector3(sx, Mathf.Max(sx, sz), sz);

        mPanelScale = panelTx.localScale;
        mPanelSize = mPanelScale;

        mMaterial.mainTexture = panel.PanelTex;
        return panelTx;
    }

    /// <summary>
    /// Local position of a panel's centre: by default the anchors of its MessagePanel.
    /// </summary>
    protected virtual Vector3 CalculateInstructionPanelLocalPos(int panelNdx, Transform panel, Vector3 panelSize)
    {
        MessagePanel mp = Panels[panelNdx];
        return GameFlowManager.CalculateInstructionPosition(panelSize, mp.Horizontal, mp.Vertical);
    }

    /// <summary>
    /// Called once a panel is on screen.
    /// </summary>
    protected virtual void OnInstructionPanelReveal(int panelNdx)
    {
    }

    private IEnumerator RevealPanel(int panelNdx, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (mClosed || panelNdx != mCurPanel || mPanelOpen)
        {
            yield break;
        }

        MessagePanel mp = Panels[panelNdx];
        Transform panelTx = PreparePanelMessage(mp);

        // The button joins the panel size when it sits on the side away from the anchor.
        Transform button = (panelNdx == Panels.Length - 1) ? OkButton : NextButton;
        float buttonDepth = (button != null) ? button.localScale.z : 0f;
        float gap = PlayAreaConstants.ShToWorld(ButtonSpacingSh);
        Vector3 size = mPanelSize;
        if (button != null && mp.IncludeButtonInSize)
        {
            size.z += buttonDepth + gap;
        }

        Vector3 pos = CalculateInstructionPanelLocalPos(panelNdx, panelTx, size);
        if (button != null && mp.IncludeButtonInSize)
        {
            // The panel sits at the far end of the combined block from its button.
            pos.z += (mp.ButtonBelow ? 0.5f : -0.5f) * (buttonDepth + gap);
        }
        panelTx.localPosition = pos;

        mButton = button;
        if (button != null)
        {
            float offset = (mPanelSize.z + buttonDepth) * 0.5f + gap;
            button.localPosition = pos + new Vector3(0f, 0f, mp.ButtonBelow ? -offset : offset);
            button.gameObject.SetActive(true);
            TextMesh text = button.GetComponentInChildren<TextMesh>();
            if (text != null)
            {
                text.text = mp.ButtonText;
            }
            bool doOverride = !mp.NoButtonOverride;
            InstructionNextHandler next = button.GetComponentInChildren<InstructionNextHandler>();
            if (next != null)
            {
                next.GoToNext = true;
                next.Setup(this, doOverride);
            }
            InstructionOkHandler ok = button.GetComponentInChildren<InstructionOkHandler>();
            if (ok != null)
            {
                ok.Setup(this, doOverride);
            }
        }

        mPanelOpen = true;
        mCloseNotified = false;
        if (FlowParent != null)
        {
            FlowParent.OnInstructionPanelOpen(this, panelNdx);
        }
        OnInstructionPanelReveal(panelNdx);
    }
}
