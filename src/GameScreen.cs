/*
 * Base component for game screens, holding caption, screen type and spring flag, with empty
 * virtual hooks subclasses may override.
 */
using UnityEngine;

public class GameScreen : MonoBehaviour
{
    public SpriteText panelCaption;
    public GameScreenType gameScreenType;
    public bool spring;
   
    public virtual void StopStuffWhenMovingToModal()
    {
    }
    
    public virtual void BringInCompleted()
    {
    }
    
    public virtual void BringOutCompleted()
    {
    }
}
