using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test a job of ../shared/DESIGN.md, through the scenes and commands of the example.</summary>
public class JobTests
{
    [Fact]
    public void startShowsTheMenuAndWandersTheBall()
    {
        World.start();
        var menu = World.menu;
        Assert.True(menu.menuPanel.activeSelf);
        Assert.Equal("Best 0", menu.bestTitle.text);
        Assert.Equal("0", menu.moneyTitle.text);
        Assert.True(menu.enableSoundButton.gameObject.activeSelf);
        Assert.False(menu.disableSoundButton.gameObject.activeSelf);
        Assert.Equal("Ball_1", menu.currentSkinImage.sprite.name);
        Assert.True(menu.tutorialAnimator.GetBool("showSettings"));
        Assert.True(Appodeal.bannerOnView);
        // The status line starts with the views on show, in this order.
        Assert.StartsWith("[Game] views: menu, tutorial, banner, music |", Play.status());
        Assert.True(Social.localUser.authenticated);
        var start = World.ball;
        Play.wait(1);
        Assert.NotEqual(start, World.ball);
    }

    [Fact]
    public void playGrowsTheLightThenQueuesObjectsOutsideIt()
    {
        World.start();
        World.play();
        Assert.True(World.menu.gamePanel.activeSelf);
        Assert.False(World.menu.menuPanel.activeSelf);
        // The light starts at scale 2, and no objects are live until the reveal.
        Assert.Equal(2f, World.light.localScale.x);
        Assert.Empty(World.live(""));
        var field = World.game.field.fieldBounds;
        World.reveal(2);
        Assert.Equal(12, World.live("Fruit").Length);
        Assert.Equal(4, World.live("Enemy").Length);
        Assert.Equal(3, World.live("Wall").Length);
        Assert.All(World.live(""), o => Assert.True(field.Contains(o.transform.position)));
        Play.wait(1.1f);
        Assert.Equal("1", World.game.timeLabel.text);
    }

    [Fact]
    public void swipesSteerTheBallAndTheTrailKeepsTwentyTurns()
    {
        World.start();
        World.play();
        var swipes = World.game.GetComponent<SwipeManager>();
        Play.run("swipe 300 0");
        Assert.Equal(new Vector2(1, 0), swipes.CurrentSwipe);
        // Even a 20-pixel swipe turns the ball down.
        Play.run("swipe 0 -20");
        Assert.Equal(new Vector2(0, -1), swipes.CurrentSwipe);
        Play.run("swipe 0 200");
        Assert.Equal(new Vector2(0, 1), swipes.CurrentSwipe);
        // With both axes moved, the larger one (y at 860) picks the direction.
        Play.run("swipe 440 860");
        Assert.Equal(new Vector2(0, 1), swipes.CurrentSwipe);
        for (int i = 0; i < 25; i++) Play.run(i % 2 == 0 ? "swipe 100 0" : "swipe 0 100");
        // 25 turns are more than the 20 kept, so the first track holds 21 points.
        Assert.Equal(21, World.game.tracks[0].positionCount);
    }

    [Fact]
    public void theLightShrinksAndEatenFruitGrowsIt()
    {
        World.start();
        World.play();
        Play.wait(1);
        // The light shrinks by 1.5/18 a second: after 1 s, 2 - 0.083 is about 1.917.
        Assert.Equal(2f - 1.5f / 18, World.light.localScale.x, 0.01f);
        World.reveal(1.5f);
        var fruit = World.live("Fruit")[0];
        fruit.transform.position = World.ball;
        Host.frame();
        // Eating hides the fruit, plays the second effect source and leaves the light at 1.8.
        Assert.False(fruit.gameObject.activeSelf);
        Assert.Equal(1.8f, World.light.localScale.x, 0.01f);
        Assert.True(SoundManager.SharedManager.SoundAudioSources[1].isPlaying);
        var eatenAt = fruit.transform.position;
        Play.wait(2);
        World.reveal(2);
        // The eaten fruit's spot is not refilled.
        Assert.DoesNotContain(World.live("Fruit"), o => o.transform.position.Equals(eatenAt));
    }

