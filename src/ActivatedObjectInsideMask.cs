/*
 * Base component that caches its Transform on first access and holds a sprite renderer field and a
 * virtual reset for subclasses to extend.
 */
using UnityEngine;

public class ActivatedObjectInsideMask : MonoBehaviour
{
    private Transform _cachedTransform;
    public Transform transform {
        get {
            if (_cachedTransform == null)
            {
                _cachedTransform = base.transform;
            }
            return _cachedTransform;
        }
    }

    public SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
    }

    public virtual void reset() {

    }
}
