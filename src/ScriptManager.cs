/*
 * Runs one level of the game. On Start it pauses time, reads the saved level and character, types
 * out that level's objective and activates the level object. StartGame is called separately. It
 * collects the level's destination and start-point children, applies level-specific timer and kill
 * targets, sets enemy damage from the saved difficulty mode, and moves the player to the start.
 * Each frame refreshes the kill counter and runs the countdown, whose expiry sends police and
 * sounds an alarm. LevelComplete and LevelFailed show a result panel after a delay, and a win also
 * unlocks the next level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Invector.CharacterController;
using Invector.vCharacterController.AI;
using Invector.vCharacterController.AI.FSMBehaviour;
using Stores.Splines;
using TouchScript.Gestures.TransformGestures;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptManager : MonoBehaviour
{
    public GameObject Joystick, mainCam,timeTextImage,
        levelFailedContainer, levelCompleteContainer, gameUIContainer, policeObj, fadeObj,description,playerHealthslider;
    public Text timeText, objectiveText, killStreakText;
    public AudioClip levelResultSound;
    public AudioClip alarmSound;

    /// <summary>
    /// Ten objective strings, read with index level - 1.
    /// </summary>
    private string[] Objectives;

    /// <summary>
    /// Filled by SetDestinations with the active level's direct children tagged destination.
    /// </summary>
    [HideInInspector] public List<Transform> destinations;
    /// <summary>
    /// Remaining countdown in seconds; it decreases only while startTimer is true.
    /// </summary>
    [HideInInspector] public float time;

    [HideInInspector] public bool startTimer;

    [HideInInspector]public bool levelcomplete;
    [HideInInspector]public bool levelfailed;
    [HideInInspector] public int level;
    /// <summary>
    /// A totalKillCount above zero shows the kill counter. Levels that don't set it keep 0, so the
    /// counter stays hidden.
    /// </summary>
    [HideInInspector] public int killCount, totalKillCount, bombCount, totalBombCount;
    /// <summary>
    /// levels is indexed by level - 1 and players by the saved SelectedPlayer index. Each entry of
    /// enemies receives the difficulty damage values.
    /// </summary>
    public GameObject[] levels, enemies, patrolPolice, players;
    private int dieCount = 1;

    public GameObject player;
    Transform spawnPoint;

    private void Awake()
    {
        // Hides the banner ad as the scene wakes.
        ConsoliAds.Instance.HideBanner();
    }
    // Use this for initialization
    void Start ()
	{
	    // Time.timeScale 0 also makes Time.deltaTime 0, so the countdown cannot advance until
	    // something restores the scale.
	    Time.timeScale = 0;

        // The level is 1-based with a default of 1. It indexes levels and Objectives as level - 1,
        // so it must lie from 1 to levels.Length and be at most 10.
        level = PlayerPrefs.GetInt("level", 1);
        

        StopBGSound();
        // SelectedPlayer defaults to 0 when unsaved, which picks the first character.
        player = players[PlayerPrefs.GetInt("SelectedPlayer")];
        player.SetActive(true);
        // SetObjectives reads level, so it must run after the level is loaded above.
        SetObjectives();

       
        levels[level - 1].SetActive(true);
    }

    /// <summary>
    /// Order matters: SetDestinations finds spawnPoint, which SetStartPosition reads last.
    /// </summary>
    public void StartGame()
    {
        SetDestinations();
        SetLevelTasks();
        SetDifficultyOnModes();
        SetStartPosition(player);
    }

    public void TogglePlayerThings(bool currentState)
    {
        player.SetActive(currentState);
        mainCam.SetActive(currentState);
    }
    

    public void ActivePatrolPolice()
    {
        foreach (GameObject o in patrolPolice)
        {
            o.SetActive(true);
        }
    }

    public void DoFade()
    {
        print("aya");
        // Spawns a fade effect at this object's position and removes it after 2 seconds.
        GameObject temp = Instantiate(fadeObj, this.transform.position, Quaternion.identity);
        Destroy(temp, 2);
    }

    void Update()
    {
        SetKillStreakText();
        CheckTimer();
    }

    void SetKillStreakText()
    {
        // With killCount 2 and totalKillCount 4 the text reads "2 / 4". The text's parent panel is
        // what gets shown or hidden.
        if (totalKillCount > 0)
        {
            killStreakText.text = killCount + " / " + totalKillCount;
            killStreakText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            killStreakText.transform.parent.gameObject.SetActive(false);
        }

    }

    void CheckTimer()
    {
        // Counts down while time is positive. The first frame at 0 or below with startTimer still
        // set runs the expiry branch, and that branch runs only once because it clears startTimer.
        if (time > 0 && startTimer)
        {
            SetTimeText();
            time -= Time.deltaTime;
        }
        else if (startTimer)
        {
            time = 0;
            startTimer = false;
            GeneratePolice();
            // On expiry the player's movement controller is switched off, so the player can no
            // longer move away from the spawned police.
            player.GetComponent<vTopDownController>().enabled = false;
            ActiveAlarm();
        }
    }

    void GeneratePolice()
    {
        // Two police spawn at the same point, 5 units along x and 3 along z from the player, with
        // canCheckCrouch off and startAttack on.
        for (int i = 0; i < 2; i++)
        {
            GameObject police = Instantiate(policeObj, player.transform.position + new Vector3(5, 0, 3), Quaternion.identity);
            police.GetComponent<FightingScript>().canCheckCrouch = false;
            police.GetComponent<FightingScript>().startAttack = true;
        }

    }

    void ActiveAlarm()
    {
        // The alarm and the level result sound share this object's AudioSource, so playing one
        // replaces the other's clip.
        var audioObj = GetComponent<AudioSource>();

        audioObj.clip = alarmSound;
        audioObj.Play();
    }

    public void ActivePlayerButtons(int index)
    {
        Joystick.gameObject.GetComponent<TouchController>().touchZones[index].Show();
    }

    void SetLevelTasks()
    {
        // Levels 2, 5 and 8 start countdowns of 120, 180 and 150 seconds. Levels 4, 6, 7, 8 and 9
        // set kill targets. Level 10 sets 40 seconds and shows the display but leaves startTimer
        // unchanged. Any other level keeps time and totalKillCount at 0.
        switch (level)
        {
            case 2:
                time = 120;
                startTimer = true;
                timeTextImage.SetActive(true);
                break;

            case 4:
                totalKillCount = 1;
                break;

            case 5:
                time = 180;
                startTimer = true;
                timeTextImage.SetActive(true);
                break;
            case 6:
                totalKillCount = 4;
                break;
            case 7:
                totalKillCount = 6;
                break;
            case 8:
                time = 150;
                startTimer = true;
                timeTextImage.SetActive(true);
                totalKillCount = 1;
                break;
            case 9:
                totalKillCount = 2;
                break;
            case 10:
                time = 40;
                timeTextImage.SetActive(true);
                break;
        }
    }

    void SetDifficultyOnModes()
    {
        // A mode string that matches no case leaves both values at 0.
        float damage = 0;
        float handTohandDamage = 0;
        // Defaults to Easy when unsaved. Going from Easy to Hard, ranged damage falls from 10 to 6
        // while hand-to-hand damage rises from 3 to 5.
        string currentMode = PlayerPrefs.GetString("CurrentMode", "Easy");
        print(currentMode);
        switch (currentMode)
        {
            case "Easy":
                damage = 10;
                handTohandDamage = 3;
                break;

            case "Medium":
                damage = 8;
                handTohandDamage = 4;
                break;

            case "Hard":
                damage = 6;
                handTohandDamage = 5;
                break;
        }

        // Each enemy must carry a FightingScript, since both values are written straight into it.
        foreach (GameObject enemy in enemies)
        {
            enemy.GetComponent<FightingScript>().handDamageToPlayer = handTohandDamage;
            enemy.GetComponent<FightingScript>().damage = damage;
        }
    }

    void SetDestinations()
    {
        var currentLevel = levels[level - 1];
        // Only direct children of the active level are scanned. If several are tagged StartPoint,
        // the last one wins. SetStartPosition needs at least one to exist.
        foreach (Transform child in currentLevel.transform)
        {
            if (child.tag.Equals("destination"))
            {
                destinations.Add(child);
            }
            else if (child.CompareTag("StartPoint"))
            {
                spawnPoint = child;
            }
        }
    }

    void SetStartPosition(GameObject main)
    {
        main.transform.position = spawnPoint.transform.position;
        main.transform.rotation = spawnPoint.rotation;
    }

    private void SetTimeText()
    {
        // Minutes and seconds are floored separately and seconds are not zero-padded, so time
        // 125.7 shows "2 : 5".
        timeText.text = Mathf.Floor(time/60).ToString() + " : " + Mathf.Floor(time%60);
    }

    void SetObjectives()
    {
        Objectives = new string[10];
        Objectives[0] = "create distraction in cafeteria and steal the key so we can easily move out of our cell at prison off hours.";
        Objectives[1] = "You need to find all the records of prisoners. Go to the record room and get the register.\n Hint: Use sneak to avoid getting caught.";
        Objectives[2] = "Go to the mad Scientist So he can help you to escape the prison.Turn off the lights of the room so the guards have difficulty against you.";
        Objectives[3] = "Kill the target so that watson can provide you with the ingredients to create the medicine.";
        Objectives[4] = "Get the Ingrediants from the Dealer then go to the mad Scientist so that he can create you the medicine.";
        Objectives[5] = "evesDropperers are trying to leak our plan. They are in the washroom, Kill them\n.";
        Objectives[6] = "The gang members of target have turned against you. Fight with them.";
        Objectives[7] = "Retrieve the Medicine";
        Objectives[8] = "Kill all the witnesses who knew your plan.";
        Objectives[9] = "Use the Medicine and escape the prison.";

        // The objective is typed out letter by letter through AnimateText on this object, and only
        // when a text target is assigned.
        if (objectiveText)
        {
            GetComponent<AnimateText>().DoTypeLetters(Objectives[level - 1], objectiveText, true);
        }
    }

    /// <summary>
    /// Hides the game UI at once and waits. It then shows an interstitial ad (placement 4 after a
    /// win, 5 otherwise), pauses time, shows the given result panel with its sound, and hides the
    /// player's Arrow child.
    /// </summary>
    IEnumerator WaitForLevelResultUI(float time, GameObject resultContainer)
    {
        gameUIContainer.SetActive(false);
        yield return new WaitForSeconds(time);
        // levelcomplete is set just after StartCoroutine returns. This check runs only after the
        // wait, so it sees the updated value.
        if (levelcomplete == true)
        {
            ConsoliAds.Instance.ShowInterstitial(4);
        }
        else
        {
            ConsoliAds.Instance.ShowInterstitial(5);
        }
        Time.timeScale = 0;
        resultContainer.SetActive(true);
        SetLevelResultSound();
        
        player.transform.FindChild("Arrow").gameObject.SetActive(false);
    }

    void SetLevelResultSound()
    {
        var audioObj = GetComponent<AudioSource>();

        audioObj.clip = levelResultSound;
        // Volume is forced to full before the result clip plays.
        audioObj.volume = 1f;
        audioObj.Play();
    }

    void StopBGSound()
    {
        // The persistent SoundManager object may not exist, so its music is stopped only when one
        // is found.
        if (GameObject.Find("SoundManager"))
            GameObject.Find("SoundManager").GetComponent<AudioSource>().Stop();
    }
    public void LevelComplete()
    {
        StartCoroutine(WaitForLevelResultUI(2f, levelCompleteContainer));
        print("level Complete");
        levelcomplete = true;
        Updatelevel();
    }


    public void LevelFailed()
    {
        StartCoroutine(WaitForLevelResultUI(2f, levelFailedContainer));
        levelfailed = true;
        print("level failed");
    }

    void Updatelevel()
    {
        print("win level " + level);
        // UnlockedLevels defaults to 1. Winning a level at or beyond it unlocks one more: with 3
        // unlocked, beating level 3 saves 4, while replaying level 2 changes nothing.
        var currentPlayerScore = PlayerPrefs.GetInt("UnlockedLevels", 1);
        if (level >= currentPlayerScore)
        {
            PlayerPrefs.SetInt("UnlockedLevels", currentPlayerScore + 1);
        }
        // Writes the prefs to disk right away instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }
}
