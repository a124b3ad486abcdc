// The start: it does the host's part for the game. It registers the scenes "Game" and "Shop" with
// the engine stand-in, each built in code from the real classes with blank placeholder sprites, then
// reads commands from standard input, one a line, runs the frames and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps one game session in static fields and turns each text command into engine frames or into
/// direct changes to the player or the shop, then reports the screen. The static constructor
/// registers both scene builders before Run can be called, so a load always finds its builder. The
/// game command must store the hook positions in hookXs before loading, because BuildGame reads
/// them. BuildGame also fills clicks, which press needs. Every frame is FrameTime long before the
/// engine scales it by timeScale.
/// </summary>
public class Program
{
    /// <summary>
    /// Seconds handed to each Engine.Frame call; wait divides by it, so wait 0.3 runs 15 frames.
    /// </summary>
    const float FrameTime = 0.02f;
    /// <summary>
    /// Run refuses these outside the Game scene, and it refuses select and watch outside Shop.
    /// </summary>
    static readonly string[] gameCommands = { "down", "up", "press", "at", "velocity", "enter", "hit" };
    /// <summary>
    /// Hook x positions from the last game command. They are kept across loads, so every build of
    /// Game lays out this list, with each hook at y 3.
    /// </summary>
    static float[] hookXs;
    /// <summary>
    /// Maps a button name to its click action and is filled by BuildGame. Press answers cannot read
    /// for a name missing here, and a null action only clicks.
    /// </summary>
    static Dictionary<string, Action> clicks;

    /// <summary>
    /// A static constructor runs before Program is first used, so both scenes are registered before
    /// any command, whether it comes from Main or from the tests.
    /// </summary>
    static Program()
    {
        SceneManager.scenes["Game"] = BuildGame;
        SceneManager.scenes["Shop"] = BuildShop;
    }