    [Fact]
    public void aWallHalvesTheSpeedOfTheBallAndOfAnEnemy()
    {
        World.start();
        World.play();
        World.reveal(2);
        var wall = World.live("Wall")[0];
        wall.transform.position = World.ball;
        Host.frame();
        var before = World.ball;
        Host.frame();
        // In a wall the ball moves 1.5/60 a frame, half its normal step.
        Assert.Equal(1.5f / 60, (World.ball - before).magnitude, 0.001f);

        World.holdStill();
        World.reveal(2);
        var enemy = World.live("Enemy")[0];
        wall = World.live("Wall")[0];
        // The other enemies are put on the far side of the ball, away from the wall.
        foreach (var other in World.live("Enemy").Skip(1)) other.transform.position = World.ball + new Vector3(-1.5f, -1.5f);
        wall.transform.position = enemy.transform.position = World.ball + new Vector3(1.5f, 1.5f);
        Host.frame();
        var at = enemy.transform.position;
        Host.frame();
        // An enemy in a wall steps 0.5/60, half of the 1/60 it takes once the wall is moved off.
        Assert.Equal(0.5f / 60, (enemy.transform.position - at).magnitude, 0.001f);
        wall.transform.position = World.ball + new Vector3(-1.5f, 1.5f);
        Host.frame();
        at = enemy.transform.position;
        Host.frame();
        Assert.Equal(1f / 60, (enemy.transform.position - at).magnitude, 0.001f);
    }

    [Fact]
    public void enemiesChaseTheBallAndTheirTouchEndsTheRun()
    {
        World.start();
        World.play();
        World.holdStill();
        World.reveal(2);
        var enemy = World.live("Enemy")[0];
        enemy.transform.position = World.ball + new Vector3(1.5f, 0);
        Host.frame();
        // The enemy closes 1/60 of a unit in one frame.
        Assert.Equal(1.5f - 1f / 60, (World.ball - enemy.transform.position).magnitude, 0.001f);
        enemy.transform.position = World.ball;
        Host.frame();
        Assert.True(World.game.player.GetComponent<Animator>().GetBool("isDieing"));
        // The run ends, but the game panel stays until the death plays out; a second later the
        // menu shows.
        Assert.True(World.menu.gamePanel.activeSelf);
        Play.wait(1);
        Assert.True(World.menu.menuPanel.activeSelf);
        Assert.Equal("2", World.menu.moneyTitle.text);
    }

    [Fact]
    public void theFieldRecentresUnderTheBallAndQueuesNewObjects()
    {
        World.start();
        World.play();
        while (World.ball.y < 5.1f) Host.frame();
        // Passing y 5.1 moves the field's centre up to (0, 10).
        Assert.Equal(new Vector3(0, 10), World.game.field.fieldBounds.center);
        World.reveal(2);
        Assert.Equal(12, World.live("Fruit").Length);
        // New fruit appear above y 12, in the area the field moved into.
        Assert.Contains(World.live("Fruit"), o => o.transform.position.y > 12);
    }

    [Fact]
    public void aLostRunSavesTheBestPaysAndOffersToContinue()
    {
        World.start();
        World.play();
        var printed = World.output(() => World.loseAfter(6));
        Assert.Contains("analytics loseGame: time=6", printed);
        // A first run's 6 beats the best of 0, so it is reported as a new result.
        Assert.Contains("isNewResult=True", printed);
        Assert.Equal(6, User.bestResult);
        Assert.Equal(2f, User.countMoney);
        Assert.True(World.menu.videoRewardView.gameObject.activeSelf);
        Assert.Equal("Time 6", World.menu.videoRewardView.timeTitle.text);
        Assert.Equal("New record!", World.menu.videoRewardView.resultTitle.text);
        Play.run("click close");
        Assert.Contains("leaderboard LEADERBOARD_ID: 6", World.output(() => Play.run("click leaderBoards")));
    }

    [Fact]
    public void theContinueVideoRegrowsTheBallAndDecliningGoesToTheMenu()
    {
        World.start();
        World.play();
        World.loseAfter(5);
        Assert.False(World.menu.gamePanel.activeSelf);
        Play.run("click video");
        Assert.False(World.menu.videoRewardView.gameObject.activeSelf);
        Assert.True(World.menu.gamePanel.activeSelf);
        // Within 0.75 s the regrown light is back at scale 2.
        Play.wait(0.75f);
        Assert.Equal(2f, World.light.localScale.x, 0.01f);
        var printed = World.output(() => World.loseAfter(1));
        // The continued run adds to the earlier 5: 5 + 1 = 6.
        Assert.Contains("time=6", printed);
        // The video was already used for this run, so the second loss goes straight to the menu.
        Assert.Contains("showVideoAd=True", printed);
        Assert.True(World.menu.menuPanel.activeSelf);

        World.play();
        World.loseAfter(5);
        Assert.True(World.menu.videoRewardView.gameObject.activeSelf);
        Play.run("click close");
        Assert.True(World.menu.menuPanel.activeSelf);
        Assert.False(World.menu.videoRewardView.gameObject.activeSelf);
    }

