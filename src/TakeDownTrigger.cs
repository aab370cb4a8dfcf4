/*
 * Marks a takedown spot. When the player enters, it shows the shared tackle button and loads it
 * with this spot's player, guard, positions and options; leaving hides the button. After
 * isTriggered is set by the takedown, entering and leaving no longer do anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class TakeDownTrigger : MonoBehaviour
{
    public GameObject btnTackle, currentObject;
    public Transform player;
    public Transform police;
    public Transform nearPos;
    public bool isTriggered;
    TakeDownAttack takeDown;
    public bool canDieObject = true;

    void Start()
    {
        // Cached once, so btnTackle must carry a TakeDownAttack.
        takeDown = btnTackle.GetComponent<TakeDownAttack>();
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the assigned player transform counts; other colliders are ignored.
        if (other.transform == player)
        {
            if (!isTriggered)
            {
                btnTackle.SetActive(true);
                // TackleAttack hides the shared button's Image.
                btnTackle.GetComponent<Image>().enabled = true;

                takeDown.player = player;
                takeDown.police = police;

                // Empty ones clear the previous trigger's values on the shared button.
                takeDown.objectToOpen = currentObject;
                takeDown.nearPos = nearPos;

                takeDown.canDie = canDieObject;

                // Lets the attack mark this trigger as used and destroy it afterwards.
                takeDown.triggerObject = this;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform == player)
        {
            if (!isTriggered)
            {
                btnTackle.SetActive(false);
            }
        }
    }
}
