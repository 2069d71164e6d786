using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A node of a hint presentation: it holds presentation elements (magnets, urls, other
/// containers) and is an element itself. Movement mode, transition state, gray state, activation
/// and teardown given to the container are passed on to every element; it is busy or in
/// transition while any element is.
/// </summary>
public class HintPresentationContainer : MonoBehaviour, HintPresentationElement
{
    protected List<HintPresentationElement> mElements = new List<HintPresentationElement>();

    /// <summary>
    /// The container this one belongs to; null for a root presentation.
    /// </summary>
    protected HintPresentationContainer mParent;

    /// <summary>
    /// The last transition state set on this container.
    /// </summary>
    protected TransitionState mTransitState = TransitionState.IDLE;
    protected SinkAnimation.MovementMode mMoveMode = SinkAnimation.MovementMode.VERTICAL;
    protected bool mGrayedOut;

    /// <summary>
    /// The root presentation above this container, found through the parent links; setting it
    /// makes that presentation the parent.
    /// </summary>
    public RootHintPresentation ContainerParent
    {
        get
        {
            HintPresentationContainer c = mParent;
            while (c != null && !(c is RootHintPresentation))
            {
                c = c.mParent;
            }
            return c as RootHintPresentation;
        }
        set { mParent = value; }
    }

    /// <summary>
    /// Every element below this container: each element, followed by the elements of those that
    /// are containers themselves.
    /// </summary>
    public List<HintPresentationElement> AllElements
    {
        get
        {
            List<HintPresentationElement> all = new List<HintPresentationElement>();
            foreach (HintPresentationElement e in mElements)
            {
                all.Add(e);
                HintPresentationContainer c = e as HintPresentationContainer;
                if (c != null)
                {
                    all.AddRange(c.AllElements);
                }
            }
            return all;
        }
    }

    /// <summary>
    /// Adds the active phrase's prompt box to the elements, so the prompt shows with this
    /// presentation. While the prompt presentation does not exist yet, the add is queued with
    /// HintFactory when queueIfMissing is set; returns whether the box was added (or already
    /// there).
    /// </summary>
    public bool AttemptPromptAdd(bool queueIfMissing)
    {
        PromptPresentation pp = null;
        PhraseObject phrase = PhraseObject.ActivePhrase;
        if (phrase != null && phrase.PromptClue != null)
        {
            pp = phrase.PromptClue.Presentation as PromptPresentation;
        }

        if (pp == null || pp.Prompt == null)
        {
            if (queueIfMissing)
            {
                HintFactory.instance.QueuePromptAddition(this);
            }
            return false;
        }

        if (!mElements.Contains(pp.Prompt))
        {
            mElements.Add(pp.Prompt);
        }
        return true;
    }

    /// <summary>
    /// Whether the element is held by this container or by any container below it.
    /// </summary>
    public bool ContainsElement(HintPresentationElement element)
    {
        foreach (HintPresentationElement e in mElements)
        {
            if (e == element)
            {
                return true;
            }
            HintPresentationContainer c = e as HintPresentationContainer;
            if (c != null && c.ContainsElement(element))
            {
                return true;
            }
        }
        return false;
    }

    // ----------------- HintPresentationElement -----------------

    public PresentationElementType ElementType
    {
        get { return PresentationElementType.CONTAINER_ELEMENT; }
    }

    public int SubelementCount
    {
        get { return mElements.Count; }
    }

    public virtual SinkAnimation.MovementMode MoveMode
    {
        get { return mMoveMode; }
        set
        {
            mMoveMode = value;
            foreach (HintPresentationElement e in mElements)
            {
                e.MoveMode = value;
            }
        }
    }

    public virtual bool isBusy
    {
        get
        {
            foreach (HintPresentationElement e in mElements)
            {
                if (e.isBusy)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public virtual void DisableElement()
    {
        foreach (HintPresentationElement e in mElements)
        {
            e.DisableElement();
        }
    }

    public virtual void EnableElement()
    {
        foreach (HintPresentationElement e in mElements)
        {
            e.EnableElement();
        }
    }

    public virtual void OnPresentationActivated()
    {
        foreach (HintPresentationElement e in mElements)
        {
            e.OnPresentationActivated();
        }
    }

    public virtual void OnPresentationDeactivated()
    {
        foreach (HintPresentationElement e in mElements)
        {
            e.OnPresentationDeactivated();
        }
    }

    /// <summary>
    /// Called once the transition that was in prevState has finished; passed on to the elements.
    /// </summary>
    public virtual void OnTransitionEnded(TransitionState prevState)
    {
        foreach (HintPresentationElement e in mElements)
        {
            e.OnTransitionEnded(prevState);
        }
    }

    /// <summary>
    /// Destroys the elements and then this container's object.
    /// </summary>
    public virtual void DestroyElement()
    {
        foreach (HintPresentationElement e in mElements)
        {
            e.DestroyElement();
        }
        mElements.Clear();
        Destroy(gameObject);
    }

    // ----------------- GrayableItem -----------------

    public bool GrayedOut
    {
        get { return mGrayedOut; }
        set
        {
            mGrayedOut = value;
            foreach (HintPresentationElement e in mElements)
            {
                e.GrayedOut = value;
            }
        }
    }

    // ----------------- InterfaceElement -----------------

    public Vector3 interfacePos
    {
        get { return transform.localPosition; }
    }

    public TransitionCapacity transitCaps
    {
        get { return TransitionCapacity.DYNAMIC; }
    }

    /// <summary>
    /// True while any element is in transition; the container's own state does not count.
    /// </summary>
    public bool inTransition
    {
        get
        {
            foreach (HintPresentationElement e in mElements)
            {
                if (e.inTransition)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Setting a state records it and sets it on every element.
    /// </summary>
    public virtual TransitionState transitState
    {
        get { return mTransitState; }
        set
        {
            mTransitState = value;
            foreach (HintPresentationElement e in mElements)
            {
                e.transitState = value;
            }
        }
    }
}
