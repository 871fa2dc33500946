/*
 * These tests drive the game scripts on the stub engine. Each test starts a scene with Game.Start
 * while the console is captured in a StringWriter, then runs frames with chosen keys held through
 * Engine.Frame. It checks live components, the scene name, Time, and how many times printed lines
 * such as sound: Music or scene loaded: Livello1 appear. The scripts' Start methods only run
 * inside a frame, so most tests run a frame before using them. GetKeyDown fires only on the frame
 * a key becomes held, so a press is followed by a frame without it before the same key can fire
 * again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, as Unity's is: one test at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// This writer is replaced on each Start, so Lines counts what was printed since the latest
    /// start, across any later scene loads.
    /// </summary>
    StringWriter output;

    void Start(string scene)
    {
        // The console is redirected before Game.Start so the first scene loaded line is captured.
        Console.SetOut(output = new StringWriter());
        Game.Start(scene);
    }

    /// <summary>
    /// A level, with the player landed on the floor.
    /// </summary>
    PlayerScript Level(string scene = "Livello1")
    {
        // Forty frames give the player, made at y 2, 0.8 s of game time to fall onto the floor.
        Start(scene);
        Frames(40);
        return Find<PlayerScript>();
    }

    /// <summary>
    /// The same keys are held in every frame, so GetKeyDown fires in the first frame only.
    /// </summary>
    static void Frames(int count, params KeyCode[] held)
    {
        for (int i = 0; i < count; i++) Engine.Frame(held);
    }

    static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault();
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// This counts whole lines equal to line, not lines that merely contain it.
    /// </summary>
    int Lines(string line) => output.ToString().Split(Environment.NewLine).Count(l => l == line);
    int Plays(string sound) => Lines("sound: " + sound);
    static bool Shows(string layer) => (Camera.main.cullingMask & 1 << LayerMask.NameToLayer(layer)) != 0;

    [Fact]
    public void MainMenuPanelsBackPlayAndQuit()
    {
        Start("MainMenu");
        Engine.Frame();
        var menu = Find<MainMenu>();
        foreach (var (open, panel) in new (Action, GameObject)[] { (menu.Opzioni, menu.opzioni), (menu.Crediti, menu.crediti), (menu.LevelSelection, menu.selezioneLivello) })
        {
            open();
            Assert.True(panel.activeSelf);
            Assert.False(menu.tasti.activeSelf);
            menu.Back();
            Assert.True(menu.tasti.activeSelf);
            Assert.False(panel.activeSelf);
        }
        bool quit = false;
        // quitting is static, so the handler is removed again before other tests run.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        menu.Esci();
        Application.quitting -= onQuit;
        Assert.True(quit);

        menu.Play();
        // Play's load takes effect at the end of this frame; the test then expects the cutscene to
        // reach Livello1 within one more frame.
        Engine.Frame();
        Assert.Equal("Cutscene", Scene);
        Engine.Frame();
        Assert.Equal("Livello1", Scene);
    }

    [Fact]
    public void LevelSelectionOpensTheNamedLevelWithTheCrowd()
    {
        Start("MainMenu");
        Engine.Frame();
        Find<SceneLoader>().LoadScene("Livello4");
        Engine.Frame();
        Assert.Equal("Livello4", Scene);
        Engine.Frame();
        Assert.Equal(2, Plays("Crowd"));
    }

    [Fact]
    public void OneAudioManagerPlaysSoundsStepsAndVolume()
    {
        Start("MainMenu");
        Engine.Frame();
        Assert.Equal(1, Plays("Music"));
        var audio = AudioManager.instance;
        Find<SceneLoader>().LoadScene("Livello1");
        Frames(40);
        Assert.Same(audio, AudioManager.instance);
        Assert.Single(Object.FindObjectsOfType<AudioManager>());

        audio.Play("Click");
        Assert.Equal(1, Plays("Click"));
        audio.Play("Nope");
        Assert.Equal(1, Lines("warning: Sound Nope not Found!"));
        Assert.Equal(0, Plays("Nope"));

        Frames(20, KeyCode.D);
        Assert.True(audio.steps.Sum(step => Plays(step.name)) > 0);
        audio.ChangeVolume(0.3f);
        Assert.All(audio.sounds.Concat(audio.steps), sound => Assert.Equal(0.3f, sound.source.volume));
    }

    [Fact]
    public void PauseStopsTheLevelUntilResumedAndLeadsToTheMainMenu()
    {
        var player = Level();
        var pause = Find<PauseMenu>();
        Engine.Frame(KeyCode.I);
        Engine.Frame();
        float crowd = Find<Folla>().transform.position.x;
        Frames(10, KeyCode.D);
        Assert.Equal(0, Time.timeScale);
        Assert.True(pause.pauseMenu.activeSelf && pause.tasti.activeSelf);
        // At timeScale 0, deltaTime is 0 and FixedUpdate and physics are skipped, so holding D
        // leaves the player where it was.
        Assert.Equal(0, player.transform.position.x);
        Assert.Equal(crowd, Find<Folla>().transform.position.x);

        pause.Opzioni();
        Assert.True(pause.opzioni.activeSelf);
        Assert.False(pause.pauseMenu.activeSelf || pause.tasti.activeSelf);
        pause.Back();
        Assert.True(pause.pauseMenu.activeSelf && pause.tasti.activeSelf && !pause.opzioni.activeSelf);

        Engine.Frame(KeyCode.I);
        Engine.Frame();
        Assert.Equal(1, Time.timeScale);
        Assert.False(pause.pauseMenu.activeSelf || pause.tasti.activeSelf);

        Engine.Frame(KeyCode.I);
        Engine.Frame();
        pause.MainMenu();
        Assert.Equal(1, Time.timeScale);
        Engine.Frame();
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void SwapFlipsLayersWorldsPlatformsAndObstacle()
    {
        Level();
        var layers = Find<CambioLayer>();
        var obstacle = Find<ObstacleScript>();
        BoxCollider2D first = layers.firstLayerObjects[0].GetComponent<BoxCollider2D>(), second = layers.secondLayerObjects[0].GetComponent<BoxCollider2D>();
        Assert.True(Shows("Setting1") && !Shows("Setting2") && layers.cambio2.activeSelf && second.enabled && !first.enabled);

        Engine.Frame(KeyCode.E);
        Assert.True(Shows("Setting2") && !Shows("Setting1"));
        Assert.True(layers.cambio1.activeSelf && !layers.cambio2.activeSelf && layers.sunAnim.isPlaying && !layers.moonAnim.isPlaying);
        Assert.True(first.enabled && !second.enabled);
        Assert.True(obstacle.missVersion[0].activeSelf && !obstacle.presentVersion[0].activeSelf);

        // A frame without E makes the second E a new press; the world is expected to stay on
        // cambio1 after it.
        Engine.Frame();
        Engine.Frame(KeyCode.E);
        Assert.True(layers.cambio1.activeSelf);

        Frames(20);
        // Mouse0, after 20 more frames, is expected to switch back to the first world.
        Engine.Frame(KeyCode.Mouse0);
        Assert.True(Shows("Setting1") && layers.cambio2.activeSelf && layers.moonAnim.isPlaying && second.enabled && !first.enabled);
        Assert.True(obstacle.presentVersion[0].activeSelf && !obstacle.missVersion[0].activeSelf);
    }

    [Fact]
    public void UnknownLayerNameLogsAnError()
    {
        Start("Livello1");
        // The name is changed before the first frame, so the scripts' Start, which runs in that
        // frame, sees the unknown name.
        Find<CambioLayer>().layer2 = "Nope";
        Engine.Frame();
        Assert.Contains("error: Attenzione!", output.ToString());
    }

    [Fact]
    public void RunTurnAndJumpOnlyFromTheGround()
    {
        Start("Livello1");
        Frames(5);
        // Five frames in, the player has not landed, so Space must not play Jump.
        Engine.Frame(KeyCode.Space);
        Assert.Equal(0, Plays("Jump"));
        Frames(35);
        var player = Find<PlayerScript>();
        Assert.True(player.isGrounded);
        Frames(10, KeyCode.D);
        Assert.Equal(5, player.rb.linearVelocity.x);
        Assert.True(player.transform.position.x > 0.8f);
        Engine.Frame(KeyCode.A);
        // The stub Quaternion compares Euler angles exactly, so -180 must match; 180 would not.
        Assert.Equal(Quaternion.Euler(0, -180, 0), player.GFX.transform.rotation);

        Engine.Frame(KeyCode.Space);
        Assert.Equal(1, Plays("Jump"));
        Assert.Equal(0, player.jumpsAvailable);
        Frames(5);
        Assert.False(player.isGrounded);
        // In mid-air with no jumps left, the second Space plays no further Jump.
        Engine.Frame(KeyCode.Space);
        Assert.Equal(1, Plays("Jump"));

        Frames(100);
        Assert.True(player.isGrounded);
        Assert.Equal(1, player.jumpsAvailable);
    }

    [Fact]
    public void LettingSpaceGoEarlyCutsTheJump()
    {
        // Each call builds a new level, holds Space for held frames, then tracks the highest y
        // over 80 frames without it. The loop's iterator runs the frame after each reading.
        float Apex(int held)
        {
            var player = Level();
            float apex = 0;
            Frames(held, KeyCode.Space);
            for (int i = 0; i < 80; i++, Engine.Frame()) apex = Math.Max(apex, player.transform.position.y);
            return apex;
        }
        // A 3-frame tap must peak more than one unit below a 60-frame hold.
        Assert.True(Apex(3) < Apex(60) - 1);
    }

    [Fact]
    public void SwapInsideTheObstacleHitboxSuperJumpsAndShakes()
    {
        var player = Level();
        // 170 frames are 3.4 s, which at the running test's speed of 5 is at most 17 units from x
        // 0, inside the obstacle's span from 16 to 20.
        Frames(170, KeyCode.D);
        Assert.True(player.collidingObstacles);
        Assert.True(player.seaMask.activeSelf && !player.knightMask.activeSelf);
        Engine.Frame(KeyCode.D, KeyCode.E);
        Assert.Equal(player.iperJumpMult * player.iperJumpForce, player.rb.linearVelocity.y);
        Assert.True(player.superJump.isPlaying);
        Assert.Equal(1, Plays("SuperJump"));
        Assert.True(player.knightMask.activeSelf && !player.seaMask.activeSelf);
        // The shake time is a private field, so it is read by reflection.
        var shake = typeof(CameraFollow).GetField("currentshakeDuration", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.True((float)shake.GetValue(CameraFollow.instance) > 0);
    }

    [Fact]
    public void SwapAfterLeavingTheHitboxGivesNoSuperJump()
    {
        var player = Level();
        // 250 frames are 5 s, up to 25 units at speed 5, which is past the obstacle's right edge
        // at 20.
        Frames(250, KeyCode.D);
        Assert.False(player.collidingObstacles);
        Engine.Frame(KeyCode.E);
        Assert.Equal(0, Plays("SuperJump"));
        Assert.Equal(0, player.rb.linearVelocity.y);
        Assert.True(player.knightMask.activeSelf);
        Frames(30);
        Engine.Frame(KeyCode.E);
        Assert.True(player.seaMask.activeSelf && !player.knightMask.activeSelf);
    }

    [Fact]
    public void CameraFollowsWithItsOffsetAndShakesInYAlone()
    {
        var player = Level();
        var camera = Camera.main.transform;
        Frames(100);
        // The positions are compared as text, which rounds to two decimals, because vector
        // equality is exact.
        Assert.Equal((player.transform.position + new Vector3(0, 2, -10)).ToString(), camera.position.ToString());
        Vector3 before = camera.position;
        CameraFollow.instance.TriggerShake();
        Engine.Frame();
        Assert.Equal(before.x, camera.position.x, 3);
        Assert.Equal(before.z, camera.position.z, 3);
        Assert.NotEqual(before.y, camera.position.y);
    }

    [Fact]
    public void CrowdAdvancesOverTimeToEnd()
    {
        Level();
        var crowd = Find<Folla>();
        Frames(10);
        float x = crowd.transform.position.x;
        Frames(50);
        // The end and start points are 48 apart over 30, which is 1.6 a second. Fifty frames of
        // 0.02 s make one second, so x should grow by 1.6, to two decimals.
        float step = (crowd.end.position.x - crowd.start.position.x) / crowd.timeToEnd;
        Assert.Equal(x + step, crowd.transform.position.x, 2);
    }

    [Fact]
    public void CrowdReachingThePlayerRestartsTheLevel()
    {
        Start("MainMenu");
        Engine.Frame();
        Find<MainMenu>().Play();
        // In the first frame Cutscene loads, in the second Livello1.
        Frames(2);
        var crowd = Find<Folla>();
        // Starting 8 units behind the player at 1.6 a second, the crowd needs about 5 s, which is
        // 250 frames.
        Frames(250);
        // A destroyed crowd compares equal to null.
        Assert.True(crowd == null);
        Assert.Equal("Livello1", Scene);
        // Output since Start(MainMenu) holds one load of Livello1 from the cutscene and one from
        // the restart.
        Assert.Equal(2, Lines("scene loaded: Livello1"));
    }

    [Fact]
    public void RopeClosesTheCurtainAndOpensTheLevelsInOrder()
    {
        Level();
        int level = 1;
        foreach (var next in new[] { "Livello3", "Livello2", "Livello4", "Livello5", "Finale" })
        {
            var curtain = Find<Rope>().SiparioUi;
            // D is held until the curtain's Close flag is set, for at most 400 frames (8 s), to
            // reach the rope at x 30.
            for (int i = 0; i < 400 && !curtain.GetBool("Close"); i++) Engine.Frame(KeyCode.D);
            Assert.Equal(++level, GameManager.instance.GetLevel());
            // output is not reset between levels, so Curtains plays add up to one for each rope so
            // far.
            Assert.Equal(level - 1, Plays("Curtains"));
            // Sixty frames outlast Animate's one-second (50-frame) curtain delay, after which the
            // next level is expected.
            Frames(60);
            Assert.Equal(next, Scene);
        }
    }
}
