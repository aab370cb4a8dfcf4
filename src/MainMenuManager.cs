/*
 * Runs the main menu. Start caches the tap sound and the scene object named SoundManager. The
 * button handlers play the tap, then open store pages, load the shop, toggle music or start the
 * game. Starting shows a loading image and an interstitial, then waits 10 seconds and loads
 * LevelSelect asynchronously while filling the progress bar.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour {
    #region Public Methods and Operators
    public Button soundBtn;

    public Button muteBtn;

    public GameObject loadingImg;

    public Image bar;
    private GameObject SoundMgr;
    private AudioSource tapSound;

    private void Start() {
        SoundMgr = GameObject.Find("SoundManager");
        tapSound = GetComponent<AudioSource>();
        ConsoliAds.Instance.LogScreen("MainMenu");
    }

    public void PlayGame() {
        tapSound.Play();
        loadingImg.SetActive(true);
        ConsoliAds.Instance.ShowInterstitial(1);
        // Loading begins only after the 10 second delay, so the bar does not move during that
        // time.
        StartCoroutine(AsynchornousLoading(10f));
    }

    private System.Collections.IEnumerator AsynchornousLoading(float time) {
        yield return new WaitForSeconds(time);
        AsyncOperation aSync = SceneManager.LoadSceneAsync("LevelSelect");
        while (!aSync.isDone) {
            bar.fillAmount = aSync.progress;
            yield return null;
        }
    }

    public void More() {
        tapSound.Play();
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
    }

    public void RateUs() {
        tapSound.Play();
        Application.OpenURL(
            "https://play.google.com/store/apps/details?id=com.example.game");
    }

    public void ShopButtonClicked() {
        ConsoliAds.Instance.HideBanner();
        tapSound.Play();
        SceneManager.LoadScene("Shop1");
    }

    public void ToggleSound(bool isMute) {
        print(isMute);
        // True shows soundBtn and plays the SoundManager audio; false shows muteBtn and stops it.
        soundBtn.gameObject.SetActive(isMute);
        muteBtn.gameObject.SetActive(!isMute);
        if (isMute) {
            SoundMgr.GetComponent<AudioSource>().Play();
        } else {
            SoundMgr.GetComponent<AudioSource>().Stop();
        }
    }

    #endregion
}
