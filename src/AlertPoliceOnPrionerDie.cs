/*
 * Points the police object's FightingScript at the player when AlertPolice is called, and if
 * canStart is set, runs a timed sequence that fades through the GM's ScriptManager and then shows
 * the cut-scene object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlertPoliceOnPrionerDie : MonoBehaviour
{
    public GameObject police;
    public GameObject player;
    public GameObject cutSceneObj;
    public GameObject GM;
    public bool canStart;

    public void AlertPolice()
    {
        police.GetComponent<FightingScript>().canReachToOtherTarget = true;
        police.GetComponent<FightingScript>().otherTarget = player.transform;
        if (canStart)
        {
            StartCoroutine(CutSceneStarts());
            print("agya");
        }
    }

    IEnumerator CutSceneStarts()
    {
        // The fade starts 9 seconds after the alert, and the cut scene appears 2 seconds after
        // that.
        yield return new WaitForSeconds(9);
        GM.GetComponent<ScriptManager>().DoFade();
        yield return new WaitForSeconds(2);
        cutSceneObj.SetActive(true);
    }
}
