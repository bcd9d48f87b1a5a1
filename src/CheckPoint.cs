/*
 * Marks a practice-mode respawn point: when triggered in practice mode, it registers itself with
 * the game and shows its sprite. GetPosition returns the position captured in Awake, so later
 * moves of the transform don't change it.
 */
using UnityEngine;

public class CheckPoint : bcGameObject
{
	public bool useStartDir = false;
	public SpriteRenderer showSprite;

	Vector2 initPos;

	void Awake()
	{
		OnInit();
		initPos = transform.position;
	}

	void Start()
	{
		Hide();
	}

	public void Hide()
	{
		if (showSprite != null)
		{
			showSprite.enabled = false;
		}
	}

	public Vector2 GetPosition()
	{
		return initPos;
	}

	public override void OnTriggered(string msg)
	{
		if (game.options.isPracticeMode)
		{
			game.SetCheckPoint(this);
			if (showSprite != null)
			{
				showSprite.enabled = true;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		if (useStartDir)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawRay(transform.position, transform.rotation * (Vector2.right * 15.0f));
		}
	}
}
