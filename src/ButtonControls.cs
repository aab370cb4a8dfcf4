/*
 * Handles the UI buttons for pausing, restarting, returning to the menu, moving on to level select
 * and dismissing the objective panel. Pausing freezes time through timeScale, shows an
 * interstitial ad, mutes the GameManager's AudioSource and swaps the pause and game UI. Each way
 * out of a paused state sets timeScale back to 1. Restart and NextLevel show a loading screen,
 * wait, then load the scene asynchronously while filling the loading bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class ButtonControls : MonoBehaviour
{

    public GameObject pauseContainer;
    public GameObject gameUIContainer;
    public GameObject loadingImage;
    public GameObject objectiveContainer;
    public GameObject GM;
    Image loadingBar;
    private void Start()
    {
       
        // Expects the bar Image on the first child of the loading image's first child.
        loadingBar = loadingImage.transform.GetChild(0).GetChild(0).GetComponent<Image>();
    }

    public void TogglePauseScreen(bool isPaused)
    {
        print(isPaused);
        if (isPaused)
        {

            ConsoliAds.Instance.ShowInterstitial(3);

            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
        if(GameObject.Find("GameManager"))
        GameObject.Find("GameManager").GetComponent<AudioSource> ().enabled = !isPaused;
        pauseContainer.SetActive(isPaused);
        gameUIContainer.SetActive(!isPaused);
    }

    public void Restart()

    {

        Time.timeScale = 1;
        loadingImage.SetActive(true);
        // The 1-second wait runs in scaled time, so timeScale must be 1 first or the load would
        // never begin.
        StartCoroutine(AsynchornousLoading(1f, SceneManager.GetActiveScene().name));

    }

    public void LoadMenu()
    {
        // Like Restart and NextLevel: a pause or result screen leaves timeScale at 0.
        Time.timeScale = 1;
        if (GameObject.Find("SoundManager"))
        {
            GameObject.Find("SoundManager").GetComponent<AudioSource>().Play();

        }
        SceneManager.LoadScene("MainMenu");
    }

    public void NextLevel()
    {
        Time.timeScale = 1;
        loadingImage.SetActive(true);
        StartCoroutine(AsynchornousLoading(4f, "LevelSelect"));

    }

    IEnumerator AsynchornousLoading(float time,string scene)
    {
        yield return new WaitForSeconds(time);
        AsyncOperation aSync = SceneManager.LoadSceneAsync(scene);
        while (!aSync.isDone)
        {
            // Progress tops out near 0.9 before isDone, so the bar may stop short of full.
            loadingBar.fillAmount = aSync.progress;
            yield return null;
        }
    }
    
public void OkPressed()
    {
        objectiveContainer.SetActive(false);
        gameUIContainer.SetActive(true);
        Time.timeScale = 1;
        GM.GetComponent<ScriptManager>().StartGame();
    }
}
