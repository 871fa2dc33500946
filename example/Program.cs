// The example does Unity's part for the scripts in src/: it builds each scene's objects in code,
// with the fields that the inspector would set, runs one frame for each line of standard input,
// sends the animations' events and prints one status line after each line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// All state here is static and outlives a scene. Build refills panels for each scene, while
/// curtain, curtainLeft and stepLeft carry Animate's countdowns from one frame to the next.
/// </summary>
public static class Game
{
    /// <summary>
    /// GameManager's order of the levels: a level's place in it is its Rope.currentLevel.
    /// </summary>
    static readonly string[] order = { "Livello1", "Livello3", "Livello2", "Livello4", "Livello5" };
    static readonly List<GameObject> panels = new List<GameObject>();
    static Animator curtain;
    static float curtainLeft, stepLeft;

    /// <summary>
    /// Both hooks are installed before Engine.Load, because Load builds the first scene at once
    /// through SceneManager.build. Clearing curtain drops a countdown left from an earlier run,
    /// since the tests call Start again and again.
    /// </summary>
    public static void Start(string scene)
    {
        SceneManager.build = Build;
        Engine.animate = Animate;
        curtain = null;
        Engine.Load(scene);
    }

    /// <summary>
    /// Every object is created inactive, and only those in shown are switched on at the end. This
    /// way AddComponent's wake-up sends no Awake until every field below is set. A scene name not
    /// matched here still gets a SceneLoader.
    /// </summary>
    static void Build(string scene)
    {
        panels.Clear();
        var shown = new List<GameObject>();
        // The menu and each level name in order get their own GameManager and AudioManager;
        // Cutscene and any other name get neither.
        if (scene == "MainMenu" || order.Contains(scene))
        {
            Make("GameManager").AddComponent<GameManager>();
            var audio = Make("AudioManager").AddComponent<AudioManager>();
            audio.sounds = Sounds("Music", "Crowd", "Click", "Jump", "SuperJump", "Land", "Spin", "Curtains", "Applause");
            audio.steps = Sounds("Step1", "Step2", "Step3");
        }
        if (scene == "Cutscene") Make("CutsceneLoader").AddComponent<CutsceneLoader>();
        else Make("SceneLoader").AddComponent<SceneLoader>();
        if (scene == "MainMenu")
        {
            Make("StartMusic").AddComponent<StartMusic>();
            var menu = Make("MainMenu").AddComponent<MainMenu>();
            menu.scene = "Cutscene";
            // Only tasti starts visible; the other three panels stay hidden, because Panel leaves
            // them out of shown.
            menu.tasti = Panel("tasti", true);
            menu.selezioneLivello = Panel("selezioneLivello");
            menu.opzioni = Panel("opzioni");
            menu.crediti = Panel("crediti");
        }
        if (order.Contains(scene)) Level(scene);
        foreach (var gameObject in shown) gameObject.SetActive(true);

        // The parent is set before localPosition, and the stub's position adds the parent's, so x
        // and y are relative to the parent. An object made with active false is never switched on
        // by Build.
        GameObject Make(string name, float x = 0, float y = 0, GameObject parent = null, string tag = "Untagged", bool active = true)
        {
            var gameObject = new GameObject(name) { tag = tag };
            gameObject.SetActive(false);
            gameObject.transform.parent = parent?.transform;
            gameObject.transform.localPosition = new Vector3(x, y);
            if (active) shown.Add(gameObject);
            return gameObject;
        }

        // Panels are hidden unless asked otherwise, and they are recorded in panels, whose visible
        // names Status prints.
        GameObject Panel(string name, bool active = false)
        {
            var panel = Make(name, active: active);
            panels.Add(panel);
            return panel;
        }

        GameObject Solid(string name, float x, float y, float width, float height, bool isTrigger = false, string tag = "Untagged")
        {
            var gameObject = Make(name, x, y, tag: tag);
            var box = gameObject.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = isTrigger;
            return gameObject;
        }

        void Level(string level)
        {
            // The floor has centre 20 and width 60, so it runs from x -10 to 50, under the crowd's
            // start at -8, the obstacle at 18 and the rope at 30.
            Solid("Pavimento", 20, 0, 60, 1, tag: "Ground");
            var camera = Make("Main Camera", 0, 4, tag: "MainCamera");
            // Make only sets x and y, and the camera also needs z -10.
            camera.transform.localPosition = new Vector3(0, 4, -10);
            // The camera starts drawing every layer but Setting2. Status and the tests read this
            // mask to tell which world is shown.
            camera.AddComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("Setting2"));
            var follow = camera.AddComponent<CameraFollow>();

            var layers = Make("CambioLayer", tag: "CambioLayer").AddComponent<CambioLayer>();
            // cambio1 starts hidden and cambio2 shown; Status names the world by which of the two
            // is active.
            layers.cambio1 = Make("cambio1", active: false);
            layers.cambio2 = Make("cambio2");
            layers.sunAnim = Make("Sole").AddComponent<Animation>();
            layers.moonAnim = Make("Luna").AddComponent<Animation>();
            // There is one platform in each layer list, and both are tagged Ground, so the feet
            // trigger counts them as floor.
            layers.firstLayerObjects.Add(Solid("Piattaforma1", 6, 2.5f, 3, 0.5f, tag: "Ground"));
            layers.secondLayerObjects.Add(Solid("Piattaforma2", 12, 3, 3, 0.5f, tag: "Ground"));

            var player = Make("Player", 0, 2, tag: "Player");
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>();
            var script = player.AddComponent<PlayerScript>();
            script.GFX = Make("GFX", parent: player);
            script.anim = script.GFX.AddComponent<Animator>();
            script.GFX.AddComponent<AnimationTrigger>();
            script.seaMask = Make("seaMask", parent: script.GFX);
            script.knightMask = Make("knightMask", parent: script.GFX);
            script.dust = Make("dust", parent: player).AddComponent<ParticleSystem>();
            script.superJump = Make("superJump", parent: player).AddComponent<ParticleSystem>();
            // The feet are a trigger 0.8 wide and 0.2 high, centred 0.5 below the player. Its
            // enter and exit events report touching anything tagged Ground.
            var feet = Make("GroundCheck", 0, -0.5f, player);
            var feetBox = feet.AddComponent<BoxCollider2D>();
            feetBox.size = new Vector2(0.8f, 0.2f);
            feetBox.isTrigger = true;
            var groundCheck = feet.AddComponent<TriggerCollider>();
            groundCheck.otherTag = "Ground";
            groundCheck.onTriggerEnter.AddListener(() => script.DetectFloorCollision(true));
            groundCheck.onTriggerExit.AddListener(() => script.DetectFloorCollision(false));
            // The serializer sets private [SerializeField] fields too.
            typeof(CameraFollow).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(follow, player.transform);

            // The obstacle is a trigger 4 wide centred at 18, so it covers x from 16 to 20. The
            // hitbox tests time the player's run against this span.
            var obstacle = Solid("Ostacolo", 18, 1.5f, 4, 3, true).AddComponent<ObstacleScript>();
            obstacle.presentVersion = new List<GameObject> { Make("presente", parent: obstacle.gameObject) };
            obstacle.missVersion = new List<GameObject> { Make("mancante", parent: obstacle.gameObject) };
            obstacle.gameObject.AddComponent<HitboxCollider>().otherTag = "Player";

            var rope = Solid("Corda", 30, 2.5f, 1, 4, true).AddComponent<Rope>();
            // This is the level's one-based place in order. Livello2 sits at index 2, so its rope
            // gets currentLevel 3.
            rope.currentLevel = Array.IndexOf(order, level) + 1;
            // The curtain starts hidden; Animate watches its Close flag.
            rope.SiparioUi = Make("Sipario", active: false).AddComponent<Animator>();
            rope.SiparioUi.gameObject.AddComponent<AnimationTrigger>();
            var ropeTrigger = rope.gameObject.AddComponent<TriggerCollider>();
            ropeTrigger.otherTag = "Player";
            ropeTrigger.onTriggerEnter.AddListener(rope.PlayerHit);

            // The start and end points are 48 apart and timeToEnd is 30, which the crowd test
            // turns into 1.6 units a second.
            var crowd = Solid("Folla", -8, 1.5f, 2, 3, true).AddComponent<Folla>();
            crowd.gameObject.AddComponent<TriggerColliderFolla>();
            crowd.start = Make("FollaStart", -8, 1.5f).transform;
            crowd.end = Make("FollaEnd", 40, 1.5f).transform;
            crowd.timeToEnd = 30;
            crowd.follaTransform = crowd.transform;

            var pause = Make("PauseMenu").AddComponent<PauseMenu>();
            pause.pauseMenu = Panel("pauseMenu");
            pause.tasti = Panel("tasti");
            pause.opzioni = Panel("opzioni");
        }
    }

    /// <summary>
    /// Each clip carries its sound's name, and only Music and Crowd loop.
    /// </summary>
    static Sound[] Sounds(params string[] names) =>
        names.Select(name => new Sound { name = name, clip = new AudioClip { name = name }, loop = name == "Music" || name == "Crowd" }).ToArray();

    /// <summary>
    /// The animation clips' events: a step while the player runs on the ground, and
    /// ClosedCurtain once the curtain's Close animation has played for a second.
    /// </summary>
    static void Animate()
    {
        // stepLeft is one countdown shared by all players. Thanks to the short-circuit, it only
        // runs down while the player is both moving and grounded. Starting from 0, the first such
        // frame steps at once, then about every 15 frames of 0.02 s at timeScale 1. At timeScale
        // 0, deltaTime is 0, so no step comes.
        foreach (var player in Object.FindObjectsOfType<PlayerScript>())
            if (player.anim.GetBool("isMoving") && player.anim.GetBool("isGrounded") && (stepLeft -= Time.deltaTime) <= 0)
            {
                stepLeft = 0.3f;
                player.GFX.SendMessage("StepSound");
            }
        // Only one curtain is timed at a time: while curtain is set, no other Close flag is looked
        // at.
        foreach (var rope in Object.FindObjectsOfType<Rope>())
            if (curtain == null && rope.SiparioUi.GetBool("Close"))
            {
                curtain = rope.SiparioUi;
                curtainLeft = 1;
            }
        // After one second of game time (50 frames at timeScale 1), the trigger is reset before
        // ClosedCurtain goes to every component on the curtain's object. curtain is cleared last,
        // so the next frame can look for a new Close.
        if (curtain != null && (curtainLeft -= Time.deltaTime) <= 0)
        {
            curtain.ResetTrigger("Close");
            curtain.gameObject.SendMessage("ClosedCurtain");
            curtain = null;
        }
    }

    /// <summary>
    /// Calls a public method on the scene's component, as a button's onClick or a slider would.
    /// </summary>
    static bool Press(string text)
    {
        // For AudioManager.ChangeVolume=0.3, parts is [AudioManager.ChangeVolume, 0.3] and names
        // is [AudioManager, ChangeVolume].
        string[] parts = text.Split('=', 2), names = parts[0].Split('.');
        // This takes the first active component whose class name matches, or null if there is
        // none.
        var component = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == names[0]);
        // GetMethod finds public methods only. A missing dot, a missing component or an unknown
        // name all leave method null.
        var method = names.Length == 2 ? component?.GetType().GetMethod(names[1]) : null;
        try
        {
            // Each parameter is converted from the single text after '=', so a parameterless
            // method such as MainMenu.Play needs no '='. A null method, a missing value or a value
            // that does not convert throws here.
            method.Invoke(component, method.GetParameters().Select(p => Convert.ChangeType(parts[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            return true;
        }
        catch (Exception e) when (!(e is TargetInvocationException))
        {
            // This is reached for lookup and conversion errors only. An exception thrown inside
            // the called method comes wrapped in TargetInvocationException, which the filter lets
            // through, out of Press.
            Console.WriteLine("unknown component, method or value: " + text);
            return false;
        }
    }

    /// <summary>
    /// The scene, time and visible panels are always given. The part after the first bar is added
    /// only when an active PlayerScript exists, and it then looks up CambioLayer, the camera, the
    /// obstacle and the crowd as Level makes them.
    /// </summary>
    static string Status()
    {
        string status = $"[{SceneManager.GetActiveScene().name}] time {Time.time:F2} timeScale {Time.timeScale}"
            + " panels: " + string.Join(" ", panels.Where(p => p.activeSelf).Select(p => p.name));
        var player = Object.FindObjectsOfType<PlayerScript>().FirstOrDefault();
        if (player == null) return status;
        var layers = GameObject.Find("CambioLayer").GetComponent<CambioLayer>();
        // This tests the layer's bit in the camera's culling mask; the shift binds tighter than &,
        // so layer 9 checks mask & 512.
        string Shows(string layer) => (Camera.main.cullingMask & 1 << LayerMask.NameToLayer(layer)) != 0 ? " " + layer : "";
        return status + $" | player {player.transform.position} velocity {player.GetComponent<Rigidbody2D>().linearVelocity} grounded {player.isGrounded}"
            + $" jumps {player.jumpsAvailable} mask {(player.seaMask.activeSelf ? "sea" : "knight")}"
            + $" | world {(layers.cambio1.activeSelf ? "cambio1" : "cambio2")} shows"
            + Shows("Setting1") + Shows("Setting2")
            + $" | obstacle {(Object.FindObjectsOfType<ObstacleScript>()[0].presentVersion[0].activeSelf ? "present" : "missing")}"
            + $" | crowd x {Object.FindObjectsOfType<Folla>()[0].transform.position.x:F2} | camera {Camera.main.transform.position}";
    }

    static void Main()
    {
        bool quit = false;
        // Any Application.Quit call stops the loop before the next line is read.
        Application.quitting += () => quit = true;
        Start("MainMenu");
        Console.WriteLine(Status());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            int frames = 1;
            // A leading number is the frame count. TryParse writes 0 into frames when it fails, so
            // the else sets it back to 1. For example, D runs one frame holding D, 10 D runs ten,
            // and an empty line runs one frame with nothing held.
            if (words.Count > 0 && int.TryParse(words[0], out frames)) words.RemoveAt(0);
            else frames = 1;
            // Key names must match KeyCode exactly, case included: Space is a key, space is not.
            var keys = words.Where(word => Enum.IsDefined(typeof(KeyCode), word)).Select(Enum.Parse<KeyCode>).ToArray();
            // A single dotted word is a method call, made before the frames, which then run with
            // no key held. A failed call skips both the frames and the status line.
            if (words.Count == 1 && words[0].Contains('.'))
            {
                if (!Press(words[0])) continue;
            }
            else if (keys.Length < words.Count)
            {
                // Any word that is not a key name rejects the whole line: no frame runs and no
                // status is printed.
                Console.WriteLine("unknown key in: " + line);
                continue;
            }
            // A quit during the frames stops the rest of them, but the status line is still
            // printed.
            for (int i = 0; i < frames && !quit; i++) Engine.Frame(keys);
            Console.WriteLine(Status());
        }
    }
}
