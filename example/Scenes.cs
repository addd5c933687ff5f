using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part that the engine's editor would hold: the scenes "Game" and "Skins" and the
/// prefabs that the scripts load by path, built in code with blank art.
/// </summary>
public static class Scenes
{
    public static MenuManager menu;
    public static SkinsManager skins;

    public static void setup()
    {
        Screen.SetResolution(1080, 1920, true);
        Host.addPrefab("Prefabs/SoundManager", soundManagerPrefab());
        foreach (var skin in SkinsConfig.SharedConfig.skins)
            Host.addPrefab(skin.pathPrefab, playerPrefab(skin));
        Host.addScene("Game", 0, buildGame);
        Host.addScene("Skins", 1, buildSkins);
    }

    static GameObject soundManagerPrefab()
    {
        var prefab = Host.prefab("SoundManager");
        var manager = prefab.AddComponent<SoundManager>();
        manager.SoundAudioSources = new[] { audio(prefab, "die", 1f), audio(prefab, "fruit", 0.3f), audio(prefab, "enemy", 0.5f) };
        manager.MusicAudioSources = new[] { audio(prefab, "music", 60f) };
        return prefab;
    }

    static AudioSource audio(GameObject owner, string name, float seconds)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        return source;
    }

    static GameObject playerPrefab(Skin skin)
    {
        var prefab = Host.prefab(skin.pathPrefab);
        prefab.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(skin.pathImage);
        prefab.AddComponent<Collider2D>();
        prefab.AddComponent<Animator>().addClipEvent("isDieing", 1f, "deathAnimationEnd");
        prefab.AddComponent<Player>();
        return prefab;
    }

    static T objectPrefab<T>(string name, float width, float height) where T : ActivatedObjectInsideMask
    {
        var prefab = Host.prefab(name);
        var renderer = prefab.AddComponent<SpriteRenderer>();
        renderer.sprite = Host.sprite(name, width, height);
        prefab.AddComponent<Collider2D>();
        var result = prefab.AddComponent<T>();
        result.spriteRenderer = renderer;
        return result;
    }

    static PoolObjects pool(string name, GameObject prefab)
    {
        var result = new GameObject(name).AddComponent<PoolObjects>();
        result.prefabObject = prefab;
        return result;
    }

    static GameObject child(string name, GameObject parent, bool active = true)
    {
        var result = new GameObject(name);
        result.transform.parent = parent.transform;
        result.SetActive(active);
        return result;
    }

    static Text text(string name, GameObject parent, string key = null)
    {
        var result = child(name, parent).AddComponent<Text>();
        if (key != null) result.gameObject.AddComponent<LocalizableText>().key = key;
        return result;
    }

    static Button button(string name, GameObject parent, Object target, string method, float x, float y, string key = null)
    {
        var result = child(name, parent).AddComponent<Button>();
        result.onClick.addPersistentListener(target, method);
        var rect = result.gameObject.AddComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(key == "play" ? 400 : 160, 120);
        if (key != null) text(name + "Label", result.gameObject, key);
        return result;
    }

    static GameObject cameraAndEventSystem()
    {
        var result = new GameObject("Main Camera");
        result.AddComponent<Camera>().orthographicSize = 5;
        result.transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        return result;
    }

    static void buildGame()
    {
        var cameraObject = cameraAndEventSystem();
        var background = new GameObject("Background");
        background.AddComponent<SpriteRenderer>().sprite = Host.sprite("Background", 1, 1);
        var shadow = new GameObject("Shadow");
        var mask = new GameObject("Mask");
        mask.AddComponent<SpriteMask>().sprite = Host.sprite("Mask", 2, 2);

        var tile = Host.prefab("Tile");
        var tileRenderer = tile.AddComponent<SpriteRenderer>();
        tileRenderer.sprite = Host.sprite("Tile", 1, 1);
        tile.AddComponent<Background>().spriteRenderer = tileRenderer;
        var field = new GameObject("GameField").AddComponent<GameField>();
        field.bgPrefab = tile;

        var fruit = objectPrefab<ActivatedObjectInsideMask>("Fruit", 0.4f, 0.4f);
        var enemy = objectPrefab<Enemy>("Enemy", 0.5f, 0.5f);
        var wall = objectPrefab<ActivatedObjectInsideMask>("Wall", 1.5f, 0.3f);

        var game = new GameObject("GameManager").AddComponent<GameManager>();
        game.field = field;
        game.background = background;
        game.shadow = shadow;
        game.mask = mask;
        game.camera = cameraObject.GetComponent<Camera>();
        game.containerObjects = new GameObject("Objects");
        game.orangesPool = pool("FruitPool", fruit.gameObject);
        game.enemiesPool = pool("EnemyPool", enemy.gameObject);
        game.wallsPool = pool("WallPool", wall.gameObject);
        game.orangeRenderer = fruit.spriteRenderer;
        game.enemyRenderer = enemy.spriteRenderer;
        game.wallRenderer = wall.spriteRenderer;
        game.tracks = new List<LineRenderer> { new GameObject("Track").AddComponent<LineRenderer>() };

        menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        menu.gameManager = game;
        menu.background = background;
        var canvas = new GameObject("Canvas");

        menu.menuPanel = child("Menu", canvas);
        menu.bestTitle = text("Best", menu.menuPanel);
        menu.moneyTitle = text("Money", menu.menuPanel);
        menu.currentSkinImage = child("SkinIcon", menu.menuPanel).AddComponent<Image>();
        button("play", menu.menuPanel, menu, "playClick", 540, 960, "play");
        button("settings", menu.menuPanel, menu, "settingsClick", 980, 1820);
        button("skins", menu.menuPanel, menu, "skinsClick", 540, 400);
        button("leaderBoards", menu.menuPanel, menu, "leaderBoardsClick", 200, 400);

        menu.gamePanel = child("GamePanel", canvas);
        game.timeLabel = text("Time", menu.gamePanel);
        button("settings", menu.gamePanel, menu, "settingsClick", 980, 1820);

        var settings = child("Settings", canvas);
        menu.settingsAnimator = settings.AddComponent<Animator>();
        menu.settingsAnimator.keepActiveWhile("showSettings");
        button("closeSettings", settings, menu, "closeSettingsClick", 100, 1820);
        menu.enableSoundButton = button("sound", settings, menu, "soundClick", 540, 1600);
        menu.disableSoundButton = button("sound", settings, menu, "soundClick", 540, 1600);
        button("help", settings, menu, "helpClick", 540, 1450);
        menu.noAdsButton = button("noAds", settings, menu, "noAdsClick", 540, 1300);
        button("restorePurchases", settings, menu, "restorePurchasesClick", 540, 1150);

        var tutorial = child("Tutorial", canvas);
        menu.tutorialAnimator = tutorial.AddComponent<Animator>();
        menu.tutorialAnimator.keepActiveWhile("showSettings");
        text("TutorialText", tutorial, "tutorial");
        button("okTutorial", tutorial, menu, "okTutorialClick", 540, 300, "ok");

        var videoView = child("VideoReward", canvas, false);
        menu.videoRewardView = videoView.AddComponent<VideoRewardView>();
        menu.videoRewardView.timeTitle = text("RunTime", videoView);
        menu.videoRewardView.resultTitle = text("Result", videoView);
        button("video", videoView, menu.videoRewardView, "videoClick", 540, 700, "continue");
        button("close", videoView, menu.videoRewardView, "closeClick", 540, 550, "close");

        menu.newSkinView = child("NewSkin", canvas, false);
        text("NewSkinTitle", menu.newSkinView, "new_skin");
        menu.rewardSkinImage = child("RewardSkin", menu.newSkinView).AddComponent<Image>();
        button("okSkins", menu.newSkinView, menu, "okSkinsClick", 540, 250, "ok");

        menu.moneyIncreaseAnimation = child("MoneyIncrease", canvas, false).AddComponent<Animation>();
    }

    static void buildSkins()
    {
        cameraAndEventSystem();
        skins = new GameObject("SkinsManager").AddComponent<SkinsManager>();
        var canvas = new GameObject("Canvas");
        skins.moneyTitle = text("Money", canvas);
        text("Title", canvas, "skins");
        skins.collectionView = child("Collection", canvas);
        skins.littleMoneyAnimation = child("LittleMoney", canvas).AddComponent<Animation>();
        skins.littleMoneyAnimation.clip = new AnimationClip { name = "littleMoney", length = 0.5f };
        button("back", canvas, skins, "backClick", 100, 1820, "back");

        var cell = Host.prefab("Cell");
        var skinCell = cell.AddComponent<SkinCell>();
        cell.AddComponent<Button>().onClick.addPersistentListener(skinCell, "clickCell");
        skinCell.image = prefabChild("Image", cell).AddComponent<Image>();
        skinCell.selected = prefabChild("Selected", cell);
        skinCell.price = prefabChild("Price", cell).AddComponent<Text>();
        skins.cellPrefab = cell;
    }

    static GameObject prefabChild(string name, GameObject parent)
    {
        var result = Host.prefab(name);
        result.transform.parent = parent.transform;
        return result;
    }
}
