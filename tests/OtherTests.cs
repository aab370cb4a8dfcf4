/*
 * Exercises four gameplay components on their own: a triggered conversation inside a level, a
 * following camera, a key-driven screenshot writer and the applying of saved item choices. Each
 * test wires the component's public fields by hand, lets the engine run frames or seconds, and
 * checks the resulting text, transforms, files or active flags. The conversation test relies on
 * the game manager, player and collider set up by BuildLevel and StartLevel.
 */
using System.IO;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The conversation, the camera, the screenshot and the selected items.
public class OtherTests : GameTest
{
    [Fact]
    public void AConversationShowsItsLinesInTurnThenFreesThePlayerAndCompletesTheLevel()
    {
        BuildLevel(3);
        GameObject panel = Hidden("ConversationPanel");
        ConversationHandler handler = panel.AddComponent<ConversationHandler>();
        handler.convText = Add<Text>("Line", panel);
        Button next = Add<Button>("Next", panel);
        panel.AddComponent<AnimateText>().okBtn = next;
        Conversation talk = Add<Conversation>("Watson");
        talk.GameUI = gm.gameUIContainer;
        talk.conversationPanel = panel;
        talk.GM = gm.gameObject;
        // The range 7 to 9 yields the three lines checked below, and one more advance after the
        // third ends the talk.
        talk.startingConvNum = 7;
        talk.endingConvNum = 9;
        talk.canComplete = true;
        StartLevel();

        // Entering the trigger with the player's collider locks the controller, hides the game UI
        // and opens the panel.
        talk.gameObject.SendMessage("OnTriggerEnter", playerCollider);
        vTopDownController controller = player.GetComponent<vTopDownController>();
        Assert.True(controller.stopMove && controller.LockMovement);
        Assert.False(gm.gameUIContainer.activeSelf);
        Assert.True(panel.activeSelf);
        // The next button stays off while a line animates, so each RunUntil waits for the text to
        // finish before reading it.
        Assert.False(next.interactable);
        RunUntil(() => next.interactable);
        Assert.Equal("Mark: I need your help.", handler.convText.text);

        handler.NextConversation();
        Assert.False(next.interactable);
        RunUntil(() => next.interactable);
        Assert.Equal("Watson: What do you want?", handler.convText.text);
        handler.NextConversation();
        RunUntil(() => next.interactable);
        Assert.Equal("Mark: I need some drugs to make the medicine.", handler.convText.text);
        Assert.True(panel.activeSelf);

        // Advancing past the last line frees the player and hides the panel, and because
        // canComplete is set the level completes about two seconds later.
        handler.NextConversation();
        Assert.False(controller.stopMove || controller.LockMovement);
        Assert.False(panel.activeSelf);
        Assert.InRange(RunUntil(() => gm.levelCompleteContainer.activeSelf), 1.9f, 2.1f);
    }

    [Fact]
    public void TheCameraFollowsFromBehindAtTheViewAngleAndBobsWhenItMayShake()
    {
        Transform target = new GameObject("Player").transform;
        target.position = new Vector3(10, 0, 10);
        target.eulerAngles = new Vector3(0, 90, 0);
        SmoothFollow cam = Add<SmoothFollow>("Camera");
        cam.target = target;
        // Ten seconds lets the smoothing settle. With the target at (10, 0, 10) facing +x, the
        // camera ends 10 units behind at x 0, 5 units up, pitched 24 degrees and yawed 90 to match
        // the target.
        Run(10);

        Assert.Equal(0, cam.transform.position.x, 2);
        Assert.Equal(5, cam.transform.position.y, 2);
        Assert.Equal(10, cam.transform.position.z, 2);
        Assert.Equal(24, cam.transform.eulerAngles.x, 2);
        Assert.Equal(90, cam.transform.eulerAngles.y, 2);

        // With shaking on, the height rises slightly over ten frames, peaking between 5.001 and
        // 5.01.
        cam.canShake = true;
        float highest = 0;
        for (int frame = 0; frame < 10; frame++)
        {
            Engine.Step(Frame);
            highest = System.Math.Max(highest, cam.transform.position.y);
        }
        Assert.InRange(highest, 5.001f, 5.01f);
    }

    [Fact]
    public void KeyKWritesNumberedScreenshots()
    {
        // The counter starts at 7, so one press of K writes Screenshot7.png and raises the counter
        // to 8.
        PlayerPrefs.SetInt("Screenshot", 7);
        Add<CaptureScreen>("Camera");
        Engine.Step(Frame);
        Input.PressKey(KeyCode.K);
        Engine.Step(Frame);
        Engine.Step(Frame);

        Assert.True(File.Exists("Screenshot7.png"));
        Assert.False(File.Exists("Screenshot8.png"));
        Assert.Equal(8, PlayerPrefs.GetInt("Screenshot"));
        // The file is removed so later runs do not find it left over.
        File.Delete("Screenshot7.png");
    }

    [Fact]
    public void SavedSelectionsAreAppliedOnAwake()
    {
        // Skin 1 picks the second texture, weapon 2 picks Knife at index 1, and hat 1 picks Helmet
        // at index 1. So saved weapon indices are one above array positions, while hat indices are
        // not.
        PlayerPrefs.SetInt("SelectedSkin", 1);
        PlayerPrefs.SetInt("SelectedWeapon", 2);
        PlayerPrefs.SetInt("SelectedHat", 1);
        EnableSeletedItem skin = Add<EnableSeletedItem>("Body");
        // TextureType makes this item set the renderer's main texture instead of toggling objects.
        skin.TextureType = true;
        skin.ItemPlayerPrefName = "Skin";
        skin.TextureItems = new[] { new Texture(), new Texture() };
        skin.gameObject.AddComponent<SkinnedMeshRenderer>();
        EnableSeletedItem weapon = Add<EnableSeletedItem>("Hand");
        weapon.ItemPlayerPrefName = "Weapon";
        weapon.Items = new[] { Hidden("Bat"), Hidden("Knife") };
        weapon.defaultWeapon = Hidden("Fists");
        EnableSeletedItem hat = Add<EnableSeletedItem>("Head");
        hat.ItemPlayerPrefName = "Hat";
        // Cap starts active, which shows that unselected items are switched off rather than left
        // as they were.
        hat.Items = new[] { new GameObject("Cap"), Hidden("Helmet") };
        Engine.Step(Frame);

        Assert.Same(skin.TextureItems[1], skin.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
        Assert.True(weapon.Items[1].activeSelf);
        Assert.False(weapon.Items[0].activeSelf || weapon.defaultWeapon.activeSelf);
        Assert.False(hat.Items[0].activeSelf);
        Assert.True(hat.Items[1].activeSelf);

        // A saved weapon of 0 selects none of the items, so the default weapon is shown instead.
        PlayerPrefs.SetInt("SelectedWeapon", 0);
        EnableSeletedItem unarmed = Add<EnableSeletedItem>("OtherHand");
        unarmed.ItemPlayerPrefName = "Weapon";
        unarmed.defaultWeapon = Hidden("Fists");
        Engine.Step(Frame);
        Assert.True(unarmed.defaultWeapon.activeSelf);
    }
}
