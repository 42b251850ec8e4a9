/*
 * Plays a picture puzzle whose tiles are swapped into their slots, driving it by text commands
 * sent to a Host and reading each resulting screen back from the output. Each test has its own
 * prefs file, so saved values carry over only within one test. Building a second Host on the same
 * path acts as a restart that sees what was saved. Play opens level 1, Solve drags every piece
 * home, and Shown reads the visible panel names from the last output line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]   // the game and the stand-ins share statics

/// <summary>
/// Each test starts the game as host/ builds it, in a fresh world with empty prefs, and plays it
/// through the host's commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// A fresh file name for each test instance; xUnit builds a new instance for every test, so no
    /// test reads another's saved progress.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    readonly Host host;

    public GameTests() {
        host = new Host(prefs);
    }

    GameObject Slot(int slot) => host.game.allPieces[slot];

    /// <summary>
    /// Takes the last line starting with "shown: ", drops that 7-character prefix and splits on ",
    /// ", so "shown: GDPR, home" gives [GDPR, home]; Last throws if the output has no such line.
    /// </summary>
    static string[] Shown(string output) => output.Split('\n').Last(l => l.StartsWith("shown: ")).Substring(7).Split(", ");

    string Play() {
        // The list is opened for size 3 first, so level 1 is laid as nine tiles.
        host.Run("levels 3");
        return host.Run("level 1");
    }

    string Solve() {  // drags each piece into its slot; the last drag wins
        string output = "";
        for (int i = 0; i < 9; i++) {
            // A drag swaps two slots, so after step i slots 0 to i hold pieces 1 to i+1 and later
            // steps never disturb them; pieces already in place are skipped, and if none move the
            // result is empty.
            int at = host.game.allPieces.FindIndex(p => p.name == (i + 1).ToString());
            if (at != i) output = host.Run("drag " + at + " " + i);
        }
        return output;
    }

    // What a player does, one button or key at a time

    [Fact]
    public void StartShowsConsentOnTheFirstStartOnlyAndRequestsAds() {
        // Consent shows only on the first start over a prefs file, even though it was never
        // answered; the second Host on the same path starts with home alone.
        Assert.Equal(new[] { "GDPR", "home" }, Shown(host.started));
        Assert.Contains("ads: banner loaded\nads: banner hidden\nads: interstitial loaded\n", host.started);
        Assert.Equal(new Vector3(0, 193.77f, 0), host.game.buttons.transform.position);
        Assert.Equal(new[] { "home" }, Shown(new Host(prefs).started));
    }

    [Fact]
    public void ConsentIsSavedAndDeclinedMeansNonPersonalisedRequests() {
        Assert.Equal(new[] { "home" }, Shown(host.Run("consent 1")));
        Assert.DoesNotContain("npa", host.started);
        // After "consent 1" is saved, the restarted Host requests ads with npa=1, while "consent
        // 0" on a separate file gives requests without it.
        Assert.Contains("ads: interstitial loaded, npa=1", new Host(prefs).started);
        new Host(prefs + "0").Run("consent 0");
        Assert.DoesNotContain("npa", new Host(prefs + "0").started);
    }

    [Fact]
    public void LevelListHoldsEveryLevelWithItsThumbnailAndTheCompletion() {
        string screen = host.Run("levels 3");
        Assert.Contains("levels", Shown(screen));
        Assert.Contains("Completion: 0%\nchecked: \n", screen);
        for (int k = 1; k <= 100; k++) {
            // For each of the 100 levels, entry k-1 of the list holds as its first child a
            // RawImage whose texture is named k.
            Assert.Equal(k.ToString(), host.game.levelsTransform.GetChild(k - 1).GetChild(0).GetComponent<RawImage>().texture.name);
        }
    }

    [Fact]
    public void EscapeGoesBackHome() {
        host.Run("levels 3");
        Assert.Equal(new[] { "GDPR", "home" }, Shown(host.Run("escape")));
    }

    [Fact]
    public void PlayLaysTheTilesInTheSlots() {
        Assert.Contains("game", Shown(Play()));
        // Sorting the names proves the tiles are exactly 1 to 9, whatever order they were laid in.
        Assert.Equal("123456789", string.Concat(host.game.allPieces.Select(p => p.name).OrderBy(n => n)));
        Assert.Equal(new Vector3(-140, -114.5f, 0), Slot(0).transform.position);
        Assert.Equal(new Vector3(140, 71.5f, 0), Slot(8).transform.position);
        Assert.Equal("1", host.game.resultIg.texture.name);
    }

    [Fact]
    public void DragSwapsTwoPieces() {
        Play();
        GameObject a = Slot(0), b = Slot(1);
        Vector3 slotA = a.transform.position, slotB = b.transform.position;
        host.Run("drag 0 1");
        // Both the list entries and the positions swap: each piece takes the other's slot.
        Assert.Same(b, Slot(0));
        Assert.Same(a, Slot(1));
        Assert.Equal(slotA, b.transform.position);
        Assert.Equal(slotB, a.transform.position);
    }

    [Fact]
    public void WinIsSavedAndShowsTheWinPanelAndTheNextPicture() {
        Play();
        string output = Solve();
        Assert.Contains("win", Shown(output));
        Assert.Contains("ads: interstitial shown", output);
        // Progress is saved under a key of level and size, so level 1 at size 3 is 1_3.
        Assert.Contains("1_3=1", File.ReadAllText(prefs));
        Assert.Equal(1, host.game.levelsTransform.GetChild(0).GetComponent<LevelScr>().GetState());
        Assert.Equal("2", host.game.imagez.texture.name);
    }

    [Fact]
    public void PreviewShowsTheBannerAndAfterAWinTheNextButtonAndStars() {
        Play();
        Assert.Equal(new[] { "GDPR", "game", "preview", "banner" }, Shown(host.Run("view")));
        Assert.Equal(new[] { "GDPR", "game" }, Shown(host.Run("view")));
        Solve();
        Assert.Equal(new[] { "GDPR", "game", "preview", "win", "next", "rates", "banner" }, Shown(host.Run("view")));
    }

    [Fact]
    public void NextLaysTheNextLevel() {
        Play();
        Solve();
        host.Run("view");
        Assert.Equal(new[] { "GDPR", "game" }, Shown(host.Run("next")));
        Assert.Equal("2", host.game.resultIg.texture.name);
        Assert.Equal(9, host.game.allPieces.Count);
        Assert.True(host.game.Playing);
        host.Run("home");
        // Level 100 is the last; winning it sets the next picture back to 1.
        host.Run("level 100");
        Solve();
        Assert.Equal("1", host.game.imagez.texture.name);   // after the last level comes the first
        host.Run("view");
        host.Run("next");
        Assert.Equal("1", host.game.resultIg.texture.name);
        Assert.Equal(9, host.game.allPieces.Count);
    }

    [Fact]
    public void HomeShowsTheLevelListWithTheNewCompletion() {
        Play();
        Solve();
        Assert.Contains("Completion: 1%\nchecked: 1\n", host.Run("home"));
        Assert.Empty(host.game.allPieces);
    }

    [Fact]
    public void HintPutsTheNextPieceInPlaceOrWithoutMagnifiersOpensTheAdsPanel() {
        Play();
        // With no magnifiers, hint opens the ads panel; one watched video and the next hint leave
        // 0 magnifiers, with piece 1 in slot 0 and its first child turned on.
        Assert.Contains("magnifier ads", Shown(host.Run("hint")));
        host.Run("video");
        host.Run("close");
        Assert.Contains("magnifiers: 0", host.Run("hint"));
        Assert.Equal("1", Slot(0).name);
        Assert.True(Slot(0).transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void OnlyAWatchedVideoAddsAMagnifier() {
        Play();
        host.Run("hint");
        Assert.Contains("magnifiers: 1", host.Run("video"));
        // Only the first, full video counts; the skip and fail results leave the count at 1.
        Assert.Contains("magnifiers: 1", host.Run("video skip"));
        Assert.Contains("magnifiers: 1", host.Run("video fail"));
    }

    [Fact]
    public void FourStarsOpenTheStore() {
        Play();
        Solve();
        host.Run("view");
        host.Run("stars 4");
        Assert.Contains("open market://details?id=" + Application.identifier, host.Run("rate"));
        Assert.Equal(1, PlayerPrefs.GetInt("gorate"));
    }

    [Fact]
    public void LinksOpenTheirAddresses() {
        Assert.Contains("open https://play.google.com/store/apps/details?id=" + Application.identifier, host.Run("ratebutton"));
        Assert.Contains("open https://play.google.com/store/apps/dev?id=", host.Run("more"));
        Assert.Contains("open market://details?id=com.example.game.sm3", host.Run("game GoSM3"));
    }

    // The rules underneath: progress, tiles, drops, hints, magnifiers, stars and Escape

    [Fact]
    public void ProgressIsKeptPerLevelAndGridSizeAndCountedOnce() {
        Play();
        Solve();
        host.Run("home");
        host.Run("level 1");
        Solve();
        Assert.Contains("Completion: 1%\nchecked: 1\n", host.Run("home"));
        host.Run("escape");
        // Size 4 keeps its own progress, so its list starts at 0% while size 3 still shows 1%.
        Assert.Contains("Completion: 0%\nchecked: \n", host.Run("levels 4"));
        host.Run("escape");
        Assert.Contains("Completion: 1%\nchecked: 1\n", host.Run("levels 3"));
    }

    [Fact]
    public void SplitCutsTilesRowByRowFromTheBottomLeft() {
        Texture2D picture = new Texture2D(420, 280);
        // Each pixel's red and green hold its own x and y, so any pixel read back from a tile
        // shows where in the picture it came from.
        picture.SetPixels(Enumerable.Range(0, 420 * 280).Select(i => new Color(i % 420, i / 420, 0, 1)).ToArray());
        GamePlayController.rateSplit = 3;
        List<Texture2D> tiles = host.game.splitImage.Split(picture);
        Assert.Equal(9, tiles.Count);
        for (int k = 0; k < 9; k++) {
            // Tiles are 420/3 = 140 wide and 280/3 = 93 high by integer division.
            Color[] pixels = tiles[k].GetPixels(0, 0, 140, 93);
            Assert.Equal((k + 1).ToString(), tiles[k].name);
            // Tile k starts at column k%3 and row k/3 from the bottom left; for k = 4 the first
            // pixel is (140, 93) and the last is (279, 185).
            Assert.Equal(new Color(k % 3 * 140, k / 3 * 93, 0, 1), pixels[0]);
            Assert.Equal(new Color(k % 3 * 140 + 139, k / 3 * 93 + 92, 0, 1), pixels[^1]);
        }
    }

    [Fact]
    public void DropGoesBackOffThePiecesOrOnAMovingOneAndTakesTheNearestOfSeveral() {
        Play();
        List<GameObject> before = host.game.allPieces.ToList();
        Vector3 slot0 = Slot(0).transform.position;
        // Three numbers give a drop point away from every piece; the piece returns to its slot and
        // the order stays as it was.
        host.Run("drag 0 0 1000");
        Assert.Equal(before, host.game.allPieces);
        Assert.Equal(slot0, Slot(0).transform.position);
        // A tween running on slot 1 makes that piece refuse the drop.
        LeanTween.move(Slot(1), Slot(1).transform.position, 1);
        host.Run("drag 0 1");
        Assert.Equal(before, host.game.allPieces);
        Assert.Equal(slot0, Slot(0).transform.position);
        host.Run("drag 0 90 -114.5");   // over slots 1 and 2, nearer 2
        Assert.Same(before[0], Slot(2));
        Assert.Same(before[2], Slot(0));
    }

    [Fact]
    public void HintSwapsOnTheReleaseOrFixesAtOnceAndFixedPiecesStay() {
        Play();
        PlayerPrefs.SetInt("magnifier", 2);
        // Makes sure piece 1 is not yet in slot 0, so the first hint has a swap to do.
        if (Slot(0).name == "1") host.Run("drag 0 1");
        host.Run("hint");
        int at = host.game.allPieces.FindIndex(p => p.name == "2");
        // Piece 2 is put in slot 1 by hand, so the second hint has only to fix it and moves
        // nothing.
        if (at != 1) host.Run("drag " + at + " 1");
        List<GameObject> before = host.game.allPieces.ToList();
        host.Run("hint");
        Assert.Equal(before, host.game.allPieces);
        Assert.Equal(new[] { "1", "2" }, host.game.fixedPieces.Select(p => p.name));
        Assert.All(host.game.fixedPieces, p => Assert.True(p.transform.GetChild(0).gameObject.activeSelf));
        // Drops from or onto fixed slots 0 and 1 leave every piece where it was.
        host.Run("drag 0 2");
        host.Run("drag 2 1");
        Assert.Equal(before, host.game.allPieces);
    }

    [Fact]
    public void HintWhenNotPlayingAndVideoAtAHundredChangeNothing() {
        Play();
        Solve();
        // After a win hint still opens the ads panel. At 100 magnifiers a video is not even
        // requested, and the count stays 100.
        PlayerPrefs.SetInt("magnifier", 100);
        Assert.Contains("magnifier ads", Shown(host.Run("hint")));
        Assert.DoesNotContain("ads: video", host.Run("video"));
        Assert.Equal(100, PlayerPrefs.GetInt("magnifier"));
    }

    [Fact]
    public void FewStarsOpenNothingAndTheAnimationStopsOnceRated() {
        Play();
        Solve();
        host.Run("view");
        host.Run("stars 3");
        Assert.DoesNotContain("open", host.Run("rate"));
        host.Run("view");
        host.Run("view");
        // After a rating of 3 the stars still animate on the next preview; after a rating of 5
        // they stop.
        Assert.True(host.rates.animtor.enabled);
        host.Run("stars 5");
        host.Run("rate");
        host.Run("view");
        host.Run("view");
        Assert.False(host.rates.animtor.enabled);
    }

    [Fact]
    public void EscapeIsIgnoredWhileTheLevelListScales() {
        // ShowLevels is called directly, so the list is still scaling when the first escape
        // arrives and is ignored; by the second it has finished, and escape leaves the list.
        host.game.ShowLevels(3);
        Assert.Contains("levels", Shown(host.Run("escape")));
        Assert.DoesNotContain("levels", Shown(host.Run("escape")));
    }
}
