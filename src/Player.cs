/*
 * Moves the player and keeps the camera, background, mask and shadow moving in step with it, and
 * drives the mask-growth and death animations. setup must be called with those transforms before
 * move, the mask methods or resetToDefaultState do anything. Both animations share lastCompletion
 * and neither starts while either runs: growth advances in Update until the mask scale reaches 2,
 * and death ends in deathAnimationEnd. Trigger events are forwarded to the triggerEnter and
 * triggerExit delegates.
 */
using UnityEngine;
using System;

public class Player : MonoBehaviour
{
    /// <summary>
    /// When positive, move runs at half speed; e.g. speed 3 becomes 1.5.
    /// </summary>
    public int slowingWalls = 0;
    private Animator animator;
    private Collider2D collider;

    public float speed = 3f;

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

    public TriggerDelegate triggerEnter;
    public TriggerDelegate triggerExit;

    private Transform cameraTransform;
    private Transform backgroundTransform;
    private Transform maskTransform;
    private Transform shadowTransform;

    private bool isRunningIncreasingAnimation = false;
    private bool isRunningDeathAnimation = false;
    private Vector3 currentFromScale;
    /// <summary>
    /// Completion of whichever animation is running; it runs once and is cleared when that
    /// animation ends.
    /// </summary>
    private Action lastCompletion = null;

    private bool isSetuped = false;

    // Start is called before the first frame update
    void Start()
    {
        // The camera transform cached here is replaced by the one passed to setup.
        animator = GetComponent<Animator>();
        cameraTransform = Camera.main.transform;
        collider = GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isRunningIncreasingAnimation == true)
        {
            // The step is proportional to the distance from the starting scale to 2, so growth is
            // linear and takes about 0.7 s; e.g. from 1.6 with 0.02 s frames each step is 0.02 /
            // 0.7 × 0.4 ≈ 0.0114, about 35 frames.
            float k = (Time.deltaTime / 0.7f) * (2.0f - currentFromScale.x);
            increaseMaskSize(k);
            // increaseMaskSize clamps at 2, so this condition is met once the clamp is reached.
            if (maskTransform.localScale.x >= 2f)
            {
                isRunningIncreasingAnimation = false;
                if (lastCompletion != null) {
                    lastCompletion();
                    lastCompletion = null;
                }
            }
        }
    }

    public void changeToSad(bool toSad)
    {
        if (animator.GetBool("isSad") != toSad)
        {
            animator.SetBool("isSad", toSad);
        }
    }

    public void playDeathAnimation(Action completion = null)
    {
        // Ignored while either animation runs, so a pending completion is never replaced.
        if (isRunningIncreasingAnimation || isRunningDeathAnimation) {
            return;
        }
        SoundManager.SharedManager.playDie();
        lastCompletion = completion;
        isRunningDeathAnimation = true;
        // The collider stays off until deathAnimationEnd, so no trigger events arrive during the
        // death animation.
        collider.enabled = false;
        animator.SetBool("isDieing", true);
    }

    public void playIncreaseAnimation(Action completion = null)
    {
        if (isRunningIncreasingAnimation || isRunningDeathAnimation) {
            return;
        }
        lastCompletion = completion;
        // Needs setup first, since maskTransform is read here.
        currentFromScale = maskTransform.localScale;
        isRunningIncreasingAnimation = true;
    }

    public void move(Vector2 direction) {
        if (!isSetuped) {
            return;
        }

        var currentSpeed = speed * (slowingWalls > 0 ? 0.5f : 1f);

        // All five transforms move by the same offset, keeping them aligned with the player; e.g.
        // speed 1.5 at 0.02 s moves 0.03 units.
        transform.Translate(direction * Time.deltaTime * currentSpeed);
        cameraTransform.Translate(direction * Time.deltaTime * currentSpeed);
        backgroundTransform.Translate(direction * Time.deltaTime * currentSpeed);
        maskTransform.Translate(direction * Time.deltaTime * currentSpeed);
        shadowTransform.Translate(direction * Time.deltaTime * currentSpeed);
    }

    /// <summary>
    /// Sets mask and shadow scale directly without the clamping of increaseMaskSize; z scale
    /// becomes 0.
    /// </summary>
    public void changeMaskSize(float newSize) {
        if (!isSetuped) {
            return;
        }

        maskTransform.localScale = new Vector3(newSize, newSize);
        shadowTransform.localScale = new Vector3(newSize, newSize);
    }

    public void increaseMaskSize(float changeSize) {
        if (!isSetuped) {
            return;
        }

        Vector3 scale = maskTransform.localScale;
        scale.x += changeSize;
        scale.y += changeSize;
        // Keeps scale within 0.5 to 2 on both axes; e.g. 1.9 + 0.3 clamps to 2 and 0.6 − 0.3 to
        // 0.5. A negative changeSize shrinks the mask.
        if (scale.x > 2f || scale.y > 2f) {
            scale.x = 2f;
            scale.y = 2f;
        }

        if (scale.x < 0.5f || scale.y < 0.5f) {
            scale.x = 0.5f;
            scale.y = 0.5f;
        }

        maskTransform.localScale = scale;
        shadowTransform.localScale = scale;
    }

    /// <summary>
    /// Stores the transforms that follow the player and enables the methods guarded by isSetuped.
    /// </summary>
    public void setup(Transform backgroundTransform, Transform maskTransform, Transform shadowTransform, Transform cameraTransform) {
        this.backgroundTransform = backgroundTransform;
        this.maskTransform = maskTransform;
        this.shadowTransform = shadowTransform;
        this.cameraTransform = cameraTransform;
        isSetuped = true;
    }

    /// <summary>
    /// Puts the camera at z −10 and the background, mask and shadow at the origin with scale 1.6;
    /// the player's own position, slowingWalls and animation flags are left as they are.
    /// </summary>
    public void resetToDefaultState() {
        if (!isSetuped) {
            return;
        }

        cameraTransform.position = new Vector3(0, 0, -10);
        backgroundTransform.position = Vector3.zero;
        maskTransform.position = Vector3.zero;
        maskTransform.localScale = new Vector3(1.6f, 1.6f);
        shadowTransform.position = Vector3.zero;
        shadowTransform.localScale = new Vector3(1.6f, 1.6f);
    }

    /// <summary>
    /// Called by the death animation's clip event. It clears the death state and runs the stored
    /// completion, then re-enables the collider and resets the animator flag.
    /// </summary>
    void deathAnimationEnd() {
        isRunningDeathAnimation = false;
        if (lastCompletion != null)
            {
                lastCompletion();
                lastCompletion = null;
            }
        collider.enabled = true;
        animator.SetBool("isDieing", false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Handlers receive the player's GameObject first and the other collider's GameObject
        // second.
        triggerEnter(gameObject, other.gameObject);
    }

    void OnTriggerExit2D(Collider2D other)
    {
    	if (triggerExit != null)
        {
            triggerExit(gameObject, other.gameObject);
        }
    }
}
