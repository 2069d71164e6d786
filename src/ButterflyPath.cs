/*
 * Drives one pooled butterfly along a named iTweenPath. Initialize sets the path and textures.
 * Move picks a node layout from the path name's prefix, offsets and optionally mirrors the nodes,
 * shifts them by the spawn point, and starts an iTween move. When the move ends, or
 * KillButterfly's shrink ends, OnPathComplete releases PoolResource back to
 * PlayAreaConstants.Butterflies.Pool. The object also registers for MessageKillButterflies, which
 * _KillButterflies turns into a shrink.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButterflyPath : MonoBehaviour 
{
	public PoolableButterfly PoolResource;

	public KeyValuePair<string, iTweenPath> Path;

	public Transform Butterfly;
	public Renderer Brend;

	public Vector3 Scale;

	static string MainTexName{get{return "_MainTex";}}
	public Texture DiffuseTex, NormalTex;
	public void Initialize(KeyValuePair<string, iTweenPath> path)
	{
		Path = path;
	}
    //pooled resources are prefab.instantiate objects so we don't do the normal awake/start routines in those cases
	public void Initialize(Texture mainTex, Texture normalMap, KeyValuePair<string, iTweenPath> path)
	{
		Path = path;

		//set the material texture
		Brend.material.SetTexture(MainTexName, mainTex);
		// Brend.material gives this renderer its own material instance, so textures set here don't
		// change other butterflies.
		Brend.material.SetTexture("Normalmap", normalMap);
		DiffuseTex = mainTex;
		NormalTex = normalMap;

	}
	void Start()
	{
        //line up the messenger
		Messenger.Register(typeof(MessageKillButterflies), gameObject);

        //checks for a diffuse texture that the renderer isn't using, we need the messages and the switch code me thinks...
        if (DiffuseTex!=null && Brend.material.GetTexture(MainTexName)!= DiffuseTex)
        {
            // Re-applies the stored texture pair when the material isn't showing DiffuseTex.
            Brend.material.SetTexture(MainTexName, DiffuseTex);
            Brend.material.SetTexture("Normalmap", NormalTex);
        }
	}

	public void Move()
	{
		// A path with no name has nothing to follow, so the butterfly goes straight back to the
		// pool.
		if (string.IsNullOrEmpty(Path.Key)) 
		{
			PlayAreaConstants.Butterflies.Pool.Release(PoolResource);
			return;
		}

		Scale = Butterfly.localScale;

		Vector3[] nodes = null;

        //orthogonal flight path alignment
		if (Path.Key.StartsWith("center") )
			nodes = GetCenterPath();
        else if (Path.Key.StartsWith("left"))
            //using this as a variation, not really sure how to refer to this path.
			nodes = GeLeftRightPath();	
		else
			nodes = GetTopBottomPath();

		StartMoving(nodes);
	}

	void StartMoving(Vector3[] nodes)
	{
		// movetopath is false, so the object is placed on the first node before the path tween
		// begins.
		transform.position = nodes[0];

		animation.CrossFade("Fly Slow");

		iTween.MoveTo(gameObject, iTween.Hash(
			"path", nodes, 
			"speed", PlayAreaConstants.Butterflies.MoveUnitsPerSecond,
			"orienttopath", true,
			"easetype", PlayAreaConstants.Butterflies.EaseType,
			"looktime", PlayAreaConstants.Butterflies.LookTime,
			"movetopath", false,
			"oncomplete", "OnPathComplete",
			"oncompletetarget", gameObject
			));
	}

	void OnPathComplete()
	{
		PlayAreaConstants.Butterflies.Pool.Release(PoolResource);
	}

	public Vector3[] GetCenterPath()
	{
        //don't like multiple lists and rushing around, but for now we're getting by...
		Vector3 spawnPoint = PlayAreaConstants.Butterflies.SpawnPoint;
		Vector3[] nodes = Path.Value.nodes.ToArray();

		//path is in picture space

		float xRange = PlayAreaConstants.ShToWorld(33.3f);
		float yRange = PlayAreaConstants.Butterflies.RandomYOffset;

		// Center paths get only a sideways z offset and a random z mirror; x is never mirrored
		// here.
		ApplyRandomOffset(0, yRange, xRange, false, MathUtils.RandBool, nodes);

		for (int iLoop=0;iLoop<nodes.Length;++iLoop) 
		{
			nodes[iLoop] += spawnPoint;
		}

		return nodes;
	}

	public Vector3[] GeLeftRightPath()
	{
		Vector3 spawnPoint = PlayAreaConstants.Butterflies.SpawnPoint;
		Vector3[] nodes = Path.Value.nodes.ToArray();

		//path is in picture space

		float xRange = PlayAreaConstants.ShToWorld(33.3f);
		float yRange = PlayAreaConstants.Butterflies.RandomYOffset;

		ApplyRandomOffset(0, yRange, xRange, MathUtils.RandBool, MathUtils.RandBool, nodes);

		for (int iLoop=0;iLoop<nodes.Length;++iLoop) 
		{
			nodes[iLoop] += spawnPoint;
		}

		return nodes;
	}

	public Vector3[] GetTopBottomPath()
	{
		Vector3 spawnPoint = PlayAreaConstants.Butterflies.SpawnPoint;
		Vector3[] nodes = Path.Value.nodes.ToArray();

		// Top and bottom paths spread along x by up to a third of the play area width and get no z
		// offset.
		float xRange = PlayAreaConstants.playAreaWidth * 0.333f;
		float yRange = PlayAreaConstants.Butterflies.RandomYOffset;

		ApplyRandomOffset(xRange, yRange, 0, MathUtils.RandBool, MathUtils.RandBool, nodes);

		for (int iLoop=0;iLoop<nodes.Length;++iLoop) 
		{
			nodes[iLoop] += spawnPoint;
		}

		return nodes;
	}

	public void KillButterfly()
	{
		// Shrinks to zero over KillTime, then reuses OnPathComplete to return to the pool.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.zero, 
			"time", PlayAreaConstants.Butterflies.KillTime,
			"easetype", iTween.EaseType.easeInOutSine,
			"oncomplete", "OnPathComplete", 
			"oncompletetarget", gameObject
			));
	}

	public void ApplyRandomOffset(float xRange, float yRange, float zRange, bool invertX, bool invertZ, Vector3[] nodes)
	{
		// One offset is drawn per call and added to every node, which keeps the path's shape;
		// height only rises, from 0 to yRange.
		Vector3 offset = new Vector3(Random.Range(-xRange, xRange), Random.Range(0, yRange), Random.Range(-zRange, zRange) );

		for (int iLoop=0;iLoop<nodes.Length;++iLoop) 
		{
			nodes[iLoop] += offset;

			// Mirroring happens after the offset, so the offset is mirrored too: a node x of 2
			// plus an offset of 1.2 becomes -3.2.
			if( invertX )
			{
				nodes[iLoop].x *= -1.0f;
			}

			if(invertZ)
			{
				nodes[iLoop].z *= -1.0f;
			}
		}
	}

	void _KillButterflies(MessageKillButterflies msg)
	{
		KillButterfly();
	}
}
