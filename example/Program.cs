// The start: does the engine's part for one path through the game. It builds each scene's objects
// as the scene would hold them, clicks buttons by calling their methods, delivers triggers with
// SendMessage and runs frames: MainMenu, LevelSelect, Level1, and LevelSelect again.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Every Engine.Step in this file runs one frame of 0.02 real seconds. Game time moves by that
    /// times Time.timeScale, so frames still pass while the scale is 0, and RunUntil counts real
    /// seconds.
    /// </summary>
    const float Frame = 0.02f;

    static void Main()
    {
        // The load is only noted here. LoadScene leaves no AsyncOperation to wait for, so the
        // following Step completes the load at that frame's end. The scene's objects are built
        // after it because the load destroys root objects.
        SceneManager.LoadScene("MainMenu");
        Engine.Step(Frame);
        Say("scene " + SceneManager.GetActiveScene().name);
        GameObject intro = new GameObject("Intro");
        // The timer sits under Intro, so hiding Intro also takes the timer out of the frame loop
        // and clears its coroutines.
        LoadingTimer timer = Add<LoadingTimer>("IntroAnimation", intro);
        timer.gameObject.AddComponent<AudioSource>();
        timer.tweenObjects = new[] { Add<TweenPosition>("Title", null).gameObject };
        // The Title tween starts disabled; the intro report shows whether the timer switched it
        // back on.
        timer.tweenObjects[0].GetComponent<TweenPosition>().enabled = false;
        AudioSource music = Add<AudioSource>("SoundManager", null);
        music.gameObject.AddComponent<SoundManager>();
        MainMenuManager menu = Add<MainMenuManager>("MainMenu", null);
        menu.gameObject.AddComponent<AudioSource>();
        menu.soundBtn = Add<Button>("SoundButton", null);
        menu.muteBtn = Add<Button>("MuteButton", null);
        // Only the sound button starts shown.
        menu.muteBtn.gameObject.SetActive(false);
        menu.bar = Add<Image>("LoadingBar", null);
        menu.loadingImg = Hidden("LoadingImage", null);
        // AddComponent leaves Awake and Start to the next Engine.Step, so the scripts added above
        // get both in this frame.
        Engine.Step(Frame);

        // The timer's methods are called back to back, with no frame between them.
        timer.Sound1();
        timer.Sound2();
        timer.SlowVolume();
        timer.Stop();
        timer.EndAnimation();
        Say("intro ended: intro shown " + intro.activeSelf + ", title tween on " + timer.tweenObjects[0].GetComponent<TweenPosition>().enabled);
        Say("music plays after " + RunUntil(() => music.isPlaying) + " s");

        menu.PlayGame();
        Say("PlayGame: loading image shown " + menu.loadingImg.activeSelf);
        // RunUntil steps frames until the scene changes. A load asked for with LoadSceneAsync
        // needs two frame ends: the first only raises progress to 0.9, and the second loads.
        Say("scene " + Scene(RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelect")));
        // The load destroyed every root object not marked by DontDestroyOnLoad, so the level
        // select scene is built only now.
        LevelSelectManager levelSelect = BuildLevelSelect();

        levelSelect.SelectLevel(1);
        Say("SelectLevel(1): level saved " + PlayerPrefs.GetInt("level"));
        Say("scene " + Scene(RunUntil(() => SceneManager.GetActiveScene().name == "Level1")));
        BuildLevel1(out ScriptManager gm, out ButtonControls controls, out Collider player);
        Engine.Step(Frame);
        Button ok = gm.GetComponent<AnimateText>().okBtn;
        // The wait ends when a script makes the OK button interactable again; it was built
        // non-interactable. Time.timeScale is read at that moment.
        Say("objective typed in " + RunUntil(() => ok.interactable) + " s at time scale " + Time.timeScale + ": " + gm.objectiveText.text);

        controls.OkPressed();
        Engine.Step(Frame);
        Say("OK: player placed at " + player.transform.position + ", time scale " + Time.timeScale);
        // The loop reads gm.destinations as ScriptManager holds it at this point, and an empty
        // array sends no trigger. SendMessage reaches private OnTriggerEnter methods and passes
        // the player's collider.
        foreach (Transform waypoint in gm.destinations)
        {
            waypoint.gameObject.SendMessage("OnTriggerEnter", player);
            // A frame after each trigger lets the scripts react before the next waypoint is
            // entered.
            Engine.Step(Frame);
            Say("player reached " + waypoint.name);
        }
        Say("level complete screen shown after " + RunUntil(() => gm.levelCompleteContainer.activeSelf) + " s; UnlockedLevels " + PlayerPrefs.GetInt("UnlockedLevels"));

        controls.NextLevel();
        Say("NextLevel: scene " + Scene(RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelect")));
        // The scene change destroyed the earlier level select objects, so a fresh set is built.
        // PlayerPrefs live outside the scene and keep UnlockedLevels across the load.
        levelSelect = BuildLevelSelect();
        Say("first level button open " + levelSelect.levelBtns[0].gameObject.activeSelf + ", its lock shown " + levelSelect.lockBtns[0].activeSelf);
    }

    static LevelSelectManager BuildLevelSelect()
    {
        LevelSelectManager levelSelect = Add<LevelSelectManager>("LevelSelect", null);
        levelSelect.gameObject.AddComponent<AudioSource>();
        // Ten buttons, Level1Button to Level10Button, are made and all hidden; the count printed
        // after Start shows how many the manager opened.
        levelSelect.levelBtns = Enumerable.Range(1, 10).Select(n => Add<Button>("Level" + n + "Button", null)).ToArray();
        Array.ForEach(levelSelect.levelBtns, button => button.gameObject.SetActive(false));
        // Nine lock objects, Lock1 to Lock9, go under Locks/LockHolder. Only Locks is a root, so
        // the next scene load removes the whole tree.
        Transform locks = new GameObject("LockHolder").transform;
        locks.parent = new GameObject("Locks").transform;
        for (int i = 1; i <= 9; i++)
        {
            new GameObject("Lock" + i).transform.parent = locks;
        }
        levelSelect.loadingImage = Hidden("LoadingImage", null);
        levelSelect.bar = Add<Image>("LoadingBar", null);
        Engine.Step(Frame);
        Say("level buttons open: " + levelSelect.levelBtns.Count(button => button.gameObject.activeSelf));
        return levelSelect;
    }

    static void BuildLevel1(out ScriptManager gm, out ButtonControls controls, out Collider player)
    {
        gm = Add<ScriptManager>("GameManager", null);
        gm.gameObject.AddComponent<AudioSource>();
        AnimateText typer = gm.gameObject.AddComponent<AnimateText>();
        typer.okBtn = Add<Button>("OK", null);
        // Starts non-interactable so the objective wait has a change to notice.
        typer.okBtn.interactable = false;
        GameObject objective = new GameObject("Objective");
        gm.objectiveText = Add<Text>("ObjectiveText", objective);
        // The same hidden GameUI object is handed to both the GameManager and the Canvas controls.
        gm.gameUIContainer = Hidden("GameUI", null);
        gm.killStreakText = Add<Text>("KillText", new GameObject("KillCounter"));
        gm.timeText = Add<Text>("TimeText", null);
        gm.timeTextImage = Hidden("TimeImage", null);
        gm.levelCompleteContainer = Hidden("LevelComplete", null);
        gm.levelFailedContainer = Hidden("LevelFailed", null);
        gm.mainCam = new GameObject("Main Camera");

        player = Add<BoxCollider>("Player", null);
        player.gameObject.tag = "Player";
        player.gameObject.AddComponent<Animator>();
        player.gameObject.AddComponent<Invector.CharacterController.vTopDownController>();
        Hidden("Arrow", player.gameObject);
        // While the player is hidden, its scripts get no Awake, Update or coroutine frames.
        player.gameObject.SetActive(false);
        gm.players = new[] { player.gameObject };

        // The level root starts hidden, so the scripts on its waypoints stay out of the frame loop
        // until something shows it.
        GameObject level = Hidden("Level1Root", null);
        GameObject start = new GameObject("StartPoint") { tag = "StartPoint" };
        start.transform.parent = level.transform;
        start.transform.position = new Vector3(2, 0, 3);
        DestinationReached first = Add<DestinationReached>("KeyRoom", level);
        DestinationReached final = Add<DestinationReached>("Cafeteria", level);
        // Only Cafeteria is marked final, and it starts hidden; KeyRoom names it as its next task.
        final.isFinalTask = true;
        final.gameObject.SetActive(false);
        first.nextTask = final.gameObject;
        foreach (DestinationReached waypoint in new[] { first, final })
        {
            waypoint.Gm = gm.gameObject;
            waypoint.gameObject.tag = "destination";
        }
        gm.levels = new[] { level };

        controls = Add<ButtonControls>("Canvas", null);
        controls.GM = gm.gameObject;
        controls.objectiveContainer = objective;
        controls.gameUIContainer = gm.gameUIContainer;
        controls.pauseContainer = Hidden("Pause", null);
        controls.loadingImage = Hidden("Loading", null);
        // Hidden is used for BarBack only because it returns the new object to put Bar under. The
        // next line shows BarBack again, so in this tree only Loading stays hidden.
        Add<Image>("Bar", Hidden("BarBack", controls.loadingImage));
        controls.loadingImage.transform.GetChild(0).gameObject.SetActive(true);
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        var go = new GameObject(name);
        // Object's implicit bool turns a null or destroyed parent into no parent, so the new
        // object becomes a root.
        go.transform.parent = parent ? parent.transform : null;
        return go.AddComponent<T>();
    }

    static GameObject Hidden(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent ? parent.transform : null;
        // The frame loop skips the scripts of a hidden object until it is shown.
        go.SetActive(false);
        return go;
    }

    // Runs frames until the condition holds and returns the seconds it took.
    static float RunUntil(Func<bool> condition)
    {
        float seconds = 0;
        // The condition is checked before each frame. A condition that already holds returns 0 and
        // runs no frame.
        for (; !condition(); seconds += Frame)
        {
            // The check comes before stepping, so about 3000 frames run before the throw; sums of
            // 0.02 drift slightly in float, so the count is not exact.
            if (seconds > 60)
            {
                throw new TimeoutException("still waiting after 60 s");
            }
            Engine.Step(Frame);
        }
        // Rounding to a tenth hides the float drift: 37 frames sum to about 0.74, printed as 0.7.
        return MathF.Round(seconds, 1);
    }

    /// <summary>
    /// Reads the scene name after the wait has run, since the caller evaluates RunUntil first.
    /// </summary>
    static string Scene(float seconds) => SceneManager.GetActiveScene().name + " after " + seconds + " s";

    static void Say(string line) => Console.WriteLine("> " + line);
}
