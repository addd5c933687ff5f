/*
 * Checks the helpers that the game's scripts share: object pooling, cached image loading, list
 * cloning, hex colours, sprite sizing, UI hit tests, child lookup, delayed actions and fades, and
 * reading serialized values. Most tests call World.start, which resets every static field, points
 * the saved prefs at a new empty file and starts the game, so no state carries over from earlier
 * tests. The image cache test needs only World.newProcess, and the pure helpers need no setup at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GameUtils;
using UnityEngine;
using Xunit;

/// <summary>The helpers that the scripts offer (job 19).</summary>
public class HelperTests
{
    /// <summary>
    /// Clone makes a new Item with the same value, so the list clone test can tell copied items
    /// from shared ones.
    /// </summary>
    class Item : ICloneable
    {
        public int value;
        public object Clone() { return new Item { value = value }; }
    }

    [Fact]
    public void thePoolGrowsByTenWhenEmpty()
    {
        World.start();
        var pool = World.game.wallsPool;
        // Twenty-one pulls need three batches of ten, so the pool should hold thirty objects; the
        // true argument counts the inactive ones too.
        for (int i = 0; i < 21; i++) pool.pooledObject();
        Assert.Equal(30, pool.GetComponentsInChildren<ActivatedObjectInsideMask>(true).Length);
    }

    [Fact]
    public void theImageCacheLoadsEachPathOnce()
    {
        // No game is started here, because the cache only needs the host's resources.
        World.newProcess();
        var cache = new ImageCacher();
        var icon = cache.getImageByPath("Images/Balls/Icons/Ball_2");
        // Same proves that the second request returns the stored sprite instead of loading it
        // again.
        Assert.Same(icon, cache.getImageByPath("Images/Balls/Icons/Ball_2"));
        Assert.Equal(0.5f, icon.bounds.size.x);
        // A path with no resource and a null path both give null rather than throwing.
        Assert.Null(cache.getImageByPath("Images/none"));
        Assert.Null(cache.getImageByPath(null));
    }

    [Fact]
    public void cloneCopiesEachItemAndHexToColorReadsRgbAndAlpha()
    {
        IList<Item> list = new List<Item> { new Item { value = 1 } };
        var copy = list.Clone();
        // Changing the copy's item must leave the original at 1, which shows that each item was
        // cloned and not just the list.
        copy[0].value = 2;
        Assert.Equal(1, list[0].value);

        // Six hex digits give the red, green and blue bytes and an alpha of 1: F7 is 247 and 86 is
        // 134, each divided by 255.
        var color = Utils.hexToColor("#F78686");
        Assert.Equal(new[] { 247 / 255f, 134 / 255f, 134 / 255f, 1f }, new[] { color.r, color.g, color.b, color.a });
        // A 0x prefix is accepted too, and with eight digits the last pair, 0x80 or 128, becomes
        // the alpha.
        Assert.Equal(0x80 / 255f, Utils.hexToColor("0x00000080").a);
        // Too short a string and digits that are not hex fail with different exceptions.
        Assert.Throws<ArgumentOutOfRangeException>(() => Utils.hexToColor("#FFF"));
        Assert.Throws<FormatException>(() => Utils.hexToColor("#GG0000"));
    }

    [Fact]
    public void spritesAreStretchedToTheCameraView()
    {
        World.start();
        var sprite = new GameObject("Sprite");
        sprite.AddComponent<SpriteRenderer>().sprite = Host.sprite("Sprite", 2, 4);
        Utils.resizeSpriteToCameraRect(sprite, Camera.main);
        // The x and y scales differ, so the sprite is stretched to fit the view rather than scaled
        // evenly.
        Assert.Equal(2.8125f, sprite.transform.localScale.x, 0.0001f);
        Assert.Equal(2.5f, sprite.transform.localScale.y, 0.0001f);
        var plain = new GameObject("Plain");
        plain.transform.localScale = new Vector3(3, 3, 3);
        // An object without a SpriteRenderer keeps its scale of 3.
        Utils.resizeSpriteToCameraRect(plain, Camera.main);
        Assert.Equal(3f, plain.transform.localScale.x);
    }

    [Fact]
    public void uiHitTestsFindWhatLiesUnderThePointer()
    {
        World.start();
        var sprite = World.game.background.GetComponent<SpriteRenderer>();
        Host.touch(TouchPhase.Began, new Vector2(540, 960));
        Assert.True(Utils.isPointerOverUIButton());
        Assert.True(Utils.isPointerOverUIObject());
        // The background is not counted as under the UI at its own sorting order, but is once its
        // order drops to -1, and a null sprite counts as covered.
        Assert.False(Utils.isSpriteOverUI(sprite));
        sprite.sortingOrder = -1;
        Assert.True(Utils.isSpriteOverUI(sprite));
        Assert.True(Utils.isSpriteOverUI(null));
        // No UI lies at this second point, so even the sprite at order -1 is reported as
        // uncovered.
        Host.touch(TouchPhase.Began, new Vector2(540, 1800));
        Assert.False(Utils.isPointerOverUIButton());
        Assert.False(Utils.isSpriteOverUI(sprite));
    }

    [Fact]
    public void childObjectsAreTheDirectChildrenActiveOrNot()
    {
        World.start();
        var children = Utils.childrenGameObjects(World.menu.newSkinView);
        // The expected names are the direct children in order, including the inactive ones.
        Assert.Equal(new[] { "NewSkinTitle", "RewardSkin", "okSkins" }, children.Select(c => c.name));
    }

    [Fact]
    public void delayedActionsAndFadesRunOverFrames()
    {
        World.start();
        bool done = false;
        World.menu.StartCoroutine(Utils.asyncActionWithDelay(0.5f, () => done = true));
        // Play.wait advances frames, so the action must still be pending at 0.45 s and done by
        // 0.55 s.
        Play.wait(0.45f);
        Assert.False(done);
        Play.wait(0.1f);
        Assert.True(done);

        var group = new GameObject("Fade").AddComponent<CanvasGroup>();
        World.menu.StartCoroutine(Utils.changeActiveWithFadeCanvasGroup(group, 0.5f, true));
        // Straight after a fade in starts, the alpha is still near 0; 0.6 s later it is exactly 1.
        Assert.True(group.alpha < 0.1f);
        Play.wait(0.6f);
        Assert.Equal(1f, group.alpha);
        World.menu.StartCoroutine(Utils.changeActiveWithFadeCanvasGroup(group, 0.5f, false));
        Play.wait(0.6f);
        // Fading out deactivates the object and leaves its alpha at or below 0.
        Assert.False(group.gameObject.activeSelf);
        Assert.True(group.alpha <= 0);
    }

    [Fact]
    public void tryGetValueReadsAValueOrGivesTheDefault()
    {
#pragma warning disable SYSLIB0050
        // This SerializationInfo constructor is marked obsolete as part of formatter-based
        // serialization, hence the suppressed warning.
        var info = new SerializationInfo(typeof(object), new FormatterConverter());
#pragma warning restore SYSLIB0050
        info.AddValue("best", 7);
        Assert.True(info.TryGetValue("best", out int best));
        Assert.Equal(7, best);
        // A missing key gives false and the type's default value, 0.
        Assert.False(info.TryGetValue("none", out int none));
        Assert.Equal(0, none);
    }
}
