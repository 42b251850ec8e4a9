// The start: does Unity's part for the game. It builds the scene in code as the editor's scene
// would hold it, runs frames through the engine stand-in, turns each command line into the tap of
// the button bound in the scene, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene once in the constructor. Each Run then turns a command into mouse input,
/// a key or a bound method call, runs frames until UnityStandIn.busy is false, and returns the
/// console text printed meanwhile followed by Screen().
/// </summary>
public class Host
{
    /// <summary>
    /// Returned for a blank line and for any command whose name or words don't fit; the ranges
    /// listed match the bounds passed to Number in the commands table.
    /// </summary>
    const string Usage = "commands: consent 0|1, levels N (3-6), escape, level K (1-100), drag A B, drag A X Y, hint, video [skip|fail], close, view, next, home, stars N (0-5), rate, ratebutton, more, game NAME (GoSM3 GoTp1 GoFD12 GoFD3 GoFD16 GoFD8)\n";
    static readonly Vector3 away = new Vector3(0, 1000, 0);   // a point off the board, where buttons are tapped

    public readonly GamePlayController game;
    public readonly MagnifierController magnifier;
    public readonly Rates rates;
    public readonly string started;   // what the first frames printed, and the screen
    readonly LinkMoreGame links;
    readonly WinEvent winEvent;
    /// <summary>
    /// Name printed on the "shown:" line for each object whenever OnScreen holds for it.
    /// </summary>
    readonly Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
    // Each command: the panel its button sits on, and from its words the tap (null when they don't fit).
    readonly Dictionary<string, (GameObject button, Func<string[], Action> tap)> commands;
    /// <summary>
    /// Whether Win was active after the previous frame; Frame compares against it so winEvent.Win
    /// fires once each time the panel turns on, not on every frame it stays on.
    /// </summary>
    bool winFired;
    /// <summary>
    /// Keyed by the words after "video" joined with spaces, so a bare "video" looks up "" and
    /// reports a finished video.
    /// </summary>
    static readonly Dictionary<string, ShowResult> outcomes = new Dictionary<string, ShowResult> {
        [""] = ShowResult.Finished, ["skip"] = ShowResult.Skipped, ["fail"] = ShowResult.Failed
    };

