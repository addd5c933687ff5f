/*
 * Drives the menu and the flow around each round: it wires up GameManager at startup, starts a
 * round on play, and receives every loss through loseGameCompletion. A loss updates the best
 * result, adds 2 money, reports analytics and the leaderboard score, then either offers the
 * video-reward view or goes straight back to the menu. Going back to the menu resets the game,
 * restarts the random path and may grant one unlocked skin, which replaces the player object.
 * isActiveGame tracks whether a round is running, so the settings panel pauses and resumes only
 * then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public GameManager gameManager;

    public Button noAdsButton;

    public Button disableSoundButton;
    public Button enableSoundButton;

    public Image currentSkinImage;

    public Animator settingsAnimator;

    public Text bestTitle;
    public Text moneyTitle;

    public GameObject menuPanel;
    public GameObject gamePanel;

    public VideoRewardView videoRewardView;
    
    public GameObject background;

    public Animator tutorialAnimator;

    public GameObject newSkinView;
    List<int> skinIds;
    public Image rewardSkinImage;

    public Animation moneyIncreaseAnimation;
    /// <summary>
    /// Seconds from the latest loss, kept so the skin reward can still be checked after the video
    /// view closes.
    /// </summary>
    int lastTime;
    bool isActiveGame;
    void Start()
    {
        // for better fps.
        Application.targetFrameRate = 60;
        
        // debug mod for google play
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        // firstAuthSocial is static, so it outlives this component and sign-in is attempted only
        // once per run of the app.
        if (!firstAuthSocial)
        {
            firstAuthSocial = true;
            SocialStatisticManager.SharedManager.auth(null);
        }
        
        // setup
        var val = ShopManager.SharedManager.isSetuped;
        val = SoundManager.SharedManager.Muted;
        gameManager.loseGameCompletion = loseGame;
        updateView();
        // The menu starts with the player wandering on a random path.
        gameManager.showRandomPath();
        changeVisibleToStartGame(false);

        SoundManager.SharedManager.Muted = !User.enableSound;
        AdManager.SharedManager.showBanner();
        videoRewardView.closeViewDelegate = closeVideoRewardView;
        showTutorialIfNeed();
    }

    void OnEnable()
    {
        // Ids are stored as one comma-separated string, so "2,5" becomes [2, 5].
        skinIds = User.skinsIdsBought.Split(',').Select(int.Parse).ToList();
        // The player object is rebuilt from the stored skin path each time this component is
        // enabled.
        loadPlayerPrefab();
        updateView();
    }

    public void helpClick()
    {
        tutorialAnimator.SetBool("showSettings", true);
    }
    
    public void okTutorialClick()
    {
        User.didShowTutorial = true;
        tutorialAnimator.SetBool("showSettings", false);
    }
    
    public void okSkinsClick()
    {
        newSkinView.SetActive(false);
    }
    
    public void noAdsClick()
    {
        // The error flags are not inspected; the result is read back from User.noAds instead.
        ShopManager.SharedManager.BuyNonConsumable(NonConsumablePurchase.noAds, (existBuyErr, existServErr) =>
        {
            updateView();
            if (User.noAds)
            {
                AdManager.SharedManager.hideBanner();
            }
        });
    }

    public void leaderBoardsClick()
    {
        SocialStatisticManager.SharedManager.showLeaderboard("LEADERBOARD_ID");
    }

    public void soundClick()
    {
        User.enableSound = !User.enableSound;
        SoundManager.SharedManager.Muted = !User.enableSound;
        updateView();
    }
    
    /// <summary>
    /// Pauses without hiding objects so the round stays visible behind the panel;
    /// closeSettingsClick resumes it without the increase animation.
    /// </summary>
    public void settingsClick()
    {
        settingsAnimator.SetBool("showSettings", true);
        if (isActiveGame)
        {
            gameManager.pause(false);
        }
    }

    public void closeSettingsClick()
    {
        settingsAnimator.SetBool("showSettings", false);
        if (isActiveGame)
        {
            gameManager.continueGame(false);
        }
    }

    public void restorePurchasesClick()
    {
        ShopManager.SharedManager.RestorePurchases();
        // The no-ads state is taken from whether the store product holds a transaction id right
        // after the restore call.
        var product = ShopManager.m_StoreController.products.WithID(ShopManager.nonConsumableIds[NonConsumablePurchase.noAds]);
        User.noAds = product.transactionID != null;
        updateView();
        if (User.noAds)
        {
            AdManager.SharedManager.hideBanner();
        }
    }
    
    public void skinsClick()
    {
        string nameScene = "Skins";
        // A buildIndex of -1 is taken to mean the scene is not loaded yet, so it is loaded first
        // and switched to in the callback.
        if (SceneManager.GetSceneByName(nameScene).buildIndex != -1)
        {
            GameUtils.Utils.changeActiveSceneToSceneWithName(nameScene, true, true);
        }
        else
        {
            StartCoroutine(GameUtils.Utils.loadScene(nameScene, true, () =>
            {
                GameUtils.Utils.changeActiveSceneToSceneWithName(nameScene, true, true);
            }, null));            
        }
    }

    public void playClick()
    {
        gameManager.startGame();
        changeVisibleToStartGame(true);
        isActiveGame = true;
    }

    /// <summary>
    /// A watched video resumes the same round with the increase animation; a declined one ends the
    /// round and goes back to the menu.
    /// </summary>
    void closeVideoRewardView(bool isShownVideo)
    {
        if (isShownVideo)
        {
            gamePanel.SetActive(true);
            gameManager.continueGame(true);
            isActiveGame = true;
        }
        else
        {
            updateMenuAfterLoseGame();
        }
        videoRewardView.gameObject.SetActive(false);
    }

    void loseGame(int time, int countSwipes, bool showVideoAd)
    {
        int best = User.bestResult;
        bool isNewResult = false;
        
        if (time > best)
        {
            isNewResult = true;
            User.bestResult = time;
        }

        lastTime = time;
        moneyIncreaseAnimation.gameObject.SetActive(true);
        moneyIncreaseAnimation.Play();
        User.countMoney += 2;
        
        // The video is offered only if none was used this round and more than 4 seconds were
        // survived: 5 seconds offers it, 4 does not.
        bool needShowVideo = !showVideoAd && time > 4;
        
        AnalyticsManager.SharedManager.didLoseGame(time, countSwipes, showVideoAd, isNewResult);
        SocialStatisticManager.SharedManager.reportScore(time, "LEADERBOARD_ID");

        // pause hides all objects, and isActiveGame is cleared so the settings panel no longer
        // pauses or resumes the game.
        gameManager.pause();
        isActiveGame = false;
        if (needShowVideo)
        {
            gamePanel.SetActive(false);
            videoRewardView.gameObject.SetActive(true);
            videoRewardView.reset(time, isNewResult, User.bestResult);
        }
        else
        {
            updateMenuAfterLoseGame();
        }
    }

    void updateMenuAfterLoseGame()
    {
        gameManager.reset();
        gameManager.showRandomPath();
        updateView();
        
        changeVisibleToStartGame(false);        
        // Uses lastTime because this also runs after the video view closes, when the loss time is
        // not passed in.
        showNewSkinViewIfNeed(lastTime);
    }

    void changeVisibleToStartGame(bool start)
    {
        menuPanel.SetActive(!start);
        gamePanel.SetActive(start);

        var color = GameUtils.Utils.hexToColor("#141021FF");
        background.GetComponent<SpriteRenderer>().color = color;        
    }
    
    /// <summary>
    /// Instantiates the new skin first, places it where the old player was (the origin if there was
    /// none) and destroys the old one. updatePlayer then connects triggers and the trail to the new
    /// player.
    /// </summary>
    void loadPlayerPrefab()
    {
        var player = Instantiate(Resources.Load(User.currentSkinPrefabPath, typeof(GameObject))) as GameObject;
        var position = Vector3.zero;
        if (gameManager.player != null)
        {
            position = gameManager.player.transform.position;
            Destroy(gameManager.player.gameObject);
            gameManager.player = null;
        }
        player.transform.position = position;
        gameManager.player = player.GetComponent<Player>();
        player.name = "Player";
        gameManager.updatePlayer();
    }
    void updateView()
    {
        var money = User.countMoney;
        var best = User.bestResult;
        var noAds = User.noAds;
        bestTitle.text = LocalizationManager.SharedManager.getLocalizeStringByKey("best") + " " + best.ToString("D");
        // N0 adds group separators, so 12345 shows as "12,345" in an English culture.
        moneyTitle.text = money.ToString("N0");
        
        noAdsButton.enabled = !noAds;
        
        enableSoundButton.gameObject.SetActive(User.enableSound);
        disableSoundButton.gameObject.SetActive(!User.enableSound);
        
        currentSkinImage.sprite = ImageCacher.sharedManager.getImageByPath(User.currentSkinImagePath);
    }

    /// <summary>
    /// Find returns the first reward in list order whose time has been reached and whose skin is
    /// not owned, so at most one skin is granted per loss. With rewards at 10 and 30 seconds, a
    /// 35-second loss grants only the one listed first. The granted skin becomes current and the
    /// player object is replaced.
    /// </summary>
    void showNewSkinViewIfNeed(int time)
    {
        SkinReward reward = SkinsConfig.SharedConfig.rewards.Find((obj) => {
            return time >= obj.time && skinIds.Contains(obj.id) == false;
        });
        if (reward != null)
        {
            Skin skin = SkinsConfig.SharedConfig.skins.Find((obj) => { return obj.id == reward.id;});
            skinIds.Add(reward.id);
            User.skinsIdsBought = String.Join(",", skinIds.Select(x => x.ToString()).ToArray());
                
            newSkinView.SetActive(true);
            rewardSkinImage.sprite = ImageCacher.sharedManager.getImageByPath(skin.pathImage);
            User.currentSkinImagePath = skin.pathImage;
            User.currentSkinPrefabPath = skin.pathPrefab;
            updateView();
            loadPlayerPrefab();
        }
    }

    void showTutorialIfNeed()
    {
        if (User.didShowTutorial == false)
        {
            tutorialAnimator.SetBool("showSettings", true);
        }
    }
    
    public static bool firstAuthSocial = false;
}
