using UnityEngine;

/// <summary>
/// Base class for foliage (which moves in the background)
/// </summary>
public class MovingObject : bcGameObject 
{
	[HideInInspector]
	public bool bounded;

	[HideInInspector]
    public bool boundsOnScreen;
    
    protected SpriteRenderer spriteRender;
    
    
    /// <summary>
    /// Caches the renderer, so subclasses must call this before they use spriteRender.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        this.spriteRender = GetComponent<SpriteRenderer>();
    }
}
