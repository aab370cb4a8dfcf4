/*
 * Acts as a waypoint for the player. A non-final point activates the next task, if one is set, and
 * destroys itself. The final point completes the level through ScriptManager.
 */
using UnityEngine;

public class DestinationReached : MonoBehaviour {


    public GameObject nextTask;
    public GameObject Gm;
    public bool isFinalTask;



     void OnTriggerEnter(Collider other)
    {      
        if (other.CompareTag("Player"))
        {
            if (isFinalTask)
            {
                ScriptManager sm = Gm.GetComponent<ScriptManager>();
                if (sm.level.Equals(1)) {
                  other.GetComponent<Animator>().SetTrigger("sit");
                  
                }
                
                // The final point is never destroyed, so each entry calls LevelComplete again.
                sm.LevelComplete();
            }
            else
            {
                if (nextTask)
                {
                    nextTask.SetActive(true);
                }
                Destroy(gameObject);
            }
        }

       


    }

    
}
