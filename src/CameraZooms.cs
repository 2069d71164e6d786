/*
 * Moves the scene camera to named preset positions with iTween and can bring it back to
 * PlayAreaConstants.CameraStartPos afterwards. PerformZoom stops any running move or pending
 * return, then tweens the camera over a time from TimeTo. When the tween finishes, OnZoomComplete
 * receives the zoom's ZoomedTime and clears the busy flag. If that time is non-negative, it starts
 * a coroutine that waits and then calls DoReturn. ReturnZoom goes back at once. mBusy is set
 * before each tween and cleared only by the completion callback.
 */
using UnityEngine;
using System.Collections;

public class CameraZooms : MonoBehaviour
{
	public float AverageZoomSpeed;
    public iTween.EaseType ZoomEase = iTween.EaseType.easeOutQuad;
    protected bool mBusy = false;
	public ZoomData[] Zooms;
	
	[System.Serializable]
	public class ZoomData
	{
		public Vector3 Pos;
		public string Name;
		/// <summary>
		/// A negative value keeps the camera at this position. Zero or more is the number of
		/// seconds before it returns to the start position.
		/// </summary>
		public float ZoomedTime = -1.0f;
	}
	
	public bool isBusy { get { return mBusy; } }
	
	void StopCurrentZoom()
    {
        // A pending timed return would otherwise pull the camera away from the new move.
        StopAllCoroutines();
        if (isBusy)
        {
            // Halts the camera tween where it is, so the next MoveTo starts from the camera's
            // current position.
            iTween.Stop(PlayAreaConstants.instance.Cam.gameObject);
        }
    }
	
	public ZoomData FindZoom(string zoomName)
	{
		foreach (ZoomData zoom in Zooms)
		{
			if (zoom.Name == zoomName)
            {
                return zoom;
            }
        }
        return null;
    }

    public bool PerformZoom(string zoomName)
    {
        ZoomData zoom = FindZoom(zoomName);
        if (zoom == null)
        {
            Debug.LogWarning("Failed to zoom to " + zoomName);
            return false;
        }
        PerformZoom(zoom);
        return true;
    }

    public void PerformZoom(ZoomData zd)
    {
        if (zd == null)
        {
            Debug.LogWarning("NULL zoom");
            return;
        }

        StopCurrentZoom();
        GameObject cameraObj = PlayAreaConstants.instance.Cam.gameObject;
        float t = TimeTo(zd.Pos);
        mBusy = true;
        iTween.MoveTo(cameraObj, iTween.Hash(
            "position", zd.Pos,
            "time", t, "easetype", ZoomEase,
            "oncomplete", "OnZoomComplete",
            "oncompletetarget", gameObject,
            "oncompleteparams", zd.ZoomedTime));
    }

    public void ReturnZoom()
    {
        StopCurrentZoom();
        DoReturn();
    }

    float TimeTo(Vector3 p)
    {
        Vector3 d = PlayAreaConstants.instance.Cam.transform.position - p;
        float distance = d.magnitude;
        // The duration grows with the square root of distance over speed. A distance of 8 at speed
        // 2 gives sqrt(4) = 2 seconds, and a target at the current position gives 0.
        return Mathf.Sqrt(distance / AverageZoomSpeed);
    }
	
	void DoReturn()
    {
        float t = TimeTo(PlayAreaConstants.CameraStartPos);
        GameObject cameraObj = PlayAreaConstants.instance.Cam.gameObject;
        mBusy = true;
        iTween.MoveTo(cameraObj, iTween.Hash(
            "position", PlayAreaConstants.CameraStartPos,
            "time", t, "easetype", ZoomEase,
            "oncomplete", "OnZoomComplete",
            "oncompletetarget", gameObject,
            "oncompleteparams", -1));
    }
	
	IEnumerator DelayedReturn(float t)
    {
        yield return new WaitForSeconds(t);
        DoReturn();
    }
	
	void OnZoomComplete(System.Object obj)
    {
        mBusy = false;
        float returnTime;
        // The parameter arrives as an object that may hold a float or an int. Parsing its string
        // form accepts either.
        bool successfulParse = float.TryParse(obj.ToString(), out returnTime);
        if (successfulParse && returnTime >= 0.0f)
        {
            StartCoroutine(DelayedReturn(returnTime));
        }
    }
}
