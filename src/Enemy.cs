/*
 * Forwards 2D trigger enter and exit events to optional delegates, passing its own GameObject then
 * the other one, and on reset clears its slowing-wall count and both handlers.
 */
using UnityEngine;

public class Enemy : ActivatedObjectInsideMask
{

    public TriggerDelegate triggerEnter;
    public TriggerDelegate triggerExit;

    public int slowingWalls = 0;
    public float speed = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (triggerEnter != null)
        {
            triggerEnter(gameObject, other.gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (triggerExit != null)
        {
            triggerExit(gameObject, other.gameObject);
        }
    }

    public override void reset() 
    {
        base.reset();
        slowingWalls = 0;
        // Once cleared, later triggers call nothing until new handlers are assigned.
        triggerExit = null;
        triggerEnter = null;
    }
}
