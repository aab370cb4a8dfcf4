/*
 * Drives an enemy that may idle or follow a spline, notices the player, then chases and attacks
 * with a NavMeshAgent. Start caches components and records the spawn position. Each frame, Update
 * either attacks once startAttack is set, or walks to otherTarget and, six seconds after arriving,
 * back to spawn. Hits arrive through OnTriggerEnter and go to ApplyDamage, which calls Die at zero
 * health. Die ragdolls the body, updates the ScriptManager kill count and slows time after the
 * last kill, which IncreaseTimeScale restores.
 */
using UnityEngine;
using System.Collections;

public class FightingScript : MonoBehaviour {

    private Animator anim;
    private UnityEngine.AI.NavMeshAgent agent;
    public float health = 100f;
    public float damage = 8f;
    public float range = 1.3f;
    public float maxRange = 10f;
    public float weaponDamageToPlayer;
    public float handDamageToPlayer = 2f;
    [HideInInspector]
    public bool die;
    public AudioClip[] hitSounds;
    public Transform player;
    public Transform otherTarget;
    public GameObject healthBar;
    public GameObject gameManager;
    public string animName = string.Empty;
    public GameObject bloodObj;
    public bool isBoss;
    public bool canPatrol;
    public bool canReachToOtherTarget;
    public bool canCheckCrouch;
    public bool startAttack;
    public GameObject objectToOpen;
    public GameObject objectToClose;
    private float startHealth;
    private PlayerHealth pHController;
    private Invector.CharacterController.vTopDownController pController;
    [HideInInspector]
    public SWS.splineMove splineObj;
    private GameObject currentPos;
    private bool isReturned;
    private bool isInitialAnimFalse;
    private bool isAnimSet;

    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        player = gameManager.GetComponent<ScriptManager>().player.transform;
	    // GetComponentsInChildren includes this object itself, so SwitchRagdoll has to skip the
	    // root. Passing false here keeps the limbs kinematic triggers until death.
	    SwitchRagdoll(GetComponentsInChildren<Rigidbody>(), GetComponentsInChildren<Collider>(), false);
       startHealth = health;
        pHController = player.GetComponent<PlayerHealth>();
        pController = player.GetComponent<Invector.CharacterController.vTopDownController>();

        if (canPatrol)
        {
            splineObj = GetComponent<SWS.splineMove>();
        }

        if (!string.IsNullOrEmpty(animName))
        {
            anim.SetBool(animName, true);
        }
        
        // An empty marker keeps the spawn position, since the enemy itself moves. ReturnToOrigPos
        // later makes it the otherTarget.
        currentPos = new GameObject();
        currentPos.transform.position = this.transform.position;