    [Fact]
    public void aRunReachingARewardGrantsAndEquipsItsSkinOnce()
    {
        World.start();
        World.play();
        // Reaching 16 grants Ball_3: it joins the owned ids and is worn from the next frame.
        World.game.loseGameCompletion(16, 1, true);
        Assert.True(World.menu.newSkinView.activeSelf);
        Assert.Equal("Ball_3", World.menu.rewardSkinImage.sprite.name);
        Assert.Equal("Prefabs/Skins/Ball_3", User.currentSkinPrefabPath);
        Assert.Equal("1,3", User.skinsIdsBought);
        Host.frame();
        Assert.Equal("Ball_3", World.game.player.GetComponent<SpriteRenderer>().sprite.name);

        Play.run("click okSkins");
        World.play();
        World.game.loseGameCompletion(17, 1, true);
        // Ball_3 is already owned, so a later reward run shows no new-skin view.
        Assert.False(World.menu.newSkinView.activeSelf);
    }

    [Fact]
    public void settingsPauseARunningGameAndClosingResumesIt()
    {
        World.start();
        World.play();
        World.reveal(2);
        int objects = World.live("").Length;
        Play.run("click settings");
        var at = World.ball;
        Play.wait(1);
        Assert.Equal(at, World.ball);
        Assert.Equal(objects, World.live("").Length);
        Play.run("click closeSettings");
        Assert.True(World.ball.y > at.y);
    }

    [Fact]
    public void theSoundSwitchIsSavedMutesMusicAndSilencesEffects()
    {
        World.start();
        // The sound button is in settings, so it cannot be reached from the menu.
        Assert.Equal("no button sound on view", Play.run("click sound"));
        Play.run("click settings");
        Play.run("click sound");
        Assert.False(User.enableSound);
        Assert.True(SoundManager.SharedManager.MusicAudioSources[0].mute);
        Assert.True(World.menu.disableSoundButton.gameObject.activeSelf);
        Assert.False(World.menu.enableSoundButton.gameObject.activeSelf);
        SoundManager.SharedManager.playDie();
        Assert.False(SoundManager.SharedManager.SoundAudioSources[0].isPlaying);
        Play.run("click sound");
        Assert.False(SoundManager.SharedManager.MusicAudioSources[0].mute);
    }

    [Fact]
    public void helpShowsTheTutorialAndOkHidesItForGood()
    {
        World.start();
        Play.run("click okTutorial");
        Assert.False(World.menu.tutorialAnimator.GetBool("showSettings"));
        Assert.Equal("no button okTutorial on view", Play.run("click okTutorial"));
        Play.run("click settings");
        Play.run("click help");
        Assert.True(World.menu.tutorialAnimator.GetBool("showSettings"));
        World.restart();
        // Help shows the tutorial only until the restart, because the earlier OK still holds.
        Assert.False(World.menu.tutorialAnimator.GetBool("showSettings"));
    }

    [Fact]
    public void noAdsIsBoughtOnlyWhenTheStoreAnswersPaid()
    {
        World.start();
        Play.run("click settings");
        // The store declines by default, so no purchase is reported.
        Assert.DoesNotContain("buyPurchase", World.output(() => Play.run("click noAds")));
        Assert.False(User.noAds);
        Assert.True(Appodeal.bannerOnView);
        UnityPurchasing.answerPaid = true;
        Assert.Contains("analytics buyPurchase: productId=" + ShopManager.nonConsumableIds[NonConsumablePurchase.noAds], World.output(() => Play.run("click noAds")));
        Assert.True(User.noAds);
        Assert.False(Appodeal.bannerOnView);
        // A bought no-ads hides the banner and disables its button.
        Assert.False(World.menu.noAdsButton.enabled);
    }

    [Fact]
    public void restoringReadsOwnershipBackFromTheStore()
    {
        World.start();
        Play.run("click settings");
        Play.run("click restorePurchases");
        Assert.False(User.noAds);
        UnityPurchasing.answerPaid = true;
        Play.run("click noAds");
        // The local flag is cleared so that only the restore can set it back.
        User.noAds = false;
        Play.run("click restorePurchases");
        Assert.True(User.noAds);
        Assert.False(Appodeal.bannerOnView);
    }

    [Fact]
    public void leaderboardsSignInWhenNeededThenShowOneOrAll()
    {
        // A new process starts signed out, so showing a board signs in first.
        World.newProcess();
        Assert.False(Social.localUser.authenticated);
        Assert.Contains("leaderboard LEADERBOARD_ID", World.output(() => SocialStatisticManager.SharedManager.showLeaderboard("LEADERBOARD_ID")));
        Assert.True(Social.localUser.authenticated);
        SocialStatisticManager.SharedManager.reportScore(9, "other");
        // Showing all boards prints every board reported to, not just the default one.
        Assert.Contains("leaderboard other: 9", World.output(() => SocialStatisticManager.SharedManager.showLeaderboards()));
    }

