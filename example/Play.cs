using System;
using System.Globalization;
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the game and turns typed commands into button presses, touches and frames, printing
/// after each what the player would see.
/// </summary>
public static class Play
{
    static readonly Vector2 centre = new Vector2(540, 960);

    public static void Main()
    {
        start();
        Console.WriteLine(status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine(run(line) ?? status());
        }
    }

    public static void start()
    {
        Scenes.setup();
        SceneManager.LoadScene("Game");
        Host.frame();
    }

    /// <summary>Runs one command; returns an error line, or null when it ran.</summary>
    public static string run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "click":
                var button = SceneManager.GetActiveScene().GetRootGameObjects()
                    .SelectMany(o => o.GetComponentsInChildren<Button>())
                    .FirstOrDefault(b => b.name == words[1] && b.enabled);
                if (button == null) return "no button " + words[1] + " on view";
                return press(button);
            case "cell":
                var cells = Scenes.skins == null ? new SkinCell[0] : Scenes.skins.collectionView.GetComponentsInChildren<SkinCell>();
                int index = int.Parse(words[1]) - 1;
                if (index < 0 || index >= cells.Length || !cells[index].gameObject.activeInHierarchy) return "no cell " + words[1] + " on view";
                return press(cells[index].GetComponent<Button>());
            case "swipe":
                var end = new Vector2(centre.x + float.Parse(words[1], CultureInfo.InvariantCulture), centre.y + float.Parse(words[2], CultureInfo.InvariantCulture));
                Host.touch(TouchPhase.Began, centre);
                Host.frame();
                Host.touch(TouchPhase.Ended, end);
                Host.frame();
                return null;
            case "wait":
                wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return null;
        }
        return "commands: click NAME, cell N, swipe DX DY, wait SECONDS";
    }

    static string press(Button button)
    {
        button.onClick.Invoke();
        Host.frame();
        return null;
    }

    public static void wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++) Host.frame();
    }

    public static string status()
    {
        var menu = Scenes.menu;
        var game = menu.gameManager;
        var music = SoundManager.SharedManager.MusicAudioSources[0];
        var skins = Scenes.skins != null && Scenes.skins.gameObject.activeInHierarchy ? Scenes.skins : null;
        var cells = skins == null ? new SkinCell[0] : skins.collectionView.GetComponentsInChildren<SkinCell>();
        var views = new[] {
            ("menu", menu.menuPanel), ("game", menu.gamePanel), ("settings", menu.settingsAnimator.gameObject),
            ("tutorial", menu.tutorialAnimator.gameObject), ("video offer", menu.videoRewardView.gameObject), ("new skin", menu.newSkinView),
            ("sound on", menu.enableSoundButton.gameObject), ("sound off", menu.disableSoundButton.gameObject)
        }.Where(v => v.Item2.activeInHierarchy).Select(v => v.Item1)
            .Concat(cells.Select((c, i) => "cell " + (i + 1) + (c.price.gameObject.activeSelf ? " price " + c.price.text : " bought") + (c.selected.activeSelf ? " selected" : "")))
            .Concat(new[] { ("short of money", skins != null && skins.littleMoneyAnimation.isPlaying), ("banner", Appodeal.bannerOnView), (music.mute ? "music muted" : "music", music.isPlaying) }
                .Where(v => v.Item2).Select(v => v.Item1));
        var texts = SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(o => o.GetComponentsInChildren<Text>())
            .Where(t => t.name != "Price")
            .Select(t => t.name + "=\"" + t.text + "\"");
        var live = game.containerObjects.GetComponentsInChildren<ActivatedObjectInsideMask>();
        return string.Format(CultureInfo.InvariantCulture, "[{0}] views: {1} | {2} | ball {3} {4} light {5:F2} | fruit {6} enemies {7} walls {8}",
            SceneManager.GetActiveScene().name, string.Join(", ", views), string.Join(" ", texts),
            game.player.GetComponent<SpriteRenderer>().sprite.name, game.player.transform.position, game.mask.transform.localScale.x,
            live.Count(o => o.name.StartsWith("Fruit")), live.Count(o => o is Enemy), live.Count(o => o.name.StartsWith("Wall")));
    }
}