        healthBar = transform.FindChild("HealthBg").GetChild(0).gameObject;
	}

    void CalculateDamageBasedOnLevel()
    {
        int level = gameManager.GetComponent<ScriptManager>().level;
        // Integer division: level 1 adds 0, level 3 adds 1 and level 4 adds 2.
        handDamageToPlayer += level / 2;
    }
	
	// Update is called once per frame
	void Update () {
        float dist = Vector3.Distance(transform.position,player.position);
        // A player seen between range and maxRange while standing triggers the attack. A crouching
        // player can pass without provoking it.
        if (dist > range && dist < maxRange && canCheckCrouch)
        {
            CheckPlayerCrouch();
        }

        if (player && startAttack)
        {
            if (!agent.enabled)
            {
                agent.enabled = true;
            }
            if (splineObj)
            {
                splineObj.Stop();
            }
            
            if (!pHController.die && !die)
            {
                SetFollow(dist);
            }
            else
            {
                agent.Stop();
                anim.SetBool("attack", false);
                anim.SetBool("run", false);
            }
        }else if (otherTarget && canReachToOtherTarget)
        {
            if (Vector3.Distance(transform.position, otherTarget.position) > 1)
            {
                if (!agent.enabled)
                {
                    agent.enabled = true;
                }

                if (!isAnimSet)
                {
                    anim.SetBool(animName, false);
                    anim.SetBool("run", true);
                    isAnimSet = true;
                }
                
                agent.Resume();
                agent.SetDestination(otherTarget.position);
            }
            else
            {
                if (isAnimSet)
                {
                    anim.SetBool("run", false);
                    isAnimSet = false;
                }
                agent.Stop();
                // Clearing the flag halts this branch until ReturnToOrigPos re-enables it six
                // seconds later, with the spawn marker as the target.
                canReachToOtherTarget = false;
                if (!isReturned)
                {
                    StartCoroutine(ReturnToOrigPos());
                }else
                {
                    anim.SetBool(animName, true);
                    canReachToOtherTarget = false;
                }  
            }
        }

        // Every enabled enemy nudges the time scale here each frame, on top of EaseTimeScale, so
        // slow motion wears off faster while more enemies are active.
        IncreaseTimeScale();
	}

    void CheckRayCastHit()
    {
    }

    void CheckPlayerCrouch()
    {
        if (!pController.crouch)
        {
            startAttack = true;
        }
    }

    IEnumerator ReturnToOrigPos()
    {
        yield return new WaitForSeconds(6);     
        canReachToOtherTarget = true;
        isReturned = true;
        otherTarget = currentPos.transform;
    }

    void SetFollow(float dist)
    {
        // Within range the enemy stops and faces the player. isAnimSet, set while chasing, lets
        // the attack animation switch on once per arrival. At exactly range, or beyond maxRange,
        // neither branch runs and the current state stays.
        if (dist < range)
        {
            agent.Stop();
            transform.LookAt(player);

            if (isAnimSet)
            {
                ToggleAttack(true);
                isAnimSet = false;
            }
        }
        else if (dist > range && dist < maxRange)
        {
            transform.LookAt(player);
            agent.SetDestination(player.position);
            agent.Resume();
            if (!isAnimSet)
            {
                ToggleAttack(false);
                isAnimSet = true;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // A fist only counts while the player's vMeleeManager reports applyDamage. With default
        // values a punch costs 8 health and a weapon 13. Either hit provokes the enemy even if it
        // had not seen the player.
        if (other.gameObject.tag.Equals("PlayerHand") && player.GetComponent<vMeleeManager>().applyDamage)
        {
            ApplyDamage(damage);
            startAttack = true;
        }
        else if (other.gameObject.tag.Equals("Weapon"))
        {
            print(other.gameObject);
            ApplyDamage((damage+5));
            startAttack = true;
        }else if (other.name.Equals("Seat"))
        {
            anim.applyRootMotion = false;
            transform.position = other.transform.position;
            anim.SetBool("walk", false);
        }
    }

    void ToggleAttack(bool isAttack)
    {
        anim.SetBool("attack", isAttack);
        anim.SetBool("run", !isAttack);
        anim.SetBool(animName, false);
    }



    /// <summary>
    /// The parameter shadows the damage field, so each caller chooses the amount. The bar's x scale
    /// is the remaining fraction: for example, 100 start health minus 8 gives 0.92.
    /// </summary>
    void ApplyDamage(float damage)
    {
        health -= damage;
        BloodEffect();
        HitSound();

        if (health <= 0)
        {
            health = 0;
            Die();
        }
        else
        {
            anim.SetTrigger("attacked");
        }
        healthBar.transform.localScale = new Vector3(health / startHealth, 1, 1.5f);
    }

    public void Die()
    {
        if (!die)
        {
            if (gameManager.GetComponent<ScriptManager>().level.Equals(4))
            {
                GetComponent<AlertPoliceOnPrionerDie>().AlertPolice();
            }
            print("gaya");
            // The agent and animator are disabled before the ragdoll switches on, so they stop
            // driving the body that physics now takes over.
            SetDieScene();
            SwitchRagdoll(GetComponentsInChildren<Rigidbody>(), GetComponentsInChildren<Collider>(), true);
            CheckLastKilled();
            die = true;
            healthBar.transform.parent.gameObject.SetActive(false);
            if (objectToOpen)
            {
                objectToOpen.SetActive(true);
            }
            if (objectToClose)
            {
                objectToClose.SetActive(false);
            }
        }
    }

    void CheckLastKilled()
    {
        ScriptManager sm = gameManager.GetComponent<ScriptManager>();
        sm.killCount++;
        // With totalKillCount 3, the third death shows the player's Arrow child and drops time to
        // 0.4 of normal speed.
        if(sm.killCount >= sm.totalKillCount)
        {
           player.FindChild("Arrow").gameObject.SetActive(true);
           Time.timeScale = 0.4f;
           // SetDieScene has disabled this script's Update, so a routine eases time back.
           StartCoroutine(EaseTimeScale());
        }
    }

    IEnumerator EaseTimeScale()
    {
        while (Time.timeScale < 1)
        {
            yield return null;
            // MoveTowards steps 0.08 per scaled second, so going from 0.4 to 1 takes 7.5 scaled
            // seconds. That is longer in real time, because deltaTime shrinks with the scale.
            IncreaseTimeScale();
        }
    }

    void BloodEffect()
    {
        GameObject effectObj = Instantiate<GameObject>(bloodObj, transform.position + new Vector3(0,0.5f,0), transform.rotation);
        Destroy(effectObj, 2);
    }

    void HitSound()
    {
        AudioSource audio = GetComponent<AudioSource>();
        // Random.Range with int bounds excludes the maximum, so any clip can play. hitSounds needs
        // at least one entry, and the object needs an AudioSource.
        audio.clip = hitSounds[Random.Range(0, hitSounds.Length)];
        audio.Play();
    }

    void SwitchRagdoll(Rigidbody[] rbs, Collider[] cols, bool onOff)
    {
        foreach (Rigidbody rb in rbs)
        {
            // Bodies and colliders on the root object, and colliders named TriggerPoint, are left
            // alone. Passing true makes the limbs dynamic and solid.
            if (rb != this.GetComponent<Rigidbody>())
            {
                rb.isKinematic = !onOff;
            }
        }
        foreach (Collider col in cols)
        {
            if (col.gameObject != this.gameObject && !col.name.Equals("TriggerPoint"))
            {
                col.isTrigger = !onOff;
            }
        }
    }

    void SetDieScene()
    {
        GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        anim.enabled = false;
        if(GetComponent<BoxCollider>())
            GetComponent<BoxCollider>().enabled = false;
        if(GetComponent<SphereCollider>())
            GetComponent<SphereCollider>().enabled = false;
        if(GetComponent<FightingScript>())
            GetComponent<FightingScript>().enabled = false;
    }

    void IncreaseTimeScale()
    {
        if (Time.timeScale < 1 && Time.timeScale > 0)
        {
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1, 0.08f * Time.deltaTime);
        }
    }

}
