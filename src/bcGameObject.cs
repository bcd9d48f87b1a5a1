using UnityEngine;

/// <summary>
/// Base for level objects. Subclasses extend OnInit rather than Awake, so the game reference is set
/// before their own setup runs.
/// </summary>
public class bcGameObject : MonoBehaviour
{
    public enum  VisibilityMode
    {
        NORMAL,
        HIDDEN,
    };

    //
    // member variables
    //

    [HideInInspector]
    public bool doUpdate = true;                // set to false to never update this object. Useful for objects that turn themselves off when updates are done.

    // references
    protected bcGame game;

    /// <summary>
    /// Starts far in the past, so a time check against it passes on the first effect.
    /// </summary>
    protected float lastFXTime = -100;

    //
    // member functions
    //

    void Awake()
    {
        OnInit();
    }

    public virtual void OnLevelReset()
    {
    }
    public virtual void OnCheckpointReset()
    {
    }

    protected virtual void OnInit()
    {                                           // put things in here instead of Awake if you want to override/extend Awake behavior.
        game = bcGame.GetInstance();
    }

    public virtual void OnTriggered( string triggerMsg )
    {
    }
    public virtual void OnSetActive( bool newActive )
    {
    }
    public virtual void OnActivateTrigger( string msg )
    {
        if ( msg == "activate" )
        {
            gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// The base object asks to be dropped from the update list on its first tick.
    /// </summary>
    public virtual bool UpdateLogic(float deltaTime)
    {                                           // return false if this object is to be removed from the update list
        return false;
    }

}
