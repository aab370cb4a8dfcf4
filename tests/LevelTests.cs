/*
 * Checks a level scene from start to result: the frozen start and typed objective, how the chosen
 * mode scales hand damage, and the countdown that sends police. It also covers the kill target and
 * slow motion, waypoints, the failed and completed screens, unlocking, pause, scene loads and the
 * manager's helper methods. Each test builds the scene with BuildLevel, adds only the objects its
 * case needs, and steps frames before asserting. Console lines such as the interstitial messages
 * are read back from the captured output.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// A level's start, timer, kill target, waypoints, result, buttons and helpers.
public class LevelTests : GameTest
{
    [Fact]
    public void LevelStartsFrozenTypesItsObjectiveAndOkStartsPlay()
    {
        // Level 1 with two players: SelectedPlayer 1 picks the second entry, the test's player,
        // and the other stays hidden.
        BuildLevel(1);
        GameObject other = Hidden("OtherPlayer");
        gm.players = new[] { other, player };
        PlayerPrefs.SetInt("SelectedPlayer", 1);
        Button ok = gm.GetComponent<AnimateText>().okBtn;
        ok.interactable = false;
        // After one frame, time is frozen at 0, the played level root is on, and the kill panel
        // stays hidden on this level.
        Engine.Step(Frame);
        Assert.Equal(0, Time.timeScale);
        Assert.True(player.activeSelf);
        Assert.False(other.activeSelf);
        Assert.True(gm.levels[0].activeSelf);
        Assert.False(gm.killStreakText.transform.parent.gameObject.activeSelf);

        // The objective types itself in while OK stays disabled. After a second the text begins
        // with "create", and OK turns interactable only once the whole text is shown.
        Run(1);
        Assert.StartsWith("create", gm.objectiveText.text);
        Assert.False(ok.interactable);
        RunUntil(() => ok.interactable);
        Assert.EndsWith("at prison off hours.", gm.objectiveText.text);

        // OK hides the objective, shows the game UI, restores time to 1 and places the player at
        // the start point (5, 0, 5).
        controls.OkPressed();
        Assert.False(controls.objectiveContainer.activeSelf);
        Assert.True(gm.gameUIContainer.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(5, player.transform.position.x);
        Assert.Equal(5, player.transform.position.z);
    }

    [Fact]
    public void TheChosenModeSetsWhatAHandHitCostsTheLevelsEnemies()
    {
        // Hard costs 6 per hand hit (100 to 94) and Easy costs 10 (100 to 90), against 8 in
        // EnemyTests, where no mode is chosen. Engine.Reset runs on each pass because the
        // constructor resets only once per test.
        foreach ((string mode, float health) in new[] { ("Hard", 94f), ("Easy", 90f) })
        {
            Engine.Reset();
            ChooseMode(mode);
            BuildLevel(3);
            FightingScript enemy = Enemy("Guard", new Vector3(40, 0, 0));
            gm.enemies = new[] { enemy.gameObject };
            StartLevel();
            player.GetComponent<vMeleeManager>().applyDamage = true;
            enemy.gameObject.SendMessage("OnTriggerEnter", Touching("Hand", "PlayerHand"));

            Assert.Equal(health, enemy.health);
        }
    }

    [Fact]
    public void TimeRunningOutSendsTwoPoliceAndSoundsTheAlarm()
    {
        // Level 2 has a two-minute timer. The police template is hidden, so FindObjectsOfType
        // finds no FightingScript until police are spawned.
        BuildLevel(2);
        FightingScript police = Enemy("Police", Vector3.up);
        police.gameObject.SetActive(false);
        gm.policeObj = police.gameObject;
        gm.alarmSound = new AudioClip();
        StartLevel();
        Assert.True(gm.timeTextImage.activeSelf);
        // Seconds are not zero-padded: two minutes show as "2 : 0", and with about 64 s left after
        // 55.5 s the text is "1 : 4".
        Assert.Equal("2 : 0", gm.timeText.text);
        Run(55.5f);
        Assert.Equal("1 : 4", gm.timeText.text);
        Assert.Empty(Object.FindObjectsOfType<FightingScript>());

        // 65 more seconds run the clock out. Two police appear within 6 m of the player and
        // attack, the player's controller switches off and the alarm plays; a second later both
        // are within 3 m.
        Run(65);
        FightingScript[] sent = Object.FindObjectsOfType<FightingScript>();
        Assert.Equal(2, sent.Length);
        Assert.All(sent, p => Assert.True(p.startAttack && Vector3.Distance(p.transform.position, player.transform.position) < 6));
        Assert.False(player.GetComponent<vTopDownController>().enabled);
        AudioSource audio = gm.GetComponent<AudioSource>();
        Assert.Same(gm.alarmSound, audio.clip);
        Assert.True(audio.isPlaying);
        Run(1);
        Assert.All(sent, p => Assert.True(Vector3.Distance(p.transform.position, player.transform.position) < 3));
    }

    [Fact]
    public void TheLastKillOfTheTargetShowsTheArrowAndSlowsTimeWhichEasesBack()
    {
        // On level 9 the kill panel shows, reading 0 / 2 with these two witnesses.
        BuildLevel(9);
        FightingScript first = Enemy("Witness1", new Vector3(30, 0, 0));
        // No enemy is left alive whose Update would ease time back.
        FightingScript last = Enemy("Witness2", new Vector3(40, 0, 0));
        StartLevel();
        Assert.True(gm.killStreakText.transform.parent.gameObject.activeSelf);
        Assert.Equal("0 / 2", gm.killStreakText.text);
        GameObject arrow = player.transform.FindChild("Arrow").gameObject;

        // A kill shows on the next frame; one of two kills leaves the arrow hidden and time at 1.
        first.Die();
        Engine.Step(Frame);
        Assert.Equal("1 / 2", gm.killStreakText.text);
        Assert.False(arrow.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // The last kill shows the arrow and drops time to about 0.4. Time climbs to between 0.5
        // and 0.9 over 50 frames and reaches 1 after 100 more.
        last.Die();
        Engine.Step(Frame);
        Assert.Equal("2 / 2", gm.killStreakText.text);
        Assert.True(arrow.activeSelf);
        Assert.InRange(Time.timeScale, 0.4f, 0.41f);
        Run(5);
        Assert.InRange(Time.timeScale, 0.5f, 0.9f);
        Run(10);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ReachingTheWaypointsInTurnCompletesTheLevel()
    {
        // Two waypoints under the level root, both tagged destination; the final one starts hidden
        // and is revealed by the first.
        BuildLevel(1);
        DestinationReached first = Add<DestinationReached>("Cell", gm.levels[0]);
        DestinationReached final = Add<DestinationReached>("Cafeteria", gm.levels[0]);
        final.gameObject.SetActive(false);
        final.isFinalTask = true;
        first.nextTask = final.gameObject;
        foreach (DestinationReached waypoint in new[] { first, final })
        {
            waypoint.Gm = gm.gameObject;
            waypoint.gameObject.tag = "destination";
        }
        StartLevel();
        // The manager gathers the waypoints in scene order.
        Assert.Equal(new[] { first.transform, final.transform }, gm.destinations);

        // A collider other than the player leaves the waypoint in place. The player destroys it by
        // the next frame and reveals the final one.
        first.gameObject.SendMessage("OnTriggerEnter", Touching("Guard"));
        Engine.Step(Frame);
        Assert.True(first);
        first.gameObject.SendMessage("OnTriggerEnter", playerCollider);
        Engine.Step(Frame);
        Assert.False(first);
        Assert.True(final.gameObject.activeSelf);

        // The final waypoint seats the player, raises UnlockedLevels from level 1 to 2, and shows
        // the complete screen about 2 s later.
        final.gameObject.SendMessage("OnTriggerEnter", playerCollider);
        Assert.True(player.GetComponent<Animator>().GetBool("sit"));
        Assert.Equal(2, PlayerPrefs.GetInt("UnlockedLevels"));
        Assert.InRange(RunUntil(() => gm.levelCompleteContainer.activeSelf), 1.9f, 2.1f);
    }

    [Fact]
    public void ALevelResultShowsItsScreenTwoSecondsLater()
    {
        BuildLevel(3);
        gm.levelResultSound = new AudioClip();
        StartLevel();
        GameObject arrow = player.transform.FindChild("Arrow").gameObject;
        arrow.SetActive(true);

        // The game UI hides at once, but the failed screen is still hidden at 1.8 s and shown by
        // 2.1 s. It then prints interstitial 5, freezes time, plays the result sound and hides the
        // arrow; UnlockedLevels keeps its default of 1.
        gm.LevelFailed();
        Assert.False(gm.gameUIContainer.activeSelf);
        Run(1.8f);
        Assert.False(gm.levelFailedContainer.activeSelf);
        Run(0.3f);
        Assert.True(gm.levelFailedContainer.activeSelf);
        Assert.Contains("interstitial 5", printed.ToString());
        Assert.Equal(0, Time.timeScale);
        Assert.Same(gm.levelResultSound, gm.GetComponent<AudioSource>().clip);
        Assert.True(gm.GetComponent<AudioSource>().isPlaying);
        Assert.False(arrow.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevels", 1));
    }

    [Fact]
    public void AWinOpensTheNextLevelOnlyFromTheHighestOpenOne()
    {
        // With 5 levels open, winning level 3 unlocks nothing new and prints interstitial 4.
        // Winning level 5, the highest open one, raises UnlockedLevels to 6.
        PlayerPrefs.SetInt("UnlockedLevels", 5);
        BuildLevel(3);
        StartLevel();
        gm.LevelComplete();
        Assert.Equal(5, PlayerPrefs.GetInt("UnlockedLevels"));
        Run(2.1f);
        Assert.True(gm.levelCompleteContainer.activeSelf);
        Assert.Contains("interstitial 4", printed.ToString());

        gm.level = 5;
        gm.LevelComplete();
        Assert.Equal(6, PlayerPrefs.GetInt("UnlockedLevels"));
    }

    [Fact]
    public void PauseFreezesAndMutesTheGameAndUnpauseUndoesIt()
    {
        BuildLevel(3);
        StartLevel();
        AudioSource gameAudio = gm.GetComponent<AudioSource>();

        // Pausing prints interstitial 3, freezes time, disables the manager's audio and swaps the
        // game UI for the pause screen; unpausing reverses each.
        controls.TogglePauseScreen(true);
        Assert.Contains("interstitial 3", printed.ToString());
        Assert.Equal(0, Time.timeScale);
        Assert.False(gameAudio.enabled);
        Assert.True(controls.pauseContainer.activeSelf);
        Assert.False(gm.gameUIContainer.activeSelf);

        controls.TogglePauseScreen(false);
        Assert.Equal(1, Time.timeScale);
        Assert.True(gameAudio.enabled);
        Assert.False(controls.pauseContainer.activeSelf);
        Assert.True(gm.gameUIContainer.activeSelf);
    }

    [Fact]
    public void RestartReloadsTheLevelAndNextLevelLoadsLevelSelect()
    {
        // Loading Level3 first makes it the active scene for Restart to reload. Time is frozen
        // before each button, yet the loads still finish on frame steps: the reload destroys the
        // manager 1 to 1.3 s later, and NextLevel reaches LevelSelect after 4 to 4.3 s.
        SceneManager.LoadScene("Level3");
        Engine.Step(Frame);
        BuildLevel(3);
        StartLevel();
        Time.timeScale = 0;
        controls.Restart();
        Assert.True(controls.loadingImage.activeSelf);
        Assert.InRange(RunUntil(() => !gm), 1, 1.3f);
        Assert.Equal("Level3", SceneManager.GetActiveScene().name);

        BuildLevel(3);
        StartLevel();
        Time.timeScale = 0;
        controls.NextLevel();
        Assert.InRange(RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelect"), 4, 4.3f);
    }

    [Fact]
    public void LoadMenuAfterAPausePlaysTheMusicAndTheMenuStillReachesLevelSelect()
    {
        // The SoundManager AudioSource plays the menu music. LoadMenu from the pause screen starts
        // it, and the MainMenu scene is active one frame later.
        AudioSource music = Add<AudioSource>("SoundManager");
        BuildLevel(3);
        StartLevel();
        controls.TogglePauseScreen(true);
        controls.LoadMenu();
        Assert.True(music.isPlaying);
        Engine.Step(Frame);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        // Play on the rebuilt menu must still reach LevelSelect within RunUntil's 60 s.
        BuildMainMenu(out _).PlayGame();
        RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelect");
    }

    [Fact]
    public void SceneHelpersTogglePlayerPoliceTouchZonesAndFade()
    {
        // Two hidden patrol police and two hidden touch zones for the helper calls below.
        BuildLevel(3);
        gm.patrolPolice = new[] { Hidden("Patrol1"), Hidden("Patrol2") };
        TouchController touch = Add<TouchController>("Joystick");
        touch.touchZones = new[] { Add<TouchZone>("Move"), Add<TouchZone>("Attack") };
        System.Array.ForEach(touch.touchZones, zone => zone.gameObject.SetActive(false));
        gm.Joystick = touch.gameObject;
        gm.fadeObj = Hidden("Fade");
        StartLevel();

        gm.TogglePlayerThings(false);
        Assert.False(player.activeSelf || gm.mainCam.activeSelf);
        gm.TogglePlayerThings(true);
        Assert.True(player.activeSelf && gm.mainCam.activeSelf);
        gm.ActivePatrolPolice();
        Assert.True(gm.patrolPolice[0].activeSelf && gm.patrolPolice[1].activeSelf);
        // ActivePlayerButtons(1) shows only the zone at index 1.
        gm.ActivePlayerButtons(1);
        Assert.True(touch.touchZones[1].gameObject.activeSelf);
        Assert.False(touch.touchZones[0].gameObject.activeSelf);

        // DoFade spawns a fade clone that is gone about 2 s later.
        gm.DoFade();
        Assert.True(GameObject.Find("Fade(Clone)"));
        Assert.InRange(RunUntil(() => !GameObject.Find("Fade(Clone)")), 1.9f, 2.1f);
    }
}
