/*
 * Checks the rules behind the game's larger behaviour: recentring the tiled field, the limits on
 * the light's size, enemy growth over time, when a continue is offered, parsing of the string
 * tables, the language fallback, and the settings panel in the menu. Each test drives the game
 * through World and Play, which advance frames and click buttons by name. Reflection reaches the
 * non-public string parser.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void theFieldRecentresOnAnyEdgeOrCornerTile()
    {
        World.start();
        var field = World.game.field;
        // All nine tiles of the three-by-three grid are tried, and the field is reset before each
        // one.
        for (int row = 0; row < 3; row++)
        {
            for (int col = 0; col < 3; col++)
            {
                field.reset();
                field.centerFieldWithPosition(new Vector2(row, col));
                // Tiles are 5.625 apart in x and 10 in y, so for row 0 and column 2 the field
                // centre becomes (5.625, 10).
                var centre = new Vector3((col - 1) * 5.625f, (1 - row) * 10f);
                Assert.Equal(centre.x, field.fieldBounds.center.x, 0.001f);
                Assert.Equal(centre.y, field.fieldBounds.center.y, 0.001f);
                foreach (var tile in field.GetComponentsInChildren<Background>())
                {
                    var index = tile.name.Split(',');
                    // Each tile is named "row,col" and must sit at the centre plus its own offset;
                    // for tile 0,0 in that case this gives x 0 and y 20.
                    Assert.Equal(centre.x + (int.Parse(index[1]) - 1) * 5.625f, tile.transform.position.x, 0.001f);
                    Assert.Equal(centre.y + (1 - int.Parse(index[0])) * 10f, tile.transform.position.y, 0.001f);
                }
            }
        }
    }

    [Fact]
    public void theLightStaysBetweenHalfAndTwo()
    {
        World.start();
        // Growing or shrinking by 5 is clamped to 2 and 0.5, and the shadow follows the light's
        // scale.
        World.game.player.increaseMaskSize(5);
        Assert.Equal(2f, World.light.localScale.x);
        Assert.Equal(2f, World.game.shadow.transform.localScale.x);
        World.game.player.increaseMaskSize(-5);
        Assert.Equal(0.5f, World.light.localScale.x);
    }

    [Fact]
    public void theEnemyCountGrowsByOneEveryFiveSeconds()
    {
        World.start();
        World.play();
        World.holdStill();
        Play.wait(10);
        // Moving the field queues new objects, and reveal lets the light reach them all.
        World.game.field.fieldDidMove();
        World.reveal(2);
        // Ten seconds are two steps of five, so six enemies are expected on top of the starting
        // count.
        Assert.Equal(6, World.live("Enemy").Length);
    }

    [Fact]
    public void noContinueIsOfferedForARunOfFourSecondsOrLess()
    {
        World.start();
        World.play();
        World.loseAfter(4.5f);
        Assert.True(World.menu.menuPanel.activeSelf);
        // After the loss the menu shows and the video reward view stays hidden, so no continue is
        // offered.
        Assert.False(World.menu.videoRewardView.gameObject.activeSelf);
    }

    [Fact]
    public void stringsSkipCommentsKeepEscapesAndRefuseADuplicateKey()
    {
        World.newProcess();
        var strings = new LocalizationManager();
        var parse = typeof(LocalizationManager).GetMethod("parseTextInsideLangDict", BindingFlags.NonPublic | BindingFlags.Instance);
        // The line that begins with // is skipped, so its key stays undefined, and the escaped \n
        // in the text becomes a real newline.
        parse.Invoke(strings, new object[] { "// \"skipped\" = \"no\";\n\"greeting\" = \"Hi\\nthere\";", "en" });
        strings.changeLangTo("en");
        Assert.Equal("Hi\nthere", strings.getLocalizeStringByKey("greeting"));
        // An undefined key comes back as the key itself.
        Assert.Equal("skipped", strings.getLocalizeStringByKey("skipped"));
        // A second definition of the same key for "en" throws, and reflection wraps that in
        // TargetInvocationException, so the message is read from the inner exception.
        var error = Assert.Throws<TargetInvocationException>(() => parse.Invoke(strings, new object[] { "\"greeting\" = \"again\";", "en" }));
        Assert.Contains("already exist", error.InnerException.Message);
    }

    [Fact]
    public void anUnknownSystemLanguageFallsBackToEnglish()
    {
        // LANG is saved and restored in finally, so that later tests start in English again.
        var lang = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
        try
        {
            World.start();
            Assert.Equal("Best 0", World.menu.bestTitle.text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }

    [Fact]
    public void settingsInTheMenuNeitherPauseNorStartARun()
    {
        World.start();
        Play.run("click settings");
        var at = World.ball;
        Play.wait(0.5f);
        // The ball keeps moving while the settings are open, which shows the game is not paused.
        Assert.NotEqual(at, World.ball);
        Play.run("click closeSettings");
        Assert.True(World.menu.menuPanel.activeSelf);
        // After closing, the menu is still showing and the time label is empty, so no run was
        // started.
        Assert.Equal("", World.game.timeLabel.text);
    }
}
