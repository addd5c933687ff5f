/*
 * Runs one round of a survival game: each frame it moves the player in the swipe direction,
 * shrinks the visibility mask, and ends the round once the mask scale falls to 0.5. Oranges,
 * enemies and walls exist either as live pooled objects inside the mask or as remembered bounds
 * outside it. activateObjects moves them between these two states as the mask moves, and
 * recreateObjects refills the remembered bounds whenever the field reports a move. Trigger
 * callbacks from the player and enemies drive eating, death and the wall slowdown. Callers use
 * reset, startGame, then pause and continueGame, and a loss is reported through loseGameCompletion
 * after the death animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Linq;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Called once per loss with the whole seconds survived, the direction changes and whether a
    /// video-ad continue was used. It is invoked without a null check, so it must be set before a
    /// round can end.
    /// </summary>
    public GameManagerDelegate loseGameCompletion;
    public GameField field;

    /// <summary>
    /// Added in Start rather than assigned in the inspector; its CurrentSwipe drives player
    /// movement every frame.
    /// </summary>
    SwipeManager swipeManager;

    public Player player;
    public GameObject background;
    public GameObject shadow;
    public GameObject mask;
    SpriteMask maskSpriteRenderer;
    public Text timeLabel;
    
    // pools
    public GameObject containerObjects;
    /// <summary>
    /// Live oranges currently inside the mask. An orange is either here or in orangeBounds, never
    /// both, because each move between them removes it from one list and adds it to the other.
    /// </summary>
    List<ActivatedObjectInsideMask> oranges = new List<ActivatedObjectInsideMask>();
    public PoolObjects orangesPool;

    List<ActivatedObjectInsideMask> walls = new List<ActivatedObjectInsideMask>();
    public PoolObjects enemiesPool;

    List<Enemy> enemies = new List<Enemy>();
    public PoolObjects wallsPool;

    /// <summary>
    /// Bounds of objects waiting outside the mask, each turned into a pooled object once it
    /// intersects the mask; wallBounds and enemyBounds follow the same scheme.
    /// </summary>
    List<Bounds> orangeBounds = new List<Bounds>();

    List<Bounds> wallBounds = new List<Bounds>();
    public SpriteRenderer enemyRenderer;
    public SpriteRenderer orangeRenderer;
    public SpriteRenderer wallRenderer;

    List<Bounds> enemyBounds = new List<Bounds>();

    //Tracks
    public List<LineRenderer> tracks ;
    /// <summary>
    /// Corner points of the drawn trail, newest first, capped at 20 by directionChanged;
    /// renderLines adds the live player position in front of them.
    /// </summary>
    List<Vector3> lastTrackPositions = new List<Vector3>();
    
    /// <summary>
    /// Grows only while isActiveGame is true, and it also scales the enemy count in
    /// recreateEnemies.
    /// </summary>
    float timeSurviving = 0f;
    /// <summary>
    /// Incremented in directionChanged, including the call startGame makes for the initial upward
    /// direction.
    /// </summary>
    int countSwipes = 0;
    bool hasShowVideoAd = false; // flag for analytics
    /// <summary>
    /// Gates timing, spawning, enemy movement and mask shrinking in Update; player movement runs
    /// regardless.
    /// </summary>
    bool isActiveGame = false;
    
    /// <summary>
    /// Saved by pause and loseGame so that continueGame resumes in the same direction.
    /// </summary>
    Vector2 lastSwipe;
    
    public Camera camera;
    /// <summary>
    /// swipeManager is created before reset runs, because reset calls setCurrentSwipe on it.
    /// </summary>
    void Start()
    {
        maskSpriteRenderer = mask.GetComponent<SpriteMask>();
        swipeManager = this.gameObject.AddComponent<SwipeManager>();
        GameUtils.Utils.resizeSpriteToCameraRect(background, Camera.main);
        player.setup(background.transform, mask.transform, shadow.transform, camera.transform);
        
        foreach (var line in tracks)
        {
            // Rounds the trail's corners where the direction changes.
            line.numCornerVertices = 5;
        }
        reset();
    }

    /// <summary>
    /// Hooks a newly instantiated player's triggers into this manager and seeds the trail with its
    /// position; it is called after the player object is replaced.
    /// </summary>
    public void updatePlayer()
    {
        player.triggerEnter = triggerEnter;
        player.triggerExit = triggerExit;
        lastTrackPositions.Add(player.transform.position);
        
        player.setup(background.transform, mask.transform, shadow.transform, camera.transform);
    }
    
    /// <summary>
    /// Calls changeRandomPath at once and then every 2 seconds until startGame or continueGame
    /// cancels it, so the player wanders while no round runs.
    /// </summary>
    public void showRandomPath()
    {
        InvokeRepeating("changeRandomPath", 0, 2);
    }
    
    /// <summary>
    /// isActiveGame becomes true only in the increase-animation callback, so no time counts and
    /// nothing spawns until that animation ends.
    /// </summary>
    public void startGame()
    {
        player.slowingWalls = 0;
        hasShowVideoAd = false;
        CancelInvoke("changeRandomPath");
        swipeManager.isActiveGame = true;
        swipeManager.setCurrentSwipe(Vector2.up);
        
        // Records the start point in the trail and counts the initial direction as a swipe.
        directionChanged();
        swipeManager.directionChanged = directionChanged;
        field.fieldDidMove = recreateObjects;
        player.playIncreaseAnimation(() => { isActiveGame = true; recreateObjects(); });
    }
    
    /// <summary>
    /// Returns the player to the origin, hides and forgets every object, cuts the trail down to the
    /// player position and zeroes the counters. Detaching directionChanged and fieldDidMove stops
    /// user swipes from counting and field moves from spawning until startGame or continueGame
    /// attaches them again.
    /// </summary>
    public void reset()
    {
        swipeManager.setCurrentSwipe(Vector2.zero);
        if (player != null)
        {
            player.transform.position = Vector3.zero;
        }
        player.resetToDefaultState();
        
        hideObjects();
        field.reset();
        lastTrackPositions.Clear();        
        if (player != null)
        {
            lastTrackPositions.Add(player.transform.position);
        }
        timeSurviving = 0f;
        countSwipes = 0;
        timeLabel.text = String.Empty;
        swipeManager.directionChanged = null;
        field.fieldDidMove = null;
    }
    
    /// <summary>
    /// With afterVideoAd the round resumes after the increase animation and marks the ad as used,
    /// which MenuManager reads so the video is offered at most once per round. Without it, as when
    /// settings close, play resumes at once and the objects are left as they are.
    /// </summary>
    public void continueGame(bool afterVideoAd=true)
    {
        if (afterVideoAd)
        {
            player.slowingWalls = 0;
            hasShowVideoAd = true;
            player.playIncreaseAnimation(() => { isActiveGame = true; recreateObjects(); });
        }
        else
        {
            isActiveGame = true;
        }
        
        swipeManager.setCurrentSwipe(lastSwipe);
        CancelInvoke("changeRandomPath");
        swipeManager.isActiveGame = true;
        swipeManager.directionChanged = directionChanged;
        field.fieldDidMove = recreateObjects;
    }

    /// <summary>
    /// needHideObjects is false when settings open, so the scene stays visible behind them. The
    /// swipe is stored in lastSwipe before movement is set to zero.
    /// </summary>
    public void pause(bool needHideObjects = true)
    {
        if (needHideObjects)
        {
            hideObjects();
        }
        lastSwipe = swipeManager.CurrentSwipe;
        swipeManager.setCurrentSwipe(Vector2.zero);
        isActiveGame = false;
        swipeManager.isActiveGame = false;
    }

    /// <summary>
    /// Movement, trail drawing and field tracking run even while the round is inactive, which keeps
    /// the random menu path moving.
    /// </summary>
    void Update()
    {
        if (player == null)
        {
            return;
        }
        
        player.move(swipeManager.CurrentSwipe);
        renderLines();
        field.changePositionPlayer(player.transform.position);
        if (!isActiveGame) { return; }
        timeSurviving += Time.deltaTime;
        activateObjects();
        moveEnemies();        
        // The shrink requested per second is 1.5 / 18 ≈ 0.083; an orange requests +0.3, worth
        // about 3.6 seconds of shrinking.
        float maskChangeTime = 18;
        float sizeChange = Time.deltaTime/maskChangeTime * 1.5f;
        player.increaseMaskSize(-sizeChange);
        if (mask.transform.localScale.x <= 0.5f)
        {
            loseGame();
        }
        // The cast truncates, so 7.9 seconds shows as "7".
        timeLabel.text = ((int)timeSurviving).ToString("D");
    }

    /// <summary>
    /// Picks a random direction with both components in [-1, 1]. Calling directionChanged directly
    /// records the turn even though reset detached the swipe hook.
    /// </summary>
    void changeRandomPath()
    {
        swipeManager.setCurrentSwipe(new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
        directionChanged();
    }
    
    /// <summary>
    /// Copies the stored corners and puts the current position first, so each line runs from the
    /// player back through up to 20 earlier turns. Every line in tracks gets the same points.
    /// </summary>
    void renderLines()
    {
        var trackPositions = lastTrackPositions.ToList();
        trackPositions.Insert(0, player.transform.position);
        foreach (var line in tracks)
        {
            line.positionCount = trackPositions.Count;
            line.SetPositions(trackPositions.ToArray());    
        }
    }
    
    void loseGame()
    {
        // Input stops at once but the result is only reported after the death animation, so times
        // are read then; a second hit while it runs starts no second animation and no report.
        lastSwipe = swipeManager.CurrentSwipe;
        swipeManager.setCurrentSwipe(Vector2.zero);
        isActiveGame = false;
        swipeManager.isActiveGame = false;
        player.playDeathAnimation(() => { 
            loseGameCompletion((int)timeSurviving, countSwipes, hasShowVideoAd);
        });
    }
    
    /// <summary>
    /// first is the object that reported the trigger, either the player or one of the live enemies.
    /// Membership in each list is checked by a linear scan.
    /// </summary>
    void triggerEnter(GameObject first, GameObject second)
    {
        if (first == player.gameObject)
        {
            triggerEnterPlayerWithObject(second);
        }
        
        if (enemies.Select(obj => obj.gameObject).Contains(first))
        {
            triggerEnterEnemyWithObject(first.GetComponent<Enemy>(), second);
        }
    }
    
    void triggerExit(GameObject first, GameObject second)
    {
        if (first == player.gameObject)
        {
            triggerExitPlayerWithObject(second);
        }
        
        if (enemies.Select(obj => obj.gameObject).Contains(first))
        {
            triggerExitEnemyWithObject(first.GetComponent<Enemy>(), second);
        }
    }

    /// <summary>
    /// Same wall counting as the player's, applied to the enemy that reported the exit.
    /// </summary>
    void triggerExitEnemyWithObject(Enemy enemy, GameObject obj)
    {
        if (walls.Select(x => x.gameObject).Contains(obj))
        {
            enemy.slowingWalls--;
            if (enemy.slowingWalls < 0)
            {
                enemy.slowingWalls = 0;
            }
        }         
    }
    
    void triggerEnterEnemyWithObject(Enemy enemy, GameObject obj)
    {
        if (walls.Select(x => x.gameObject).Contains(obj))
        {
            enemy.slowingWalls++;
        }  
    }
    
    /// <summary>
    /// Wall contacts are counted rather than flagged, so overlapping walls keep the slowdown until
    /// the last one is left. The counter is clamped at zero when an exit arrives without a matching
    /// enter, for example after startGame zeroed it while the player stood inside a wall.
    /// </summary>
    void triggerExitPlayerWithObject(GameObject obj)
    {
        if (walls.Select(x => x.gameObject).Contains(obj))
        {
            player.slowingWalls--;
            if (player.slowingWalls < 0)
            {
                player.slowingWalls = 0;
            }
        }                
    }
    
    /// <summary>
    /// An eaten orange leaves the live list without going back into orangeBounds, so it does not
    /// reappear until recreateOranges refills the field.
    /// </summary>
    void triggerEnterPlayerWithObject(GameObject obj)
    {
        if (oranges.Select(x => x.gameObject).Contains(obj))
        {
            obj.SetActive(false);
            oranges.Remove(obj.GetComponent<ActivatedObjectInsideMask>());
            player.increaseMaskSize(0.3f);
            SoundManager.SharedManager.playOrangeEat();            
        }

        // Touching any live enemy ends the round.
        if (enemies.Select(x => x.gameObject).Contains(obj))
        {
            loseGame();       
        }
        
        if (walls.Select(x => x.gameObject).Contains(obj))
        {
            player.slowingWalls++;
        }
    }

    /// <summary>
    /// Keeps at most 20 stored corners. When 20 are stored, the oldest one (at the end) is dropped
    /// before the new one goes in at index 0, so the count stays at 20.
    /// </summary>
    void directionChanged()
    {
        countSwipes +=1;
        var position = player.transform.position;
        if (lastTrackPositions.Count >= 20)
        {
            lastTrackPositions.RemoveAt(lastTrackPositions.Count - 1);
        }
        lastTrackPositions.Insert(0, position);
    }
    
    /// <summary>
    /// Each enemy turns its up axis toward the player and steps straight at it, and MoveTowards
    /// never overshoots. Speed halves while the enemy touches any wall, so speed 2 covers 1 unit
    /// per second.
    /// </summary>
    void moveEnemies()
    {
        foreach (var enemy in enemies)
        {
            var direction = player.transform.position - enemy.transform.position;
            var rotation = Quaternion.LookRotation(Vector3.forward, direction);
            enemy.transform.rotation      = rotation;

            var realSpeed = enemy.speed * (enemy.slowingWalls > 0 ? 0.5f : 1f);
            enemy.transform.position = Vector3.MoveTowards(enemy.transform.position, player.transform.position, Time.deltaTime * realSpeed);
        }
    }

    /// <summary>
    /// Each object kind goes through two passes. Live objects whose sprite no longer intersects the
    /// mask are deactivated, parented back and stored as bounds. Stored bounds that now intersect
    /// the mask become pooled objects at the bounds' center. The ii -= 1 after each RemoveAt stops
    /// the loop from skipping the element that shifted into the removed slot.
    /// </summary>
    void activateObjects()
    {
        for (int ii = 0; ii < enemies.Count; ii++)
        {
            var enemy = enemies[ii];
            if (!enemy.spriteRenderer.bounds.Intersects(maskSpriteRenderer.bounds))
            {   
                enemyBounds.Add(enemy.spriteRenderer.bounds);
                enemy.transform.parent = enemiesPool.transform;
                enemy.gameObject.SetActive(false);
                enemies.RemoveAt(ii);
                ii -= 1;
            }
        }

        for (int ii = 0; ii < enemyBounds.Count; ii ++)
        {
            var bounds = enemyBounds[ii];
            if (bounds.Intersects(maskSpriteRenderer.bounds))
            {
                var obj = enemiesPool.pooledObject().GetComponent<Enemy>();
                obj.reset();
                // Only enemies get trigger hooks; orange and wall contacts are reported by the
                // player or enemy that touches them.
                obj.triggerEnter = triggerEnter;
                obj.triggerExit = triggerExit;
                obj.transform.position = bounds.center;
                obj.transform.parent = containerObjects.transform;
                enemies.Add(obj);
                enemyBounds.RemoveAt(ii);
                ii -= 1;
            }
        }
        
        if (enemies.Count > 0)
        {
            SoundManager.SharedManager.playEnemyMove();
        }
        // The player looks sad whenever at least one enemy is live inside the mask.
        player.changeToSad(enemies.Count > 0);
        
        for (int ii = 0; ii < oranges.Count; ii ++)
        {
            var obj = oranges[ii];
            if (!obj.spriteRenderer.bounds.Intersects(maskSpriteRenderer.bounds))
            {   
                orangeBounds.Add(obj.spriteRenderer.bounds);
                obj.transform.parent = orangesPool.transform;
                obj.gameObject.SetActive(false);
                oranges.RemoveAt(ii);
                ii -= 1;
            }
        }
        
        for (int ii = 0; ii < orangeBounds.Count; ii ++)
        {
            var bounds = orangeBounds[ii];
            if (bounds.Intersects(maskSpriteRenderer.bounds))
            {
                var obj = orangesPool.pooledObject().GetComponent<ActivatedObjectInsideMask>();
                obj.reset();
                obj.transform.position = bounds.center;
                obj.transform.parent = containerObjects.transform;
                oranges.Add(obj);
                orangeBounds.RemoveAt(ii);
                ii -= 1;
            }
        }

        for (int ii = 0; ii < walls.Count; ii ++)
        {
            var obj = walls[ii];
            if (!obj.spriteRenderer.bounds.Intersects(maskSpriteRenderer.bounds))
            {   
                wallBounds.Add(obj.spriteRenderer.bounds);
                obj.transform.parent = orangesPool.transform;
                obj.gameObject.SetActive(false);
                walls.RemoveAt(ii);
                ii -= 1;
            }
        }
        
        for (int ii = 0; ii < wallBounds.Count; ii ++)
        {
            var bounds = wallBounds[ii];
            if (bounds.Intersects(maskSpriteRenderer.bounds))
            {
                var obj = wallsPool.pooledObject().GetComponent<ActivatedObjectInsideMask>();
                obj.reset();
                obj.transform.position = bounds.center;
                obj.transform.parent = containerObjects.transform;
                walls.Add(obj);
                wallBounds.RemoveAt(ii);
                ii -= 1;
            }
        }                
    }
    
    /// <summary>
    /// Clears the pending bounds as well as the live objects, so nothing reappears until
    /// recreateObjects runs again.
    /// </summary>
    void hideObjects()
    {
        foreach (var obj in oranges)
        {
            obj.transform.parent = orangesPool.transform;
            obj.gameObject.SetActive(false);
        }
        oranges.Clear();
        orangeBounds.Clear();

        foreach (var enemy in enemies)
        {
            enemy.transform.parent = enemiesPool.transform;
            enemy.gameObject.SetActive(false);
        }                
        enemyBounds.Clear();
        enemies.Clear();

        foreach (var wall in walls)
        {
            wall.transform.parent = wallsPool.transform;
            wall.gameObject.SetActive(false);
        }        
        wallBounds.Clear();
        walls.Clear();                
    }

    /// <summary>
    /// Runs on every field move and after the increase animation. Each kind's pending bounds are
    /// discarded and generated again, so that live plus pending objects reach that kind's target
    /// count.
    /// </summary>
    void recreateObjects()
    {
        recreateEnemies();
        recreateOranges();
        recreateWalls();
    }
    
    void recreateEnemies()
    {
        var fieldBounds = field.fieldBounds;
        // Integer division: at 23 seconds with 2 live enemies, 4 + 23/5 - 2 = 4 + 4 - 2 = 6 new
        // bounds. A count of zero or less creates none.
        int count = 4 + (int)timeSurviving / 5 - enemies.Count;
        enemyBounds.Clear(); 
        for (int ii = 0; ii < count; ii++)
        {
            var position = randomPointInsideBoundsWithMask(fieldBounds, maskSpriteRenderer.bounds, enemyRenderer.bounds.size);
            var bounds = enemyRenderer.bounds;
            bounds.center = position;
            enemyBounds.Add(bounds);
        }
    }

    void recreateOranges()
    {
        var fieldBounds = field.fieldBounds;
        // The target is 12 oranges in total, live ones included.
        int count = 12 - oranges.Count;
        orangeBounds.Clear();
        for (int ii = 0; ii < count; ii++)
        {
            var position = randomPointInsideBoundsWithMask(fieldBounds, maskSpriteRenderer.bounds, orangeRenderer.bounds.size);
            var bounds = orangeRenderer.bounds;
            bounds.center = position;
            orangeBounds.Add(bounds);
        }
    }

    void recreateWalls()
    {
        var fieldBounds = field.fieldBounds;
        // The target is 3 walls in total, live ones included.
        int count = 3 - walls.Count;
        wallBounds.Clear();
        for (int ii = 0; ii < count; ii++)
        {
            var position = randomPointInsideBoundsWithMask(fieldBounds, maskSpriteRenderer.bounds, wallRenderer.bounds.size);
            var bounds = wallRenderer.bounds;
            bounds.center = position;
            wallBounds.Add(bounds);
        }        
    }

    /// <summary>
    /// Samples x and y uniformly in the field rectangle, with z left at 0. It samples again until
    /// an object of sizeObject at that point does not intersect the mask, so objects are placed
    /// outside the mask and become live when the mask reaches them. It returns only if part of the
    /// field lies outside the mask.
    /// </summary>
    Vector3 randomPointInsideBoundsWithMask(Bounds fieldBounds, Bounds maskBounds, Vector3 sizeObject)
    {
        float x = Random.Range(fieldBounds.min.x, fieldBounds.max.x);
        float y = Random.Range(fieldBounds.min.y, fieldBounds.max.y);
        var vector = new Vector3(x, y);
        var boundsObjectPosition = new Bounds(vector, sizeObject);
        while (maskBounds.Intersects(boundsObjectPosition))
        {
            vector.x = Random.Range(fieldBounds.min.x, fieldBounds.max.x);
            vector.y = Random.Range(fieldBounds.min.y, fieldBounds.max.y);
            boundsObjectPosition.center = vector;
        }
        return vector;
    }
}
