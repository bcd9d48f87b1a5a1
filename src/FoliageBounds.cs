/*
 * Groups MovingObjects that lie inside an axis-aligned box so that one on-screen test for the
 * whole box drives their culling. Start may first fit the box around child objects, then collects
 * the MovingObjects whose positions fall inside it and marks each as bounded. Update converts the
 * stored offset and extents to world space each frame and asks the game camera whether that box is
 * visible. It writes the result into every collected entity's boundsOnScreen only when the
 * visibility changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoliageBounds : bcGameObject
{
	MovingObject[]	entities;

	Vector2			worldExtents;
	Vector2			worldPos;

	public Vector2 	offset = new Vector2(0,0);
	public Vector2	extents = new Vector2(0,0);
    public bool     onlyCheckChildren = true;
	public float 	calcEdgeSize = 25f;

	bool			lastOnScreen = false;

	void Start()
    {
		// The box is fitted automatically only when children alone are checked, no offset has been
		// set, and the extents are still zero or (5,5).
		if (onlyCheckChildren && this.offset == Vector2.zero)
		{
			if (this.extents == Vector2.zero || this.extents == new Vector2(5,5))
			{
                CalcBounds();
            }
        }

        FindFoliageInBounds();
    }

    void Update()
    {
		UpdateWorldTransform();

		bool onScreen = game.gameCamera.IsOnCamera(worldPos, worldExtents);
		// Entities are written only when visibility changes. Because lastOnScreen starts false,
		// entities keep their default boundsOnScreen until the box is first seen.
		if (onScreen != lastOnScreen)
		{
			lastOnScreen = onScreen;

            foreach (var entity in entities)
            {
				entity.boundsOnScreen = onScreen;
            }
		}
    }

	[ContextMenu("Calc Bounds")]
	void CalcBounds()
	{
        // The extents are widened first so that FindFoliageInBounds collects every candidate
        // before the real box is fitted around them.
        this.extents = new Vector2(100000, 100000);
		FindFoliageInBounds();

		Vector2 min = new Vector2(100000, 100000);
		Vector2 max = new Vector2(-100000, -100000);
		
		foreach (MovingObject foliage in this.entities)
		{
			min = Vector2.Min(min, foliage.transform.position);
			max = Vector2.Max(max, foliage.transform.position);
		}
		
		Vector2 centre = (max + min) * 0.5f;
		
		offset = centre - (Vector2)transform.position;
		extents = (max - min) * 0.5f;
		extents += new Vector2(calcEdgeSize, calcEdgeSize);

		// Offset and extents are divided by local scale because UpdateWorldTransform multiplies
		// them back. For example, a scale of 2 and a world half-width of 30 (padding included)
		// store 15.
		offset.x /= transform.localScale.x;
		offset.y /= transform.localScale.y;
		extents.x /= transform.localScale.x;
		extents.y /= transform.localScale.y;
	}

	[ContextMenu("Get Entities")]
	void GetEntities()
	{
		FindFoliageInBounds();
		Debug.Log("found " + entities.Length + " entities inside bounds");
	}

	void FindFoliageInBounds()
	{
		List<MovingObject> foundObjs = new List<MovingObject>();
        MovingObject[] objs = (onlyCheckChildren) ?
            GetComponentsInChildren<MovingObject>() : FindObjectsOfType<MovingObject>();

		UpdateWorldTransform();

        foreach (var obj in objs)
        {
			if (bcUtil.IsPointInBox(obj.transform.position, worldPos, worldExtents))
            {
                foundObjs.Add(obj);
                obj.bounded = true;
            }
        }

        this.entities = foundObjs.ToArray();
    }

	void UpdateWorldTransform()
	{
		this.worldExtents = this.extents;
		this.worldExtents.Scale(this.transform.localScale);
		
		this.worldPos = this.offset;
		this.worldPos.Scale(this.transform.localScale);
		this.worldPos += (Vector2)this.transform.position;
	}

    void OnDrawGizmosSelected()
    {
		UpdateWorldTransform();
        Gizmos.color = Color.gray;
        Gizmos.DrawWireCube(this.worldPos, this.worldExtents * 2);
    }
}
