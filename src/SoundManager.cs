/*
 * Keeps one music player alive across scene loads. The first instance survives and any later copy
 * destroys itself. The survivor starts its AudioSource after 6.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager instance = null;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        StartCoroutine(WaitForSound(6.5f));
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator WaitForSound(float time)
    {
        yield return new WaitForSeconds(time);
        this.GetComponent<AudioSource>().Play();
    }
}
