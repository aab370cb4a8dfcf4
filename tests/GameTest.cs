// Builds the few objects a test needs, as a scene would hold them, on an empty world; the tests
// run them with the stand-in engine's frame loop.
using System;
using System.IO;
using System.Linq;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xunit builds a new instance for each test, so the constructor's Engine.Reset and console
/// redirect run before every test.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// Every step advances the world by this fixed 0.1 s, and Run and RunUntil convert between
    /// seconds and frame counts with it.
    /// </summary>
    protected const float Frame = 0.1f;
    /// <summary>
    /// Receives everything written to the console; tests search it for lines such as "interstitial
    /// 5".
    /// </summary>
    protected readonly StringWriter printed = new StringWriter();
    protected ScriptManager gm;
    protected ButtonControls controls;
    protected GameObject player;
    protected Collider playerCollider;

    protected GameTest()
    {
        Engine.Reset();
        Console.SetOut(printed);
    }

    /// <summary>
    /// The GameObject's implicit bool test makes a null parent leave the new object at the root.
    /// </summary>
    protected static T Add<T>(string name, GameObject parent = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent ? parent.transform : null;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The object is deactivated after it is parented, so it starts hidden until the code under
    /// test or the test shows it.
    /// </summary>
    protected static GameObject Hidden(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent ? parent.transform : null;
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Rounds to whole frames, so 55.5 s runs 555 steps and 4.9 s runs 49, with the rounding
    /// absorbing float error in the division; zero or negative seconds run nothing.
    /// </summary>
    protected static void Run(float seconds)
    {
        for (int frames = (int)MathF.Round(seconds / Frame); frames > 0; frames--)
        {
            Engine.Step(Frame);
        }
    }

    // Runs frames until the condition holds and returns the seconds it took.
    protected static float RunUntil(Func<bool> condition)
    {
        // The condition is checked before each step, so a condition that already holds returns 0
        // s, and twenty steps return 2.0 s. After 600 steps (60 s of frames) the assertion fails
        // the test instead of looping forever.
        int frames = 0;
        for (; !condition(); frames++)
        {
            Assert.True(frames < 600, "still waiting after 60 s");
            Engine.Step(Frame);
        }
        return frames * Frame;
    }

    /// <summary>A level scene: the GameManager, the player, ten level roots (the played one with a
    /// start point) and the canvas with its containers.</summary>
    protected void BuildLevel(int level)
    {
        // The level is stored in PlayerPrefs under "level", and the start point below goes under
        // root level - 1, so level 3 uses Level3 at index 2.
        PlayerPrefs.SetInt("level", level);
        gm = Add<ScriptManager>("GameManager");
        gm.gameObject.AddComponent<AudioSource>();
        gm.gameObject.AddComponent<AnimateText>().okBtn = Add<Button>("OK");
        GameObject objective = new GameObject("Objective");
        gm.objectiveText = Add<Text>("ObjectiveText", objective);
        gm.killStreakText = Add<Text>("KillText", new GameObject("KillPanel"));
        gm.timeText = Add<Text>("TimeText");
        gm.timeTextImage = Hidden("TimeImage");
        gm.gameUIContainer = Hidden("GameUI");
        gm.levelCompleteContainer = Hidden("LevelComplete");
        gm.levelFailedContainer = Hidden("LevelFailed");
        gm.mainCam = new GameObject("Camera");
        // The player starts inactive; the tests expect it active after the first frame.
        player = Hidden("Player");
        player.tag = "Player";
        playerCollider = player.AddComponent<BoxCollider>();
        player.AddComponent<Animator>();
        player.AddComponent<vTopDownController>();
        player.AddComponent<vMeleeManager>();
        player.AddComponent<PlayerHealth>();
        Hidden("Arrow", player);
        gm.players = new[] { player };
        gm.levels = Enumerable.Range(1, 10).Select(n => Hidden("Level" + n)).ToArray();
        // The tests expect the player to be moved to this start point at (5, 0, 5).
        GameObject start = new GameObject("StartPoint") { tag = "StartPoint" };
        start.transform.parent = gm.levels[level - 1].transform;
        start.transform.position = new Vector3(5, 0, 5);
        controls = Add<ButtonControls>("Canvas");
        controls.GM = gm.gameObject;
        controls.objectiveContainer = objective;
        controls.gameUIContainer = gm.gameUIContainer;
        controls.pauseContainer = Hidden("Pause");
        controls.loadingImage = Hidden("Loading");
        // The loading image holds BarBack, with an Image named Bar inside it.
        GameObject barBack = new GameObject("BarBack");
        barBack.transform.parent = controls.loadingImage.transform;
        Add<Image>("Bar", barBack);
    }

    // The level begins and the player presses OK at once.
    protected void StartLevel()
    {
        // The first step runs the scene's start-up with time frozen at 0. OkPressed then dismisses
        // the objective, and a second step runs a frame of play.
        Engine.Step(Frame);
        controls.OkPressed();
        Engine.Step(Frame);
    }

    protected FightingScript Enemy(string name, Vector3 position)
    {
        // Each enemy gets the components its script uses, one hit sound and a hidden blood object
        // to clone. It also gets a HealthBg child holding a Bar child, whose x scale the tests
        // read as the health fraction.
        FightingScript enemy = Add<FightingScript>(name);
        enemy.transform.position = position;
        enemy.gameObject.AddComponent<Animator>();
        enemy.gameObject.AddComponent<NavMeshAgent>();
        enemy.gameObject.AddComponent<AudioSource>();
        enemy.gameObject.AddComponent<Rigidbody>();
        enemy.gameObject.AddComponent<BoxCollider>();
        Transform healthBg = new GameObject("HealthBg").transform;
        healthBg.parent = enemy.transform;
        new GameObject("Bar").transform.parent = healthBg;
        enemy.hitSounds = new[] { new AudioClip() };
        enemy.bloodObj = Hidden("Blood");
        enemy.gameManager = gm.gameObject;
        return enemy;
    }

    /// <summary>
    /// A lone box collider to send with OnTriggerEnter; its name and tag decide how the receiver
    /// treats it.
    /// </summary>
    protected static Collider Touching(string name, string tag = "Untagged")
    {
        Collider collider = Add<BoxCollider>(name);
        collider.gameObject.tag = tag;
        return collider;
    }

    /// <summary>
    /// The step runs the menu's start-up before the caller presses anything.
    /// </summary>
    protected static MainMenuManager BuildMainMenu(out AudioSource music)
    {
        music = Add<AudioSource>("SoundManager");
        MainMenuManager menu = Add<MainMenuManager>("MainMenu");
        menu.gameObject.AddComponent<AudioSource>();
        menu.soundBtn = Add<Button>("Sound");
        menu.muteBtn = Add<Button>("Mute");
        menu.loadingImg = Hidden("Loading");
        menu.bar = Add<Image>("Bar");
        Engine.Step(Frame);
        return menu;
    }

    // The mode screen: the player picks a mode, and LevelSelect loads.
    protected static void ChooseMode(string mode)
    {
        // With isLevelSelect false this manager is the mode screen. One step starts it,
        // ModeSelection applies the mode, and a second step lets the scene load go through.
        LevelSelectManager modes = Add<LevelSelectManager>("ModeSelection");
        modes.gameObject.AddComponent<AudioSource>();
        modes.isLevelSelect = false;
        Engine.Step(Frame);
        modes.ModeSelection(mode);
        Engine.Step(Frame);
    }

    protected static LevelSelectManager BuildLevelSelect()
    {
        LevelSelectManager select = Add<LevelSelectManager>("LevelSelect");
        select.gameObject.AddComponent<AudioSource>();
        // Ten level buttons, all hidden, and nine locks under Locks/LockRow.
        select.levelBtns = Enumerable.Range(1, 10).Select(n => Add<Button>("Level" + n)).ToArray();
        Array.ForEach(select.levelBtns, button => button.gameObject.SetActive(false));
        Transform locks = new GameObject("LockRow").transform;
        locks.parent = new GameObject("Locks").transform;
        for (int n = 1; n <= 9; n++)
        {
            new GameObject("Lock" + n).transform.parent = locks;
        }
        select.loadingImage = Hidden("Loading");
        select.bar = Add<Image>("Bar");
        return select;
    }
}
