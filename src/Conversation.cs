/*
 * Runs a dialogue once, when the player first walks into this object's trigger. Start fills a
 * fixed table of lines. On entry it freezes the player, swaps the game UI for the conversation
 * panel, then gives the panel's ConversationHandler the lines, an index range and this object
 * before starting it. TogglePlayerSettings is public; called with true it reverses the swap.
 */
using UnityEngine;
using Invector.CharacterController;

public class Conversation : MonoBehaviour {

    public string[] convs;
    public GameObject GameUI;
    public GameObject conversationPanel;
    public GameObject GM;
    public int startingConvNum;
    private GameObject player;
    public int endingConvNum = 6;
    private bool isTriggered;
    public bool canComplete;

	// Use this for initialization
	void Start () {
        // Assigning here replaces anything set in the inspector, so startingConvNum and
        // endingConvNum can only pick from these 20 lines (indices 0 to 19).
        convs = new string[20];
        convs[0] = "Mark: I need your help.";
        convs[1] = "Michael: What do you want?";
        convs[2] = "Mark: I need a medicine to get the super human strength so I can escape from prison easily.";
        convs[3] = "Michael: No problem man, I will help you but I need the ingredients.";
        convs[4] = "Mark: What kind of ingredients?";
        convs[5] = "Michael: I needed couple of drugs to make that medicine.Get that drugs and I will provide you medicine.";
        convs[6] = "Mark: Okay,Thanks.";
        convs[7] = "Mark: I need your help.";
        convs[8] = "Watson: What do you want?";
        convs[9] = "Mark: I need some drugs to make the medicine.";
        convs[10] = "Watson: yes I can provide you drugs but as a payback I have a task for you.";
        convs[11] = "Mark: Whats that?";
        convs[12] = "Watson: You have to kill someone.";
        convs[13] = "Mark: Ok. I will come to you when the job is done.";
        convs[14] = "Mark: So I killed him, now give me the drugs.";
        convs[15] = "Watson: Good job, here are your drugs.";
        convs[16] = "Mark: Thanks.";
        convs[17] = "Mark: Here are the drugs you needed. Now give me my medicine.";
        convs[18] = "Michael: Here is your medicine.";
        convs[19] = "Mark: Thanks.";
    }

    void OnTriggerEnter(Collider other)
    {
        // isTriggered makes the dialogue start once, so later entries by the player are ignored.
        if (other.CompareTag("Player") && !isTriggered)
        {
            player = other.gameObject;
            // player must be stored first because TogglePlayerSettings reads it. Passing false
            // locks movement and shows the panel before the conversation starts.
            TogglePlayerSettings(false);

            SetValues();
            isTriggered = true;
        }
    }

    void SetValues()
    {
      ConversationHandler cnH =  conversationPanel.GetComponent<ConversationHandler>();
        cnH.convs = convs;
        cnH.startingConvNum = startingConvNum;
        cnH.endingConvNum = endingConvNum;
        cnH.convObject = this.gameObject;
        cnH.StartConversation();
    }

   public void TogglePlayerSettings(bool currentState)
    {
        player.GetComponent<vTopDownController>().stopMove = !currentState;
        player.GetComponent<vTopDownController>().LockMovement = !currentState;
        GameUI.SetActive(currentState);
        conversationPanel.SetActive(!currentState);

        // Only the restoring call (true) on an object with canComplete set ends the level;
        // otherwise closing the dialogue just returns control.
        if(currentState && canComplete)
        {
            GM.GetComponent<ScriptManager>().LevelComplete();
        }
    }
}
