/*
 * Performs a takedown when its button is pressed. It hides the button, disables the guard's
 * fighting script, snaps the player to an optional position facing the guard, and fires paired
 * tackle animations. A coroutine then kills the guard if allowed, reveals an optional object,
 * sends any gatherers toward the guard, and destroys the trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TakeDownAttack : MonoBehaviour
{
    public GameObject objectToOpen;
    public Transform player, police, nearPos;
    public TakeDownTrigger triggerObject;
    public GameObject[] objectsToGather;
    public bool canDie = true;

    public void TackleAttack()
    {
        GetComponent<Image>().enabled = false;
        police.GetComponent<FightingScript>().enabled = false;
        // Marking the trigger stops its enter and exit handlers from showing or hiding the button
        // again mid-takedown.
        triggerObject.isTriggered = true;
        if (nearPos)
        {
            player.position = nearPos.position;
        }
        player.LookAt(police);
        player.GetComponent<Animator>().SetTrigger("tackle");
        police.GetComponent<Animator>().SetTrigger("tackled");
        print("han");

        StartCoroutine(WaitForKilled(police, triggerObject, objectToOpen, canDie));
    }

    // Takes this takedown's guard, trigger and settings, which another trigger may rebind
    // during the waits.
    IEnumerator WaitForKilled(Transform police, TakeDownTrigger triggerObject, GameObject objectToOpen, bool canDie)
    {
        // Waits five seconds for the tackle animation. With canDie set, the guard's health is
        // zeroed, Die is called, and three more seconds pass before the rest.
        yield return new WaitForSeconds(5);
        print("called");
        if (canDie)
        {					
		    police.GetComponent<FightingScript>().health=0;
            police.GetComponent<FightingScript>().Die();

            yield return new WaitForSeconds(3);
        }
        if (objectToOpen)
        {

            objectToOpen.SetActive(true);
        }

        if (objectsToGather.Length > 0)
        {
            GatherAround(police);
        }
        // Destroying the trigger removes this takedown spot for good.
        Destroy(triggerObject.gameObject);
    }

    void GatherAround(Transform police)
    {
        foreach (GameObject o in objectsToGather)
        {
            print("kar diya");
            // Any spline movement is stopped before each gatherer is pointed at the guard's
            // transform.
            if (o.GetComponent<FightingScript>().splineObj)
            {
                o.GetComponent<FightingScript>().splineObj.Stop();
            }

            o.GetComponent<FightingScript>().otherTarget = police;
            o.GetComponent<FightingScript>().canReachToOtherTarget = true;
        }
    }
}
