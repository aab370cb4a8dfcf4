using UnityEngine;

public class CaptureScreen : MonoBehaviour {

    int num;
    // Use this for initialization
    void Start () {
        num = PlayerPrefs.GetInt("Screenshot", 1);
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.K))
        {
            
            // The counter is kept in PlayerPrefs so new captures do not overwrite older files
            // across sessions; factor 4 writes the image at four times the screen resolution.
            Application.CaptureScreenshot("Screenshot" + num++ + ".png", 4);
            PlayerPrefs.SetInt("Screenshot", num);
        }
    }
}
