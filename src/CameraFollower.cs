/*
 * Keeps this transform at the horizontal offset from Leader measured at Start, and leaves its own
 * height unchanged.
 */
using UnityEngine;
public class CameraFollower : MonoBehaviour 
{
	public Transform Leader;
	public Transform Tx;
	Vector3 Offset;

	void Start()
	{
		Vector3 a = Tx.position;
		Vector3 b = Leader.position;
		Offset = a - b;
		Offset.y = 0;
	}

	void LateUpdate()
	{
		Vector3 a = Tx.position;
		Vector3 b = Leader.position;
		a.x = b.x; a.z = b.z;
		a += Offset;
		Tx.position = a;
	}
}
