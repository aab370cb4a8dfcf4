/*
 * Types a string into a UI Text one character at a time, 0.055 seconds apart, playing a typing
 * clip. Once done, it enables the OK button if one is assigned. DoTypeLetters chooses between
 * scaled time, which stalls while timeScale is 0, and real time, which keeps typing during a
 * pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AnimateText : MonoBehaviour
{
    public Button okBtn;
    AudioSource source;
    public AudioClip letterType;


    private void Start()
    {
        source = GetComponent<AudioSource>();
    }
    public void DoTypeLetters(string text,Text textObject,bool isRealTime)
    {

        if(!isRealTime)
        {
            StartCoroutine(Animate(text, textObject));

        }
        else
        {
            StartCoroutine(AnimateReal(text, textObject));

        }

    }
    IEnumerator Animate(string text, Text textObj)
    {
        string newText = string.Empty;
        // A 10-character string takes about 0.55 seconds. An empty string never sets the text and
        // enables the button at once.
        for (int i = 0; i < text.Length; i++)
        {

            yield return new WaitForSeconds(0.055f);
            newText += text[i];
            if (letterType)
            {

                PlayTypeSound();

            }
            textObj.text = newText;
        }
        if (okBtn)
        {
            okBtn.interactable = true;
        }


    }
    IEnumerator AnimateReal(string text, Text textObj)
    {
        string newText = string.Empty;
        for (int i = 0; i < text.Length; i++)
        {

            yield return new WaitForSecondsRealtime(0.055f);
            newText += text[i];
            if (letterType)
            {

                PlayTypeSound();

            }
            textObj.text = newText;
        }
        if (okBtn)
        {
            okBtn.interactable = true;
        }


    }
    void PlayTypeSound()
    {
        source.clip = letterType;
        // The clip only starts when the source is idle, so letters typed mid-playback add no
        // overlapping sound.
        if (!source.isPlaying)
        {
            source.Play();
        }
    }
}