    [Fact]
    public void skinsAreBoughtWithCoinsSelectedAndWornBackInTheGame()
    {
        World.start(() => User.countMoney = 20);
        Play.run("click skins");
        Assert.Equal("Skins", SceneManager.GetActiveScene().name);
        var cells = Scenes.skins.collectionView.GetComponentsInChildren<SkinCell>();
        Assert.Equal(4, cells.Length);
        Assert.False(cells[0].price.gameObject.activeSelf);
        Assert.True(cells[0].selected.activeSelf);
        Assert.Equal("30", cells[2].price.text);
        // Cell numbers start at 1: cell 3 is cells[2], priced 30, which 20 coins cannot pay, so
        // the money stays.
        Play.run("cell 3");
        Assert.True(Scenes.skins.littleMoneyAnimation.isPlaying);
        Assert.Equal("20", Scenes.skins.moneyTitle.text);
        Play.run("cell 2");
        Assert.Equal("10", Scenes.skins.moneyTitle.text);
        Assert.True(cells[1].selected.activeSelf);
        Assert.False(cells[1].price.gameObject.activeSelf);
        Play.run("cell 1");
        Assert.True(cells[0].selected.activeSelf);
        Play.run("cell 2");
        // Selecting an owned skin again costs nothing.
        Assert.Equal("10", Scenes.skins.moneyTitle.text);
        Play.run("click back");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal("Ball_2", World.game.player.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Ball_2", World.menu.currentSkinImage.sprite.name);
    }

    [Fact]
    public void labelsFollowTheSystemLanguageAndAChangeIsRemembered()
    {
        var lang = System.Environment.GetEnvironmentVariable("LANG");
        // The system language is read from LANG, and the old value is put back in finally so other
        // tests are unaffected.
        System.Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
        try
        {
            World.start();
            var play = World.menu.menuPanel.GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == "playLabel");
            Assert.Equal("Рекорд 0", World.menu.bestTitle.text);
            Assert.Equal("Играть", play.text);
            var prefixed = new GameObject("prefixed");
            // The object is built inactive so the prefix is set before activation runs its
            // scripts.
            prefixed.SetActive(false);
            prefixed.transform.parent = World.menu.menuPanel.transform;
            prefixed.AddComponent<UnityEngine.UI.Text>().text = "play";
            prefixed.AddComponent<LocalizableText>().prefix = "> ";
            prefixed.SetActive(true);
            Host.frame();
            Assert.Equal("> Играть", prefixed.GetComponent<UnityEngine.UI.Text>().text);
            LocalizationManager.SharedManager.changeLangTo("en");
            Assert.Equal("Play", play.text);
            Assert.Equal("> Play", prefixed.GetComponent<UnityEngine.UI.Text>().text);
            // An unknown key comes back as itself.
            Assert.Equal("no_such_key", LocalizationManager.SharedManager.getLocalizeStringByKey("no_such_key"));
            World.restart();
            // After the restart the change to English wins over LANG.
            Assert.Equal("Best 0", World.menu.bestTitle.text);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("LANG", lang);
        }
    }

    [Fact]
    public void theInterstitialMutesTheGameWhileOnViewUnlessNoAds()
    {
        World.start();
        AdManager.SharedManager.showInterstitial();
        Assert.True(Appodeal.interstitialOnView);
        // Sound is muted while the interstitial shows; the ad closes the next frame and sound
        // returns.
        Assert.True(SoundManager.SharedManager.Muted);
        Host.frame();
        Assert.False(Appodeal.interstitialOnView);
        Assert.False(SoundManager.SharedManager.Muted);

        Play.run("click settings");
        Play.run("click sound");
        AdManager.SharedManager.showInterstitial();
        Host.frame();
        // If the user turned sound off, it stays muted after the ad.
        Assert.True(SoundManager.SharedManager.Muted);

        User.noAds = true;
        AdManager.SharedManager.showInterstitial();
        // With no-ads bought, no interstitial is shown.
        Assert.False(Appodeal.interstitialOnView);
    }

    [Fact]
    public void progressSurvivesARestart()
    {
        World.start();
        Play.run("click okTutorial");
        Play.run("click settings");
        Play.run("click sound");
        UnityPurchasing.answerPaid = true;
        Play.run("click noAds");
        World.play();
        World.game.loseGameCompletion(16, 1, true);
        LocalizationManager.SharedManager.changeLangTo("ru");
        World.restart();
        // Best, coins, sound switch, skin, tutorial, no-ads and the change to Russian all come
        // back after the restart.
        Assert.Equal("Рекорд 16", World.menu.bestTitle.text);
        Assert.Equal("2", World.menu.moneyTitle.text);
        Assert.True(World.menu.disableSoundButton.gameObject.activeSelf);
        Assert.Equal("Ball_3", World.menu.currentSkinImage.sprite.name);
        Assert.False(World.menu.tutorialAnimator.GetBool("showSettings"));
        Assert.False(Appodeal.bannerOnView);
    }
}
