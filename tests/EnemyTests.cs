/*
 * Exercises the enemy's fighting script, the takedown button and trigger, and the prisoner-death
 * police alert on small built scenes. Each test builds a level through the shared base class,
 * places enemies with Enemy and calls StartLevel. It then drives the enemy by setting fields,
 * sending OnTriggerEnter or OnTriggerExit through SendMessage and stepping frames with Run or
 * RunUntil. Results are read from Animator flags, positions, health, the health bar's scale,
 * spawned clones and the game manager's kill count. Timing checks use ranges because each frame is
 * a fixed tenth of a second.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// The enemy, the takedown and the police alert.
public class EnemyTests : GameTest
{
    [Fact]
    public void AStandingPlayerInRangeIsChasedAndAttackedUntilThePlayerDies()
    {
        // The player starts at the level's start point (5, 0, 5), so the guard at (5, 0, 10) is 5
        // m away. With canCheckCrouch set and the player crouching, one second passes with no
        // attack, and the guard stays at z 10.
        BuildLevel(3);
        FightingScript enemy = Enemy("Guard", new Vector3(5, 0, 10));
        enemy.canCheckCrouch = true;
        player.GetComponent<vTopDownController>().crouch = true;
        StartLevel();
        Run(1);
        Assert.False(enemy.startAttack);
        Assert.Equal(10, enemy.transform.position.z);

        // Once the player stands, the guard attacks within half a second, plays its run animation
        // and moves from z 10 toward the player, to between 8 and 9.9.
        player.GetComponent<vTopDownController>().crouch = false;
        Run(0.5f);
        Animator anim = enemy.GetComponent<Animator>();
        Assert.True(enemy.startAttack);
        Assert.True(anim.GetBool("run"));
        Assert.InRange(enemy.transform.position.z, 8, 9.9f);
        // Two more seconds bring it into reach: it switches from run to attack and stops 1 to 1.3
        // m from the player.
        Run(2);
        Assert.True(anim.GetBool("attack"));
        Assert.False(anim.GetBool("run"));
        Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 1, 1.3f);

        // Once the player is dead and moved to (5, 0, 0), the guard drops its attack and does not
        // follow, ending 6 to 7 m away.
        player.GetComponent<PlayerHealth>().die = true;
        player.transform.position = new Vector3(5, 0, 0);
        Run(1);
        Assert.False(anim.GetBool("attack"));
        Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 6, 7);
    }

    [Fact]
    public void HandHitsCountOnlyWhileTheMeleeManagerAppliesDamageAndWeaponsAddFive()
    {
        // The guard stands at (40, 0, 0), far from the player, so only the trigger messages sent
        // below act on it.
        BuildLevel(3);
        FightingScript enemy = Enemy("Guard", new Vector3(40, 0, 0));
        StartLevel();
        Collider hand = Touching("Hand", "PlayerHand");

        // A hand collider tagged PlayerHand does nothing while the melee manager's applyDamage is
        // false: health stays 100 and no attack starts.
        enemy.gameObject.SendMessage("OnTriggerEnter", hand);
        Assert.Equal(100, enemy.health);
        Assert.False(enemy.startAttack);
        player.GetComponent<vMeleeManager>().applyDamage = true;
        // With applyDamage on, a hand hit on level 3 costs 8 health (100 to 92). It provokes the
        // guard, sets its attacked flag, plays a hit sound and spawns a blood clone, and the
        // health bar's first child scales to 92 / 100 = 0.92.
        enemy.gameObject.SendMessage("OnTriggerEnter", hand);
        Assert.Equal(92, enemy.health);
        Assert.True(enemy.startAttack);
        Assert.True(enemy.GetComponent<Animator>().GetBool("attacked"));
        Assert.True(enemy.GetComponent<AudioSource>().isPlaying);
        Assert.True(GameObject.Find("Blood(Clone)"));
        Assert.Equal(0.92f, enemy.transform.FindChild("HealthBg").GetChild(0).localScale.x, 3);

        // A collider tagged Weapon costs 13, the hand's 8 plus 5, taking health from 92 to 79.
        enemy.gameObject.SendMessage("OnTriggerEnter", Touching("Knife", "Weapon"));
        Assert.Equal(79, enemy.health);
        // The blood clone is gone 2.1 s later.
        Run(2.1f);
        Assert.False(GameObject.Find("Blood(Clone)"));
    }

    [Fact]
    public void DeathTurnsTheEnemyIntoARagdollCountsTheKillAndOpensItsObjects()
    {
        // Level 6. An Arm child with its own Rigidbody and box collider stands for a ragdoll limb,
        // and a hidden Door and a Wall are the objects to open and close.
        BuildLevel(6);
        FightingScript enemy = Enemy("Washroom", new Vector3(40, 0, 0));
        Rigidbody limb = Add<Rigidbody>("Arm", enemy.gameObject);
        Collider limbCollider = limb.gameObject.AddComponent<BoxCollider>();
        enemy.objectToOpen = Hidden("Door");
        enemy.objectToClose = new GameObject("Wall");
        StartLevel();
        // At start the limbs are kinematic triggers, while the enemy's own Rigidbody is not
        // kinematic.
        Assert.True(limb.isKinematic && limbCollider.isTrigger);
        Assert.False(enemy.GetComponent<Rigidbody>().isKinematic);

        // With 10 health, a 13-point weapon hit kills it, and health is clamped to 0 rather than
        // -3. The kill count rises to 1 and the limbs turn physical. The script, Animator,
        // NavMeshAgent and box collider switch off, the health bar hides, objectToOpen shows and
        // objectToClose hides.
        enemy.health = 10;
        enemy.gameObject.SendMessage("OnTriggerEnter", Touching("Knife", "Weapon"));
        Assert.True(enemy.die);
        Assert.Equal(0, enemy.health);
        Assert.Equal(1, gm.killCount);
        Assert.False(limb.isKinematic || limbCollider.isTrigger);
        Assert.False(enemy.enabled || enemy.GetComponent<Animator>().enabled || enemy.GetComponent<NavMeshAgent>().enabled);
        Assert.False(enemy.GetComponent<BoxCollider>().enabled);
        Assert.False(enemy.transform.FindChild("HealthBg").gameObject.activeSelf);
        Assert.True(enemy.objectToOpen.activeSelf);
        Assert.False(enemy.objectToClose.activeSelf);

        // Calling Die on an enemy that is already dead leaves the kill count at 1.
        enemy.Die();
        Assert.Equal(1, gm.killCount);
    }

    [Fact]
    public void SentToAnotherTargetItWalksThereWaitsSixSecondsAndWalksBackAndASeatSeatsIt()
    {
        // The prisoner at (20, 0, 0) is sent to a body 5 m away as soon as the level starts, so it
        // runs instead of playing its idle animation.
        BuildLevel(3);
        FightingScript enemy = Enemy("Prisoner", new Vector3(20, 0, 0));
        enemy.animName = "idle";
        enemy.otherTarget = new GameObject("Body").transform;
        enemy.otherTarget.position = new Vector3(25, 0, 0);
        enemy.canReachToOtherTarget = true;
        StartLevel();
        Animator anim = enemy.GetComponent<Animator>();
        Assert.True(anim.GetBool("run"));
        Assert.False(anim.GetBool("idle"));

        // After 1.5 s it is within 1 m of the target and has stopped running; five more seconds
        // leave it exactly where it arrived.
        Run(1.5f);
        Vector3 arrived = enemy.transform.position;
        Assert.InRange(Vector3.Distance(arrived, enemy.otherTarget.position), 0, 1);
        Assert.False(anim.GetBool("run"));
        Run(5);
        Assert.Equal(arrived, enemy.transform.position);
        // Within 2.5 s more it is back within 1 m of its start, and its idle animation is on
        // again.
        Run(2.5f);
        Assert.InRange(Vector3.Distance(enemy.transform.position, new Vector3(20, 0, 0)), 0, 1);
        Assert.True(anim.GetBool("idle"));

        // An untagged collider named Seat moves the enemy onto the seat's x of 3 and turns off
        // root motion.
        Collider seat = Touching("Seat");
        seat.transform.position = new Vector3(3, 0, 3);
        enemy.gameObject.SendMessage("OnTriggerEnter", seat);
        Assert.Equal(3, enemy.transform.position.x);
        Assert.False(anim.applyRootMotion);
    }

    /// <summary>
    /// Wires a takedown trigger to the shared button, the player, the guard it serves and the
    /// object it reveals; callers set nearPos where they need it.
    /// </summary>
    TakeDownTrigger Trigger(TakeDownAttack button, FightingScript guard, GameObject opens)
    {
        TakeDownTrigger trigger = Add<TakeDownTrigger>(guard.name + "Trigger");
        trigger.btnTackle = button.gameObject;
        trigger.player = player.transform;
        trigger.police = guard.transform;
        trigger.currentObject = opens;
        return trigger;
    }

    [Fact]
    public void ATakedownKillsTheGuardAndTheNextGuardsTriggerOffersTheButtonAgain()
    {
        // One button serves both guards, so each trigger the player enters points it at that
        // trigger's guard. The button starts hidden, and the Guard1 takedown later sends Gatherer
        // to the body and reveals Cell.
        BuildLevel(3);
        TakeDownAttack button = Add<TakeDownAttack>("TackleButton");
        Image image = button.gameObject.AddComponent<Image>();
        button.gameObject.SetActive(false);
        FightingScript gatherer = Enemy("Gatherer", new Vector3(40, 0, 0));
        button.objectsToGather = new[] { gatherer.gameObject };
        FightingScript guard = Enemy("Guard1", new Vector3(30, 0, 0));
        GameObject cell = Hidden("Cell");
        TakeDownTrigger first = Trigger(button, guard, cell);
        first.nearPos = new GameObject("NearGuard1").transform;
        first.nearPos.position = new Vector3(29, 0, 0);
        FightingScript guard2 = Enemy("Guard2", new Vector3(50, 0, 0));
        TakeDownTrigger second = Trigger(button, guard2, null);
        StartLevel();

        // Entering then leaving the trigger hides the button again; entering once more shows it
        // and aims it at Guard1.
        first.gameObject.SendMessage("OnTriggerEnter", playerCollider);
        first.gameObject.SendMessage("OnTriggerExit", playerCollider);
        Assert.False(button.gameObject.activeSelf);
        first.gameObject.SendMessage("OnTriggerEnter", playerCollider);
        Assert.True(button.gameObject.activeSelf);
        Assert.Same(guard.transform, button.police);

        // The takedown hides the button image, moves the player to nearPos at x 29 and sets the
        // tackle and tackled flags.
        button.TackleAttack();
        Assert.False(image.enabled);
        Assert.Equal(29, player.transform.position.x);
        Assert.True(player.GetComponent<Animator>().GetBool("tackle"));
        Assert.True(guard.GetComponent<Animator>().GetBool("tackled"));
        // The guard dies between 4.9 and 5.1 s after the takedown starts.
        Run(4.9f);
        Assert.False(guard.die);
        // The next guard's trigger offers the button while the first takedown still runs.
        second.gameObject.SendMessage("OnTriggerEnter", playerCollider);
        Assert.True(button.gameObject.activeSelf && image.enabled);
        Assert.Equal("Guard2", button.police.name);
        Run(0.2f);
        Assert.True(guard.die);
        // The first trigger is destroyed once its takedown ends, and a destroyed object tests
        // false, so RunUntil waits for that. Then the cell shows and the gatherer heads for the
        // dead guard, while the second trigger and Guard2 remain.
        RunUntil(() => !first);
        Assert.True(cell.activeSelf);
        Assert.Same(guard.transform, gatherer.otherTarget);
        Assert.True(gatherer.canReachToOtherTarget);
        Assert.True(second && !guard2.die);

        // The second trigger has no nearPos: its takedown leaves the player where it stands.
        player.transform.position = new Vector3(48, 0, 0);
        button.TackleAttack();
        Assert.Equal(48, player.transform.position.x);
    }

    [Fact]
    public void APrisonersDeathOnLevelFourSendsThePoliceAndRunsTheCutscene()
    {
        // Level 4: a prisoner carrying the alert component, pointed at the police, the player, the
        // manager and a hidden cutscene.
        BuildLevel(4);
        FightingScript police = Enemy("Police", new Vector3(40, 0, 0));
        FightingScript prisoner = Enemy("Prisoner", new Vector3(30, 0, 0));
        AlertPoliceOnPrionerDie alert = prisoner.gameObject.AddComponent<AlertPoliceOnPrionerDie>();
        alert.police = police.gameObject;
        alert.player = player;
        alert.GM = gm.gameObject;
        alert.cutSceneObj = Hidden("Cutscene");
        alert.canStart = true;
        gm.fadeObj = Hidden("Fade");
        StartLevel();

        // The prisoner's death sends the police toward the player at once; within a second it has
        // left x 40.
        prisoner.Die();
        Assert.True(police.canReachToOtherTarget);
        Assert.Same(player.transform, police.otherTarget);
        Run(1);
        Assert.True(police.transform.position.x < 40);
        // A fade clone appears first while the cutscene stays hidden, and the cutscene shows about
        // 2 s after that.
        RunUntil(() => GameObject.Find("Fade(Clone)"));
        Assert.False(alert.cutSceneObj.activeSelf);
        Assert.InRange(RunUntil(() => alert.cutSceneObj.activeSelf), 1.9f, 2.1f);
    }
}