    public static void Main()
    {
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// Carries out one command and gives the line of what the screen shows
    /// </summary>
    public static string Run(string line)
    {
        // An empty or blank line gives no words, so words[0] throws IndexOutOfRangeException
        // inside the try and the answer is cannot read.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Before any load the active scene has no name, so every scene-bound command is refused
        // until game or shop runs.
        string scene = SceneManager.GetActiveScene().name;
        try
        {
            // && binds tighter than ||, so a game command outside Game or a shop command outside
            // Shop is refused before any frame runs.
            if (gameCommands.Contains(words[0]) && scene != "Game" || (words[0] == "select" || words[0] == "watch") && scene != "Shop")
            {
                return "not in this scene: " + line;
            }
            switch (words[0])
            {
                case "game":
                    // Each word after game is one hook x. A word that is not a number throws
                    // FormatException, which is answered as cannot read.
                    hookXs = words.Skip(1).Select(Number).ToArray();
                    if (hookXs.Length == 0)
                    {
                        return "cannot read: game needs the x of each hook";
                    }
                    Load("Game");
                    break;
                case "shop":
                    Load("Shop");
                    break;
                case "wait":
                    // The frame count comes from the seconds, rounded: wait 0.3 runs 15 frames of
                    // 0.02 s. A zero or negative wait runs none, and while timeScale is 0 the
                    // frames move no game time.
                    for (int i = (int)Math.Round(Number(words[1]) / FrameTime); i > 0; i--)
                    {
                        Engine.Frame(FrameTime);
                    }
                    break;
                case "down":
                case "up":
                    // A tap on the play area: one frame with nothing selected, with the mouse
                    // either down or up.
                    Mouse(null, words[0] == "down");
                    break;
                case "press":
                    // Looked up first, so an unknown button name fails before any frame runs.
                    Action click = clicks[words[1]];
                    // The button stays selected through a down frame and an up frame, and only
                    // then does its action run. The null action of MainButton is skipped.
                    GameObject button = CanvasScript.instance.transform.Find(words[1]).gameObject;
                    Mouse(button, true);
                    Mouse(button, false);
                    click?.Invoke();
                    break;
                case "at":
                    // Nothing simulates physics, so position and velocity are set directly, the
                    // way a body moved by physics would end up.
                    Player.instance.transform.position = new Vector3(Number(words[1]), Number(words[2]), 0);
                    break;
                case "velocity":
                    Player.instance.GetComponent<Rigidbody2D>().velocity = new Vector2(Number(words[1]), Number(words[2]));
                    break;
                case "enter":
                    // The contact object is new and takes the word as both name and tag. The
                    // message goes straight to the player without a frame, so the screen shows
                    // only its immediate effect.
                    Engine.Send(Player.instance, "OnTriggerEnter2D", new GameObject(words[1]) { tag = words[1] }.AddComponent<Collider2D>());
                    break;
                case "hit":
                    Engine.Send(Player.instance, "OnCollisionEnter2D", new Collision2D { gameObject = new GameObject(words[1]) { tag = words[1] } });
                    break;
                case "select":
                    UnityEngine.Object.FindObjectOfType<Shop>().SetCharacter(int.Parse(words[1]));
                    break;
                case "watch":
                    UnityEngine.Object.FindObjectOfType<Shop>().WatchVideo();
                    break;
                default:
                    return "unknown command: " + words[0];
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException)
        {
            return "cannot read: " + line;
        }
        return Screen();
    }

    /// <summary>
    /// Uses the invariant culture, so 0.5 parses with a dot whatever the machine's settings.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // Loads the scene and shows its first frame.
    static void Load(string scene)
    {
        // LoadScene destroys every object and runs the builder. The frame after it calls Start on
        // each new script, so the first screen already shows their setup, and game time moves 0.02
        // s.
        SceneManager.LoadScene(scene);
        Engine.Frame(FrameTime);
    }

    // One frame with the mouse pressed or released, on the button given or on the play area.
    static void Mouse(GameObject selected, bool down)
    {
        // Scripts tell a button press from a tap on the play area by this selection. Engine.Frame
        // clears both input flags at its end, so the press lasts exactly one frame.
        EventSystem.current.currentSelectedGameObject = selected;
        Input.down = down;
        Input.up = !down;
        Engine.Frame(FrameTime);
    }

    static string Screen()
    {
        // The rotation is folded into 0 to 360, so -30 prints as 330. Scale shows x only, and
        // hooks lists each hook's sprite name in order.
        string scene = SceneManager.GetActiveScene().name;
        if (scene == "Game")
        {
            Player player = Player.instance;
            Transform t = player.transform;
            return string.Format(CultureInfo.InvariantCulture,
                "{0:0.00}s: player at ({1:0.00}, {2:0.00}), rotation {3:0}, scale {4:0.##}, sprite {5}, line {6}, trail {7}, hooks {8}, timeScale {9}, panel {10}",
                Time.time, t.position.x, t.position.y, (t.rotation.z % 360 + 360) % 360, t.localScale.x,
                player.GetComponent<SpriteRenderer>().sprite?.name ?? "none", OnOff(player.GetComponent<LineRenderer>().enabled),
                OnOff(player.GetComponent<TrailRenderer>().enabled),
                string.Join(" ", player.hooks.Select(h => h.GetComponent<SpriteRenderer>().sprite.name)), Time.timeScale,
                CanvasScript.instance.levelCompleteGO.activeInHierarchy ? "shown" : "hidden");
        }
        if (scene == "Shop")
        {
            Shop shop = UnityEngine.Object.FindObjectOfType<Shop>();
            // The highlighted value is the index of the first active selection background, or -1
            // if none is active. A character shows unlocked when its greenFrame is active;
            // otherwise it shows its AdNumber text followed by -videos, such as 2-videos.
            return string.Format("shop: highlighted {0}, saved {1}, characters {2}, button {3}, animation {4}",
                Array.FindIndex(shop.selectionBG, g => g.activeInHierarchy), Player.GetSelection(),
                string.Join(" ", shop.character.Select(c => c.transform.Find("greenFrame").gameObject.activeInHierarchy
                    ? "unlocked" : c.transform.Find("AdNumber").GetComponent<Text>().text + "-videos")),
                shop.watchAd.activeInHierarchy ? "watch" : "grey", shop.animationImg.GetComponent<Image>().sprite?.name ?? "none");
        }
        return "no scene: type game X1 X2 ... or shop";
    }

    static string OnOff(bool on) => on ? "on" : "off";

    /// <summary>
    /// Blank sprites named with the role and an index, start0 to start5 for six, so the screen can
    /// name the one a script picked.
    /// </summary>
    static Sprite[] Sprites(string role, int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = role + i }).ToArray();

    /// <summary>
    /// Parenting makes the child follow its parent's active state and lets Transform.Find reach it.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static void BuildGame()
    {
        // One sprite object is shared by every hook and by deactivehookSprite, so a hook set back
        // to that sprite reads hookOff again.
        var hookOff = new Sprite { name = "hookOff" };
        GameObject[] hooks = hookXs.Select(x =>
        {
            var hook = new GameObject("Hook");
            hook.transform.position = new Vector3(x, 3, 0);
            // The tests read this hinge's connectedBody after a grab and expect the hinge to be
            // gone after Finish.
            hook.AddComponent<HingeJoint2D>();
            hook.AddComponent<SpriteRenderer>().sprite = hookOff;
            return hook;
        }).ToArray();

        CanvasScript canvas = new GameObject("Canvas").AddComponent<CanvasScript>();
        canvas.audioSource = canvas.gameObject.AddComponent<AudioSource>();
        canvas.swing = new AudioClip { name = "swing" };
        canvas.fail = new AudioClip { name = "fail" };
        canvas.levelCompleteGO = Child(canvas.gameObject, "LevelComplete");
        canvas.levelCompleteGO.SetActive(false);
        // MainButton is in the scene, but the code gives it no action.
        clicks = new Dictionary<string, Action> { ["StopButton"] = canvas.stopGame, ["MainButton"] = null };
        // Each key becomes a canvas child of that name, which press finds with Transform.Find.
        foreach (string name in clicks.Keys)
        {
            Child(canvas.gameObject, name);
        }
        // AddComponent sends OnEnable at once, and that sets EventSystem.current, which Mouse
        // uses.
        new GameObject("EventSystem").AddComponent<EventSystem>();

        var body = new GameObject("Player");
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<LineRenderer>().enabled = false;
        body.AddComponent<TrailRenderer>();
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Animator>();
        Player player = body.AddComponent<Player>();
        player.hooks = hooks;
        player.activehookSprite = new Sprite { name = "hookOn" };
        player.deactivehookSprite = hookOff;
        // Six sprites per role, one per shop character; after character 2 is selected, the level
        // starts on start2.
        player.playerStartSprite = Sprites("start", 6);
        player.playerLeftSprite = Sprites("left", 6);
        player.playerRightSprite = Sprites("right", 6);
        player.playerBallSprite = Sprites("ball", 6);
        player.playerEndSprite = Sprites("end", 6);
        // Instantiating this object gives a copy named FinishEffects(Clone), which a test looks
        // for.
        player.finishEffects = new GameObject("FinishEffects").AddComponent<ParticleSystem>();
    }

    static void BuildShop()
    {
        Shop shop = new GameObject("Shop").AddComponent<Shop>();
        shop.defaultImg = Sprites("default", 6);
        shop.selectionImg = Sprites("selected", 6);
        // Twelve preview frames, two per character, so character 3 previews anim6 and anim7.
        shop.animationSpr = Sprites("anim", 12);
        // Each character gets children named Character, greenFrame and AdNumber, and Screen finds
        // the last two by name.
        shop.character = Enumerable.Range(0, 6).Select(i =>
        {
            var character = new GameObject("Character" + i);
            Child(character, "Character").AddComponent<Image>();
            Child(character, "greenFrame");
            Child(character, "AdNumber").AddComponent<Text>();
            return character;
        }).ToArray();
        shop.selectionBG = Enumerable.Range(0, 6).Select(i => new GameObject("SelectionBG" + i)).ToArray();
        shop.watchAd = new GameObject("WatchVideoButton");
        shop.grayAd = new GameObject("GreyVideoButton");
        shop.animationImg = new GameObject("Animation");
        shop.animationImg.AddComponent<Image>();
    }
}
