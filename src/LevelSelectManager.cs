/*
 * Runs the mode-select and level-select screens. Start shows a banner ad. When isLevelSelect is
 * set, Start gathers the lock overlays from the scene and then reveals level buttons up to the
 * saved unlock count. The button handlers store the chosen mode or level in PlayerPrefs and change
 * scenes. A level is loaded after a short delay, asynchronously, while a progress bar fills.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectManager : MonoBehaviour {
    #region public Variables
    public Button[] levelBtns;
    public bool isLevelSelect = true;

    public GameObject[] lockBtns;
    public GameObject loadingImage;

    public Image bar;
    private AudioSource tapSound;

    #endregion

    #region MonoBehaviour callback methods
    void Start() {
        ConsoliAds.Instance.ShowBanner(9);
        tapSound = GetComponent<AudioSource>();
        // The lock objects must be collected before SetLevelLocks indexes into lockBtns.
        if (isLevelSelect) {
            AssignLockButtons();
            SetLevelLocks();
        }
        ConsoliAds.Instance.LogScreen("LevelSelection");
    }

    #endregion

    #region Public Methods and Operators
    public void ModeSelection(string modeName) {
        PlayerPrefs.SetString("CurrentMode", modeName);
        tapSound.Play();
        SceneManager.LoadScene("LevelSelect");
    }

    public void SelectLevel(int levelNo) {
        ConsoliAds.Instance.HideBanner();
        tapSound.Play();
        PlayerPrefs.SetInt("level", levelNo);
        PlayerPrefs.Save();
        loadingImage.SetActive(true);
        // The interstitial below is requested at once, but the scene load only starts after the
        // 0.5 second wait.
        StartCoroutine(AsynchornousLoading(0.5f, levelNo));
        ConsoliAds.Instance.ShowInterstitial(2);
    }

    private System.Collections.IEnumerator AsynchornousLoading(float time, int levelNo) {
        yield return new WaitForSeconds(time);
        AsyncOperation aSync = SceneManager.LoadSceneAsync("Level" + levelNo);

        while (!aSync.isDone) {
            // The fill is updated once per frame until the load completes.
            bar.fillAmount = aSync.progress;

            yield return null;
        }
    }

    public void BackToMode() {
        tapSound.Play();
        SceneManager.LoadScene("ModeSelection");
    }

    public void BackToMain() {
        tapSound.Play();
        SceneManager.LoadScene("MainMenu");
    }
    #endregion

    #region Methods
    private void SetLevelLocks() {
        // The count defaults to 1 and is capped at 10. The loop opens unlockedLevels - 1 buttons,
        // so 1 opens none and 4 opens indices 0 to 2.
        int unlockedLevels = PlayerPrefs.GetInt("UnlockedLevels", 1);
        print(unlockedLevels);
        if (unlockedLevels > 10) {
            unlockedLevels = 10;
        }
        for (int i = 0; i < unlockedLevels - 1; i++) {
            levelBtns[i].gameObject.SetActive(true);
            lockBtns[i].SetActive(false);
        }
    }

    private void AssignLockButtons() {
        Transform lockRoot = GameObject.Find("Locks").transform;
        lockBtns = new GameObject[9];
        int index = 0;
        // The children of the first child of the object named Locks fill lockBtns in hierarchy
        // order.
        foreach (Transform childTransform in lockRoot.GetChild(0)) {
            lockBtns[index++] = childTransform.gameObject;
        }
    }
    #endregion
}
