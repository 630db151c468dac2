// The start: does the Unity player's part with the engine stand-in in stubs/. It builds the
// scenes in code (the editor's scenes are not written), registers them for Application.LoadLevel,
// runs frames at 60 a second and hands on the player's typed commands, then prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes from code, runs the game frame by frame from typed commands, and renders each
/// scene's state as text, with no screen involved.
/// </summary>
public static class Host
{
    // The placeholder sprites, in the order of SetType and of the shooters' index.
    static readonly Sprite[] sprites = new[] { "Blue", "Cyan", "Gray", "Green", "Orange", "Purple", "Red" }
        .Select(colour => new Sprite { name = colour }).ToArray();
    /// <summary>
    /// One letter per entry of sprites, in the same order; each grid header prints the
    /// letter-to-colour pairs so the reader needn't know them.
    /// </summary>
    const string Letters = "BCYGOPR";
    /// <summary>
    /// Every command advances time in steps of this length. For example, "wait 1" runs 60 frames.
    /// </summary>
    const float FrameTime = 1 / 60f;
    /// <summary>
    /// Maps a command word to the name of a public method that is looked up by reflection on
    /// whichever manager the current scene has. If that manager's type lacks the method, the player
    /// gets a reply instead.
    /// </summary>
    static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
    {
        { "pause", "PausebtnPress" }, { "resume", "ResumebtnPress" }, { "restart", "resStartbtnPress" },
        { "exit", "ExitGame" }, { "menu", "LoadMainMenu" },
    };

    /// <summary>
    /// Scene 0 must be the main menu, because Main opens it with LoadLevel(0). The registration
    /// order here fixes the indices.
    /// </summary>
    static Host()
    {
        Engine.AddScene("MainMenu", () => { });
        Engine.AddScene("SinglePlayer", BuildSingle);
        Engine.AddScene("Dual", BuildDual);
    }

    /// <summary>Optional argument: a seed, so that a run can be repeated.</summary>
    public static void Main(string[] args)
    {
        // A first argument is parsed as an integer and used as the seed. With no argument, the run
        // is not seeded.
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        // No frame runs before the first command, so the scene's behaviours have not run Start yet
        // when this first screen is printed.
        Application.LoadLevel(0);
        Console.WriteLine(Screen());
        string line;
        // Input ends at end of stream or at a line that is exactly "quit" after trimming. The
        // screen is reprinted after every command, including rejected and blank ones.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string answer = Command(line);
            if (answer != "")
            {
                Console.WriteLine(answer);
            }
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// Carries out one typed command and runs the frames that follow it: one, or S seconds' worth
    /// for "wait S". Returns a one-line answer where the command can't be carried out, else "".
    /// </summary>
    public static string Command(string line)
    {
        // Runs of spaces are ignored. A blank line returns at once and runs no frame.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x, y;
        // Every accepted command runs one frame unless "wait" sets another count. No key is
        // pressed unless "esc" sets one.
        int frames = 1;
        KeyCode[] keys = new KeyCode[0];
        if (word.Length == 0)
        {
            return "";
        }
        switch (word[0])
        {
            case "single":
                Application.LoadLevel("SinglePlayer");
                break;
            case "dual":
                Application.LoadLevel("Dual");
                break;
            case "shoot":
                // Numbers are read in the invariant culture, so the decimal separator is always a
                // point.
                if (!Number(word, 1, out x) || !Number(word, 2, out y))
                {
                    return "shoot needs the world X and Y to aim at, as in: shoot 0 3.5";
                }
                // The pointer is given directly in world units, and the shooter is fired before
                // the frame runs.
                Input.mousePosition = new Vector3(x, y, 0);
                // The single-player shooter is tried first. In the dual scene, only the player's
                // shooter is fired by this command.
                GameObject single = GameObject.Find("Shooter"), player = GameObject.Find("PlayerShooter");
                if (single != null)
                {
                    single.GetComponent<ShooterManager>().Shoot();
                }
                else if (player != null)
                {
                    player.GetComponent<ShooterManager2>().ShootPlayer();
                }
                else
                {
                    return "there is no shooter in this scene";
                }
                break;
            case "wait":
                if (!Number(word, 1, out x))
                {
                    return "wait needs a number of seconds, as in: wait 0.5";
                }
                // Rounds to the nearest frame count. For example, 0.5 s gives 30 frames, while a
                // value under half a frame, or a negative one, gives 0 or less, so no frame runs.
                frames = (int)Math.Round(x / FrameTime);
                break;
            case "esc":
                // The key counts as pressed for the one frame that follows, which is when
                // GameManager.Update sees it through GetKeyDown.
                keys = new[] { KeyCode.Escape };
                break;
            default:
                string method;
                if (!Buttons.TryGetValue(word[0], out method))
                {
                    return "unknown command: " + word[0];
                }
                // In the main menu there is no manager, so every button word gets the "no button"
                // reply there.
                MonoBehaviour manager = Manager();
                MethodInfo press = manager == null ? null : manager.GetType().GetMethod(method);
                if (press == null)
                {
                    return "this scene has no " + word[0] + " button";
                }
                // The button's method runs before the frame, so the following frame and the
                // printed screen already reflect it.
                press.Invoke(manager, null);
                break;
        }
        // Rejected commands return earlier and never reach this loop, so they let no game time
        // pass.
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(FrameTime, keys);
        }
        return "";
    }

