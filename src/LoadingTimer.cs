/*
 * Ends a loading screen by showing ads, starting position tweens and hiding the parent object, and
 * plays sounds through a cached AudioSource. A static counter shared by all instances tracks how
 * often EndAnimation has run.
 */
using UnityEngine;

public class LoadingTimer : MonoBehaviour {
    public GameObject SoundObj;
    public AudioClip Sound;

    AudioSource Audio;
    

    // Use this for initialization
    void Start () {
        // Because iterator is static and only EndAnimation raises it, this runs only in instances
        // started after exactly one EndAnimation call.
        if (iterator == 1)
        {
           
            ConsoliAds.Instance.ShowBanner(9);
            ConsoliAds.Instance.ShowInterstitial(0);
            ActiveTween();
            gameObject.transform.parent.gameObject.SetActive(false);
        }

            
    }

   public void Sound1()
    {
        // Audio is cached only here, so Sound1 must run before Sound2, SlowVolume or Stop.
        Audio = this.gameObject.GetComponent<AudioSource>();
        Audio.Play();
    }
    public void Sound2()
    {
        Audio.clip = Sound;
        Audio.Play();
    }
    public void SlowVolume ()
    {
        Audio.volume = 0.3f;
    }
    public void Stop ()
    {
        Audio.Stop();
    }

    public GameObject[] tweenObjects;

    void ActiveTween()
    {
        if (tweenObjects.Length <= 0)
        {
            return;
        }   
        foreach(GameObject o in tweenObjects)
        {
            // Every listed object needs a TweenPosition component.
            o.GetComponent<TweenPosition>().enabled = true;
        }
      
    }
    public static int iterator = 0;
    public void EndAnimation()
    {
        ConsoliAds.Instance.ShowBanner(9);      
        gameObject.transform.parent.gameObject.SetActive(false);
        ActiveTween();
        // The count is shared across instances.
        iterator++;
        ConsoliAds.Instance.ShowInterstitial(0);
         print("MenuCall1");
    }
}