    /// <summary>
    /// UnityStandIn.Start must come first: it empties the world and loads prefs, and every
    /// GameObject made afterwards registers itself there. The first frames run only at the end,
    /// inside Capture, so Awake and Start of every active behaviour see the fully wired scene.
    /// </summary>
    public Host(string playerPrefsPath) {
        UnityStandIn.Start(playerPrefsPath);
        GameObject canvas = Make("Canvas", null);
        GameObject controller = Make("Controller", canvas);
        game = controller.AddComponent<GamePlayController>();
        magnifier = controller.AddComponent<MagnifierController>();
        links = controller.AddComponent<LinkMoreGame>();
        game.splitImage = controller.AddComponent<SplitImage>();
        game.splitImage.imageTiles = new List<Texture2D>();
        game.admobControl = controller.AddComponent<AdmobControl>();

        game.bg = Make("Background", canvas);
        game.homeScene = Make("Home", canvas);
        game.buttons = Make("Buttons", game.homeScene);
        game.scrolls = Make("Scrolls", game.homeScene);
        game.levels = Make("Levels", game.homeScene, false);
        game.levelScroll = Make("LevelScroll", game.levels);
        game.levelScroll.transform.localScale = new Vector3(1, 0, 1);
        GameObject content = Make("Content", game.levelScroll, false);
        // The cast holds because every GameObject here gets a RectTransform as its first
        // component, which is what transform returns.
        game.levelScroll.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
        game.levelsTransform = content.transform;
        game.completion = Make("Completion", Make("CompletionPanel", game.levels, false)).AddComponent<Text>();

        game.gameScene = Make("Game", canvas, false);
        game.allLevels = Make("Board", game.gameScene);
        magnifier.magTexts = new[] { Make("Magnifiers", game.gameScene).AddComponent<Text>() };
        magnifier.gamePlaycontroller = game;
        game.panel = Make("PreviewBackground", game.gameScene, false);
        GameObject preview = Make("Preview", game.gameScene);
        game.viewPanel = (RectTransform)preview.transform;
        // OnScreen treats any y above 0 as the panel being raised, so at y = 183 Preview and
        // everything under it count as hidden until the game moves the panel to y 0 or below.
        game.viewPanel.anchoredPosition = new Vector2(0, 183);
        game.resultIg = Make("Result", preview).AddComponent<RawImage>();
        game.imagez = Make("NextPicture", preview).AddComponent<RawImage>();
        game.nextz = Make("Next", preview, false);
        game.rates = Make("Rates", preview, false);
        rates = game.rates.AddComponent<Rates>();
        rates.animtor = game.rates.AddComponent<Animator>();
        rates.stars = Enumerable.Range(1, 5).Select(i => Make("Star" + i, game.rates, false)).ToArray();
        rates.tks = Make("Thanks", game.rates, false);
        game.Win = Make("Win", game.gameScene, false);
        winEvent = game.Win.AddComponent<WinEvent>();
        winEvent.admobControl = game.admobControl;
        magnifier.magPanel = Make("MagnifierAds", game.gameScene, false);
        GameObject gdpr = Make("GDPR", canvas, false);
        game.gdprConsent = gdpr.AddComponent<GDPRConsent>();

        // Prefabs is inactive, so the Level and Piece templates run no behaviour and their
        // colliders fail every ContactFilter2D; copies placed under an active parent do run and
        // can be hit.
        GameObject prefabs = Make("Prefabs", null, false);
        game.levelPrefab = Make("Level", prefabs);
        Make("Thumbnail", game.levelPrefab).AddComponent<RawImage>();
        // Instantiate remaps fields that point inside the original, so each copied level's check
        // points at its own Check child.
        game.levelPrefab.AddComponent<LevelScr>().check = Make("Check", game.levelPrefab);
        game._image = Make("Piece", prefabs);
        // The piece's collider is found only by a ContactFilter2D whose layerMask has bit 5 set.
        game._image.layer = 5;
        // The piece's only child, so GetChild(0) in Screen reads it to print the * hint mark.
        Make("Marker", game._image, false);
        game._image.AddComponent<RawImage>();
        game._image.AddComponent<BoxCollider2D>();
        game._image.AddComponent<Pieces>();

        panels["GDPR"] = gdpr;
        panels["home"] = game.buttons;
        panels["levels"] = game.levels;
        panels["game"] = game.gameScene;
        panels["preview"] = preview;
        panels["win"] = game.Win;
        panels["next"] = game.nextz;
        panels["rates"] = game.rates;
        panels["thanks"] = rates.tks;
        panels["magnifier ads"] = magnifier.magPanel;

        // "game NAME" accepts only a public instance method declared on LinkMoreGame itself,
        // matched by exact name, so inherited methods and unknown names give null and the usage
        // text.
        commands = new Dictionary<string, (GameObject, Func<string[], Action>)> {
            // For example, "consent 1" yields SetConsent(1), while "consent 2" or a bare "consent"
            // yields null.
            ["consent"] = (gdpr, a => Number(a, 0, 1, out int n) ? () => game.gdprConsent.SetConsent(n) : null),
            ["levels"] = (game.buttons, a => Number(a, 3, 6, out int n) ? () => game.ShowLevels(n) : null),
            ["level"] = (content, a => Number(a, 1, 100, out int k) ? () => game.levelsTransform.GetChild(k - 1).GetComponent<LevelScr>().ShowPlayScene() : null),
            ["hint"] = (game.gameScene, a => a.Length == 0 ? magnifier.UseMag : null),
            ["video"] = (magnifier.magPanel, Video),
            ["close"] = (magnifier.magPanel, a => a.Length == 0 ? magnifier.HideMagnifierAds : null),
            ["view"] = (game.gameScene, a => a.Length == 0 ? game.MoveViewingPanel : null),
            ["next"] = (game.nextz, a => a.Length == 0 ? game.NextButton : null),
            ["home"] = (game.gameScene, a => a.Length == 0 ? game.HomeButton : null),
            ["stars"] = (game.rates, a => Number(a, 0, 5, out int n) ? () => rates.ClickStars(n) : null),
            ["rate"] = (game.rates, a => a.Length == 0 ? rates.GoRate : null),
            ["ratebutton"] = (game.scrolls, a => a.Length == 0 ? game.RateButton : null),
            ["more"] = (game.scrolls, a => a.Length == 0 ? game.MoreButton : null),
            ["game"] = (game.buttons, a => a.Length == 1 && typeof(LinkMoreGame).GetMethod(a[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is MethodInfo m
                ? () => m.Invoke(links, null) : null),
        };
        // Settle runs at least one frame, so Awake, OnEnable and Start of the active behaviours
        // fire here, and whatever they print is the start of started.
        started = Capture(Settle);
    }

    /// <summary>
    /// Parents before setting the flag. Making an object runs none of its behaviours; they wait for
    /// the first Frame in which they are active in the hierarchy.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true) {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// True only for exactly one word that parses as an integer within min..max inclusive: with 3
    /// and 6, "4" passes, while "7", "4 5" and no words fail. n is meaningful only when it returns
    /// true.
    /// </summary>
    static bool Number(string[] words, int min, int max, out int n) {
        n = 0;
        return words.Length == 1 && int.TryParse(words[0], out n) && n >= min && n <= max;
    }

    /// <summary>
    /// The outcome is set for this one call and put back to Finished, so later videos report
    /// finished again. Advertisement.Show calls the result callback before returning, so the
    /// callback sees the chosen outcome.
    /// </summary>
    Action Video(string[] words) {  // watched, or "video skip", "video fail"
        if (!outcomes.TryGetValue(string.Join(" ", words), out ShowResult outcome)) return null;
        return () => {
            Advertisement.outcome = outcome;
            magnifier.ShowRewardedVideo();
            Advertisement.outcome = ShowResult.Finished;
        };
    }

    /// <summary>
    /// Runs one command line and returns what it printed, then the screen.
    /// </summary>
    public string Run(string line) {
        // Empty entries are dropped, so runs of spaces don't matter and a blank line gives no
        // words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Action act = null;
        if (words.Length == 0) {
            return Usage;
        } else if (words[0] == "escape" && words.Length == 1) {
            act = () => {
                UnityStandIn.Key(KeyCode.Escape);
                Frame();
            };
        } else if (words[0] == "drag") {
            // Drag is not checked against OnScreen; it acts on whatever pieces the game lists.
            act = Drag(words.Skip(1).ToArray());
        } else if (commands.TryGetValue(words[0], out var command)) {
            Action bound = command.tap(words.Skip(1).ToArray());
            // Reached only when the words fit, so a malformed command gives the usage text even
            // when its panel is hidden; an off-screen command runs nothing and prints no screen.
            if (bound != null && !OnScreen(command.button)) return "not on screen: " + words[0] + "\n";
            if (bound != null) act = () => Tap(bound);
        }
        // Settle follows every command, so the coroutines and tweens it starts run out before the
        // screen is printed.
        return act == null ? Usage : Capture(() => {
            act();
            Settle();
        });
    }

    /// <summary>
    /// Slots are indices into game.allPieces. With 2 a valid slot, "drag 0 2" moves onto that
    /// piece's current position; "drag 0 2 3" fails the slot check because two words follow, and
    /// goes to the point (2, 3). An empty board makes the range 0..-1, so every drag gives null.
    /// </summary>
    Action Drag(string[] words) {  // piece in slot A onto slot B, or to the point X Y
        List<GameObject> pieces = game.allPieces;
        Vector3 to;
        if (!Number(words.Take(1).ToArray(), 0, pieces.Count - 1, out int a)) return null;
        if (Number(words.Skip(1).ToArray(), 0, pieces.Count - 1, out int b)) {
            to = pieces[b].GetComponent<Pieces>().GetCurrentPos();
        } else if (words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y)) {
            to = new Vector3(x, y, 0);
        } else {
            return null;
        }
        // Read when the command is parsed, before any of its frames run.
        Vector3 from = pieces[a].transform.position;
        // Three frames: the first sees GetMouseButtonDown at from, the second a held button at to,
        // and the third GetMouseButtonUp at to.
        return () => {
            UnityStandIn.Mouse(from, true);
            Frame();
            UnityStandIn.Mouse(to, true);
            Frame();
            UnityStandIn.Mouse(to, false);
            Frame();
        };
    }

    /// <summary>
    /// The bound method runs after the release is set but before the frame in which the game sees
    /// GetMouseButtonUp, so the game's Update handles that release after the button's effect.
    /// </summary>
    void Tap(Action bound) {  // press and release off the board; the button's method is called on the release
        UnityStandIn.Mouse(away, true);
        Frame();
        UnityStandIn.Mouse(away, false);
        bound();
        Frame();
    }

    /// <summary>
    /// For example, if Win turns on during this frame, winEvent.Win is called once. While it stays
    /// on, there are no further calls; if it is hidden and shown again, it fires again.
    /// </summary>
    void Frame() {
        UnityStandIn.Frame();
        if (game.Win.activeSelf && !winFired) {
            winEvent.Win();   // the win panel's animation event
        }
        winFired = game.Win.activeSelf;
    }

    /// <summary>
    /// i == 0 forces one frame even when nothing runs. The cap of 100000 frames, about 1667 seconds
    /// at a Time.deltaTime of 1/60, keeps a coroutine that never ends from hanging the host.
    /// </summary>
    void Settle() {  // frames until nothing moves
        for (int i = 0; i < 100000 && (i == 0 || UnityStandIn.busy); i++) {
            Frame();
        }
    }

    /// <summary>
    /// Console.Out is restored in finally, even when act throws. Screen runs after the restore, so
    /// its text is appended once and not captured.
    /// </summary>
    string Capture(Action act) {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try {
            act();
        } finally {
            Console.SetOut(console);
        }
        return output + Screen();
    }

    /// <summary>
    /// Walks from g up through its ancestors, g included. For Next under Preview, a raised panel (y
    /// = 183) makes it hidden even while every ancestor is active; otherwise activeInHierarchy
    /// decides.
    /// </summary>
    bool OnScreen(GameObject g) {  // what sits on the preview panel shows only while it is down
        for (Transform t = g.transform; t != null; t = t.parent) {
            if (t == game.viewPanel && game.viewPanel.anchoredPosition.y > 0) return false;
        }
        return g.activeInHierarchy;
    }

    /// <summary>
    /// The panels shown, the texts, and the board as piece names by slot, top row first; a hinted
    /// piece is marked *.
    /// </summary>
    public string Screen() {
        // The banner is not a GameObject; BannerView.onScreen adds it as the last name.
        IEnumerable<string> shown = panels.Where(p => OnScreen(p.Value)).Select(p => p.Key);
        StringBuilder s = new StringBuilder().AppendLine("shown: " + string.Join(", ", BannerView.onScreen ? shown.Append("banner") : shown));
        if (OnScreen(game.completion.gameObject)) s.AppendLine(game.completion.text);
        if (OnScreen(game.levelsTransform.gameObject)) {
            // Lists the 1-based numbers of the level entries whose Check child is active, reading
            // the first 100 children of the level content.
            s.AppendLine("checked: " + string.Join(" ", Enumerable.Range(1, 100).Where(k => game.levelsTransform.GetChild(k - 1).GetComponent<LevelScr>().check.activeSelf)));
        }
        s.AppendLine("magnifiers: " + magnifier.magTexts[0].text);
        // rateSplit is the side of the grid, and the board prints only when there are exactly size
        // * size pieces. With size 3, rows 2, 1 and 0 print pieces 6-8, 3-5 and then 0-2, each
        // name plus any * padded to 4 characters.
        int size = GamePlayController.rateSplit;
        if (OnScreen(game.gameScene) && game.allPieces.Count == size * size) {
            for (int row = size - 1; row >= 0; row--) {
                s.AppendLine(string.Concat(game.allPieces.Skip(row * size).Take(size).Select(p =>
                    (p.name + (p.transform.GetChild(0).gameObject.activeSelf ? "*" : "")).PadLeft(4))));
            }
        }
        return s.ToString();
    }

    /// <summary>
    /// The prefs file sits beside the program, so choices such as consent persist between runs.
    /// Each input line is echoed after "&gt; " before its output, and the loop ends at end of
    /// input.
    /// </summary>
    public static void Main() {
        Host host = new Host(Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));
        Console.Write(host.started);
        for (string line; (line = Console.ReadLine()) != null;) {
            Console.Write("> " + line + "\n" + host.Run(line));
        }
    }
}