    /// <summary>
    /// Reports false when the word is missing or does not parse as a number, and value is then 0.
    /// </summary>
    static bool Number(string[] word, int index, out float value)
    {
        value = 0;
        return index < word.Length && float.TryParse(word[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>The scene's manager: GameManager or DualGameManager, or null in the main menu.</summary>
    public static MonoBehaviour Manager()
    {
        // The manager objects are found by name, and Manager<T, TBubble> names them after their
        // component type.
        GameObject single = GameObject.Find("GameManager"), dual = GameObject.Find("DualGameManager");
        return single != null ? single.GetComponent<GameManager>() : dual != null ? dual.GetComponent<DualGameManager>() : null;
    }

    /// <summary>The screen as text: the scene, its grids, the shooters' bubbles and the game's state.</summary>
    public static string Screen()
    {
        StringBuilder text = new StringBuilder();
        // Time.time keeps growing across scene loads, because loading a scene does not reset it.
        text.AppendFormat(CultureInfo.InvariantCulture, "== {0} ==  time {1:F2} s\n", Application.loadedLevelName, Time.time);
        MonoBehaviour manager = Manager();
        if (manager is GameManager)
        {
            GameManager game = (GameManager)manager;
            text.AppendFormat("shots {0}  paused {1}  game over {2}  {3}\n", game.shots, game.isPause, game.IsGameOver, Panels());
            Grid(text, "grid", GameObject.FindGameObjectsWithTag("GridBubble"), 0.5f);
            text.AppendFormat("loaded {0}  next {1}\n", Shown("Shooter"), Shown("NextBall"));
        }
        else if (manager is DualGameManager)
        {
            DualGameManager game = (DualGameManager)manager;
            // WinnerLooser exists only in the dual scene. Its Image has no sprite until one is
            // set, shown here as "-".
            Sprite picture = GameObject.Find("WinnerLooser").GetComponent<Image>().sprite;
            text.AppendFormat("paused {0}  game over {1}  {2}  WinnerLooser {3}\n", game.isPause, game.IsGameOver, Panels(), picture == null ? "-" : picture.name);
            GameObject[] bubbles = GameObject.FindGameObjectsWithTag("GridBubble");
            // Both grids share the GridBubble tag and are told apart only by the isCpu flag on
            // each bubble.
            Grid(text, "player's grid", bubbles.Where(b => !b.GetComponent<BubbleMechanics2>().isCpu).ToArray(), 0.4f);
            Grid(text, "computer's grid", bubbles.Where(b => b.GetComponent<BubbleMechanics2>().isCpu).ToArray(), 0.4f);
            text.AppendFormat("player: loaded {0}  next {1}   computer: loaded {2}  next {3}\n",
                Shown("PlayerShooter"), Shown("PlayerNextBall"), Shown("CpuShooter"), Shown("CpuNextBall"));
        }
        else
        {
            // The main menu shows only the commands and skips the flight and particle counts.
            text.Append("commands: single, dual, quit\n");
            return text.ToString();
        }
        // A body counts as in flight while its velocity is nonzero. The physics step zeroes the
        // velocity when a body hits a solid circle.
        text.AppendFormat("in flight {0}  particle effects {1}\n",
            UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Count(body => body.velocity.x != 0 || body.velocity.y != 0),
            UnityEngine.Object.FindObjectsOfType<DestroyParticleHandler>().Length);
        return text.ToString();
    }

    static string Panels()
    {
        // GetBool gives false for a name that was never set, so an untouched panel reads as
        // closed.
        bool gameOver = GameObject.Find("GameOver").GetComponent<Animator>().GetBool("open");
        bool pause = GameObject.Find("pausepanel").GetComponent<Animator>().GetBool("Pause");
        return "(panels: game over " + (gameOver ? "open" : "closed") + ", pause " + (pause ? "open" : "closed") + ")";
    }

    static string Shown(string name)
    {
        // Gives the sprite's name, or "-" when the renderer has no sprite.
        Sprite sprite = GameObject.Find(name).GetComponent<SpriteRenderer>().sprite;
        return sprite == null ? "-" : sprite.name;
    }

    // Each bubble as its colour's letter: a row of text a row of bubbles, a column a half bubble.
    static void Grid(StringBuilder text, string title, GameObject[] bubbles, float rad)
    {
        if (bubbles.Length == 0)
        {
            text.AppendFormat("{0}: empty\n", title);
            return;
        }
        // The leftmost bubble fixes column 0 and the highest bubble fixes row 0, both taken over
        // only the bubbles passed in.
        float left = bubbles.Min(b => b.transform.position.x), top = bubbles.Max(b => b.transform.position.y);
        // The same vertical spacing formula that GameManager uses between rows. For rad 0.5 it
        // gives about 0.85, so rounding by it puts each grid row on one text row.
        float rowHeight = 2 * Mathf.Sin(45) * rad;
        // Neighbours in a row sit 2 * rad apart and alternate rows are shifted by rad, so one text
        // column is half a bubble. Each bubble is therefore one letter with a gap.
        int width = bubbles.Max(b => Column(b, left, rad)) + 1;
        text.AppendFormat(CultureInfo.InvariantCulture, "{0} ({1}): column c stands at x = {2:F2} + {3:F2} * c\n",
            title, string.Join(" ", Letters.Select((letter, i) => letter + "=" + sprites[i].name)), left, rad);
        // A ruler of column numbers modulo 10, printed so a letter's column can be read off.
        text.Append("             c " + string.Concat(Enumerable.Range(0, width).Select(c => c % 10)) + "\n");
        // Rows are numbered by rounded distance from the top and printed top first. A row with no
        // bubbles is not printed at all.
        foreach (var row in bubbles.GroupBy(b => (int)Math.Round((top - b.transform.position.y) / rowHeight)).OrderBy(r => r.Key))
        {
            char[] line = new string(' ', width).ToCharArray();
            foreach (GameObject bubble in row)
            {
                // Sprites are matched by reference against this array, so any other sprite prints
                // as '?'. Two bubbles that round to the same cell leave only the later letter.
                int colour = Array.IndexOf(sprites, bubble.GetComponent<SpriteRenderer>().sprite);
                line[Column(bubble, left, rad)] = colour < 0 ? '?' : Letters[colour];
            }
            // The y printed for a row is the mean of its bubbles' y values.
            text.AppendFormat(CultureInfo.InvariantCulture, "  y {0,6:F2} |   {1}\n", row.Average(b => b.transform.position.y), new string(line));
        }
    }

    static int Column(GameObject bubble, float left, float rad)
    {
        // Example: with left -4.5 and rad 0.5, a bubble at x -4 lands in column 1 and one at x
        // -3.5 in column 2.
        return (int)Math.Round((bubble.transform.position.x - left) / rad);
    }

    static GameObject Place(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    // A trigger box from top down to bottom, width wide.
    static GameObject Zone(string name, float x, float top, float bottom, float width)
    {
        // The box is centred between top and bottom. For example, top 0.04 and bottom -8 give a
        // centre at y -3.98 and a height of 8.04.
        GameObject zone = Place(name, x, (top + bottom) / 2);
        BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, top - bottom);
        return zone;
    }

    // The scene's manager, with an AudioSource, a 7-row grid from spawnX and its prefabs: a bubble
    // that carries TBubble and the destroy effect; and the game-over and pause panels.
    static T Manager<T, TBubble>(float spawnX, out GameObject ball) where T : MonoBehaviour where TBubble : MonoBehaviour
    {
        // GameManager reads rad from this collider's radius, so 0.5 here sets the grid spacing.
        ball = Engine.Prefab("Ball");
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<CircleCollider2D>().radius = 0.5f;
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<AudioSource>();
        ball.AddComponent<TBubble>();
        GameObject particle = Engine.Prefab("Particle");
        particle.AddComponent<ParticleSystemRenderer>();
        particle.AddComponent<DestroyParticleHandler>();
        // The object is named after the manager type, which is what Host.Manager searches for.
        GameObject managerObject = Place(typeof(T).Name, 0, 0);
        managerObject.AddComponent<AudioSource>();
        T manager = managerObject.AddComponent<T>();
        // These names must match the manager's fields exactly, private ones included. They are set
        // now, before the first frame calls Start.
        Engine.SetField(manager, "initialBubbleSpawn", new Vector2(spawnX, 4.784f));
        Engine.SetField(manager, "sprites", sprites);
        Engine.SetField(manager, "maxRows", 7);
        Engine.SetField(manager, "ball", ball);
        Engine.SetField(manager, "destroyParticleEffect", particle);
        // GameManager.Start looks up both panels by these names, so they must exist before the
        // first frame.
        Place("GameOver", 0, 0).AddComponent<Animator>();
        Place("pausepanel", 0, 0).AddComponent<Animator>();
        return manager;
    }

    // Rows 0.85 apart from y 4.784 down; the new-row trigger's top lies just below the third row
    // from the bottom, so the 28th bubble enters it once the grid has sunk a row. The grid reaches
    // the dead zone after about 75 seconds of sinking.
    static void BuildSingle()
    {
        GameObject ball;
        Manager<GameManager, BubbleMechanics>(-4, out ball);
        GameObject shooter = Place("Shooter", 0, -6.5f);
        shooter.AddComponent<SpriteRenderer>();
        shooter.AddComponent<AudioSource>();
        ShooterManager shooterManager = shooter.AddComponent<ShooterManager>();
        // Shots leave from the shooter's own position.
        shooterManager.spawnPoint = shooter.transform;
        shooterManager.ball = ball;
        Engine.SetField(shooterManager, "sprites", sprites);
        Place("NextBall", 1.5f, -6.5f).AddComponent<SpriteRenderer>();

        // The dead zone is a thin strip from y -4.5 to -5, wide enough to cover both grids.
        Zone("DeadZone", 0, -4.5f, -5, 30).AddComponent<DeadZoneHandler>().currentGameType = DeadZoneHandler.GameType.Single;
        Zone("NewRowTrigger", 0, 0.04f, -8, 12).AddComponent<NewRowTrigger>().currentGameType = NewRowTrigger.GameType.Single;
    }

    // The player's grid on the left, the computer's on the right where its aim (x 0 to 5,
    // y -1.1 to 2.2) meets it; rows 0.68 apart, with a new-row trigger under each grid.
    static void BuildDual()
    {
        GameObject ball;
        DualGameManager manager = Manager<DualGameManager, BubbleMechanics2>(-11, out ball);
        // Sets the computer's grid origin, which lies to the right of the player's grid at x -11.
        Engine.SetField(manager, "initialBubbleSpawn2", new Vector2(-0.7f, 4.784f));
        manager.winnerSprite = new Sprite { name = "Winner" };
        manager.looserSprite = new Sprite { name = "Looser" };

        Shooter("PlayerShooter", "PlayerNextBall", ShooterManager2.ShooterType.Player, -7.8f, ball);
        Shooter("CpuShooter", "CpuNextBall", ShooterManager2.ShooterType.CPU, 2.5f, ball);

        Zone("DeadZone", 0, -4.5f, -5, 30).AddComponent<DeadZoneHandler>().currentGameType = DeadZoneHandler.GameType.Dual;
        // Each new-row trigger is centred under its own shooter's x, so it covers only that side's
        // grid.
        NewRowTrigger playerRows = Zone("PlayerNewRowTrigger", -7.8f, 0.89f, -8, 9).AddComponent<NewRowTrigger>();
        playerRows.currentGameType = NewRowTrigger.GameType.Dual;
        NewRowTrigger cpuRows = Zone("CpuNewRowTrigger", 2.5f, 0.89f, -8, 9).AddComponent<NewRowTrigger>();
        cpuRows.currentGameType = NewRowTrigger.GameType.Dual;
        cpuRows.isCpu = true;
        // WinnerLooser starts without a sprite. The winner and loser sprites come from the
        // manager.
        Place("WinnerLooser", 0, 0).AddComponent<Image>();
    }

    static void Shooter(string name, string nextName, ShooterManager2.ShooterType type, float x, GameObject ball)
    {
        GameObject shooter = Place(name, x, -6.5f);
        shooter.AddComponent<SpriteRenderer>();
        shooter.AddComponent<AudioSource>();
        ShooterManager2 shooterManager = shooter.AddComponent<ShooterManager2>();
        shooterManager.shooterType = type;
        shooterManager.spawnPoint = shooter.transform;
        shooterManager.ball = ball;
        // The next-ball preview sits 1.5 units to the right of its shooter.
        shooterManager.nextBall = Place(nextName, x + 1.5f, -6.5f);
        shooterManager.nextBall.AddComponent<SpriteRenderer>();
        Engine.SetField(shooterManager, "sprites", sprites);
    }
}
