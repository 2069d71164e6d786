/*
 * Base for menus that take over the screen by moving the main camera over them. Each menu walks a
 * cycle of NOT_VIEWING, ARRIVING, VIEWING, DEPARTING and back to NOT_VIEWING. Show and Unshow
 * tween the camera over the configured time, while ForceShow and ForceUnshow jump it at once.
 * OnViewChangeBegin sets the in-between state and constructs a depart message. OnViewChangeEnd
 * runs as a coroutine after the move; it sets the settled state, constructs an arrive message and
 * updates MenuValues.ActiveMenu.
 */
using UnityEngine;
using System.Collections;

public abstract class MenuComponent : MonoBehaviour 
{
	public enum ViewState
	{
		NOT_VIEWING,
		VIEWING,
		ARRIVING,
		DEPARTING
	}

	protected ViewState		mViewState;
	protected SceneView		mViewChangeTarget;

	public ViewState Viewing
	{
		get
		{
			return mViewState;
		}
	}

	public bool isShowing
	{
		get
		{
			return (mViewState == ViewState.VIEWING);
		}
	}
	
	// Override to return the point on the screen where the
	// camera should center at
	public abstract Vector3 Center
	{
		get;
	}
	
	// Override to return the screen state this menu is used for
	public abstract SceneView ViewType
	{
		get;
	}

	public virtual void ResetState()
	{
		mViewState = ViewState.NOT_VIEWING;
	}
	
	/// <summary>
	/// Allowed only from NOT_VIEWING; a call made while viewing or during any transition logs a
	/// warning and changes nothing. The camera keeps its starting height and moves only in x and z
	/// toward Center.
	/// </summary>
	public virtual void Show()
	{
		if (mViewState != ViewState.NOT_VIEWING)
		{
			Debug.LogWarning("Can only show MenuComponent while in not_viewing state");
			return;
		}
		
		Vector3		dest = Center;
		dest.y = PlayAreaConstants.CameraStartPos.y;

		OnViewChangeBegin(true);

		iTween.MoveTo(PlayAreaConstants.instance.Cam.gameObject,
						iTween.Hash(
							new object[] {
								"position", dest,
								"easetype", MenuValues.MenuV.ShowEase,
								"time", MenuValues.MenuV.ShowTransitionTime
							}));
			
		StartCoroutine(OnViewChangeEnd(true, MenuValues.MenuV.ShowTransitionTime));
	}
	
	public virtual void Unshow()
	{
		if (mViewState != ViewState.VIEWING)
		{
			Debug.LogWarning("Can only unshow MenuComponent while in viewing state");
			return;
		}
		
		OnViewChangeBegin(false);

		iTween.MoveTo(PlayAreaConstants.instance.Cam.gameObject,
						iTween.Hash(
							new object[] {
								"position", PlayAreaConstants.CameraStartPos,
								"easetype", MenuValues.MenuV.ShowEase,
								"time", MenuValues.MenuV.UnshowTransitionTime
							})
						);
			
		StartCoroutine(OnViewChangeEnd(false, MenuValues.MenuV.UnshowTransitionTime));
	}

	/// <summary>
	/// With a zero delay OnViewChangeEnd never yields, so the state is already VIEWING and the
	/// arrive message constructed by the time StartCoroutine returns.
	/// </summary>
	public virtual void ForceShow()
	{
		if (mViewState != ViewState.NOT_VIEWING)
		{
			Debug.LogWarning("Can only show MenuComponent while in not_viewing state");
			return;
		}
		
		Vector3		dest = Center;
		dest.y = PlayAreaConstants.CameraStartPos.y;

		Transform	tx;

		tx = PlayAreaConstants.instance.Cam.transform;

		OnViewChangeBegin(true);
		tx.position = dest;

		StartCoroutine(OnViewChangeEnd(true, 0f));
	}

	public virtual void ForceUnshow()
	{
		if (mViewState != ViewState.VIEWING)
		{
			Debug.LogWarning("Can only unshow MenuComponent while in viewing state");
			return;
		}

		Transform	tx;

		tx = PlayAreaConstants.instance.Cam.transform;
		
		OnViewChangeBegin(false);
		tx.position = PlayAreaConstants.CameraStartPos;

		StartCoroutine(OnViewChangeEnd(false, 0f));
	}

	protected virtual void OnArrival()
	{
	}
	
	protected virtual void OnDeparture()
	{
	}
	
	/// <summary>
	/// OnDeparture runs as soon as leaving starts, but OnArrival runs only once the camera has
	/// arrived, inside OnViewChangeEnd.
	/// </summary>
	protected virtual void OnViewChangeBegin(bool showing)
	{
		if (showing == true)
		{
			mViewState = ViewState.ARRIVING;
		
			new MessageViewDepart(SceneView.GAMEPLAY, ViewType);
		}
		else
		{
			mViewState = ViewState.DEPARTING;
			
			OnDeparture();
		
			new MessageViewDepart(ViewType, SceneView.GAMEPLAY);
		}
	}
	
	protected virtual IEnumerator OnViewChangeEnd(bool showing, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		
		if (showing == true)
		{
			mViewState = ViewState.VIEWING;
			
			OnArrival();
			
			new MessageViewArrive(SceneView.GAMEPLAY, ViewType);
		}
		else
		{
			mViewState = ViewState.NOT_VIEWING;
			
			new MessageViewArrive(ViewType, SceneView.GAMEPLAY);
		}
		
		// An arrival makes this the active menu; a departure clears it.
		if (showing == true)
		{
			MenuValues.ActiveMenu = this;
		}
		else if (MenuValues.ActiveMenu == this)
		{
			// The equality check keeps a late departure from clearing a different menu that became
			// active meanwhile; either assignment also moves the old active menu into
			// PreviousMenu.
			MenuValues.ActiveMenu = null;
		}
	}
}
