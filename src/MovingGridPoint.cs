using UnityEngine;

// A block that slides from its place by moveOffset over moveTime seconds, from the level start or,
// with waitForTrigger, once triggered. While it moves only the runner's trampoline check sees it
// (Overlaps); where it stops it takes its grid cell, which the grid clears again on level reset.
public class MovingGridPoint : GridPoint
{
	public Vector2 moveOffset;                  // whole cells, so it stops on a cell
	public float moveTime = 1;
	public bool waitForTrigger;

	float moveT;
	bool moving;

	public override void OnLevelReset()
	{
		base.OnLevelReset();
		moveT = 0;
		moving = !waitForTrigger;
	}

	public override bool IsStatic()
	{
		return false;
	}

	public override void OnTriggered(string triggerMsg)
	{
		moving = true;
	}

	// The runner's unit box against this block's.
	public bool Overlaps(PlayerState p)
	{
		Vector2 d = p.pos - (GetPos() - grid.gridOffset);
		return Mathf.Abs(d.x) < 1 && Mathf.Abs(d.y) < 1;
	}

	public override bool UpdateLogic(float deltaTime)
	{
		if (moving && moveT < 1)
		{
			moveT = Mathf.MoveTowards(moveT, 1, deltaTime / moveTime);
			state.pos = GetStaticPos() + moveOffset * moveT;

			if (moveT == 1)
			{
				Vector2 cell = state.pos - grid.gridOffset;
				grid.SetTempGridSq(Mathf.RoundToInt(cell.x), Mathf.RoundToInt(cell.y), type, this);
			}
		}
		return base.UpdateLogic(deltaTime);
	}
}
