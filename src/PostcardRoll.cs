/*
 * Cycles an image through a sprite list while the object is active. Each round waits 3.5 s, slides
 * the image out to x = 500 over 0.35 s, swaps the sprite, slides it back to the origin over 0.75
 * s, and then repeats.
 */
using UnityEngine;
using UnityEngine.UI;

public class PostcardRoll : MonoBehaviour 
{
	/// <summary>
	/// Incremented before each swap, so the first swap shows sprites[1]; the modulo wraps back to
	/// sprites[0] after the last one.
	/// </summary>
	private uint spriteIndex = 0;
	public Image image;
	public Sprite[] sprites;

	void OnEnable()
	{
		Garletec.Async.RepeatWhile(() => gameObject.activeInHierarchy, (repeat) =>
		{
			Garletec.Async.Sequence( 
				(next) => { Garletec.Async.Wait(this, 3.5f, next); },
				(next) => { Garletec.Utils.TweenValue(this, Vector3.zero, new Vector3(500,0,0),
					(float x)=> { return bcUtil.SnappyOvershootLerp(0.0f, 1.0f, x); }, 0.35f,
					(p) => { image.transform.localPosition = p; }, next); },
				(next) => { ++spriteIndex; image.sprite = sprites[spriteIndex % sprites.Length];
					Garletec.Utils.TweenValue(this, new Vector3(500,0,0), Vector3.zero,
					(float x)=> { return bcUtil.SnappyOvershootLerp(0.0f, 1.0f, x); }, 0.75f,
					(p) => { image.transform.localPosition = p; }, next); },
				(next) => { repeat(); }
			);
		});
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
}
