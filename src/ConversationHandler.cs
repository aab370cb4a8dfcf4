using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The conversation panel. A Conversation hands it its lines and the range to show; each line is
/// typed by the panel's AnimateText, whose okBtn is the panel's next button.
/// </summary>
public class ConversationHandler : MonoBehaviour
{
    public Text convText;
    [HideInInspector] public string[] convs;
    [HideInInspector] public int startingConvNum, endingConvNum;
    [HideInInspector] public GameObject convObject;
    private int currentConvNum;

    public void StartConversation()
    {
        currentConvNum = startingConvNum;
        ShowCurrentConv();
    }

    // Wired to the next button. The press after endingConvNum hands the player back.
    public void NextConversation()
    {
        if (currentConvNum < endingConvNum)
        {
            currentConvNum++;
            ShowCurrentConv();
        }
        else
        {
            convObject.GetComponent<Conversation>().TogglePlayerSettings(true);
        }
    }

    void ShowCurrentConv()
    {
        AnimateText animateText = GetComponent<AnimateText>();
        // The next button waits while the line types.
        if (animateText.okBtn)
        {
            animateText.okBtn.interactable = false;
        }
        animateText.DoTypeLetters(convs[currentConvNum], convText, true);
    }
}
