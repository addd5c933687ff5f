using UnityEngine;

/// <summary>
/// A background tile of the GameField grid.
/// </summary>
public class Background : MonoBehaviour
{
    private Transform _cachedTransform;
    /// <summary>
    /// Caches the component's transform. This member hides Component.transform for callers that use
    /// the Background type.
    /// </summary>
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
        // Overwrites any renderer set in the Inspector with the one on this object.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
