/*
 * Drives one playable character standing on a tracked marker: it rises into place, looks for an
 * object tagged Enemy, and then either attacks it or loops idle attacks. GoUp ends by calling
 * SearchEnemy, and finding an enemy starts DelayedSearch, which steps the character closer and
 * tells the enemy to search for the player. AttackEnemy runs AttackRoutine, which counts hits and,
 * on the second, hides the enemy, clears the GameManager enemy flags and shows the win panel.
 * Attack starts the animation and the timed sound, trail and particle coroutines, whose handles
 * StopAttacking uses to cancel them. LateUpdate eases the facing toward the enemy, or toward the
 * main camera when there is none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerControl : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the most recently awoken instance is the one other scripts reach.
    /// </summary>
    public static PlayerControl Instance;

    [HideInInspector]
    public bool once = true;
    public bool moveonce = true;
    public Player player;
    public float speed;
    public float attackDelay;
    public float trailDelay;
    public bool canFight;
    /// <summary>
    /// Only switched on per attack when canFight is set; Awake and Idle switch them all off again.
    /// </summary>
    public MeleeWeaponTrail[] trail;
    public bool hasParticle;
    public ParticleSystem[] particles;
    public ParticleSystem chokiParticle;
    public float particleDelay;

    [Space(10)]
    public AudioClip[] attackClips;
    /// <summary>
    /// Seconds before the first attack clip in every audio coroutine, passed in by Attack.
    /// </summary>
    public float delay;
    public bool loop;
    public bool canPlaySound = false;
    /// <summary>
    /// Extra yaw, in degrees, added to the angle toward the enemy in LateUpdate, so the character
    /// can face slightly off the enemy.
    /// </summary>
    public float deltaAngle;

	void Awake (){

        Instance = this;
               

        // Trigger names are hashed once so the Animator calls below skip a string lookup each
        // time.
        anim = GetComponent<Animator>();

        idle = Animator.StringToHash("Idle");
        walk = Animator.StringToHash("Walk");
        attack = Animator.StringToHash("Attack");

        if(canFight)
        {
            foreach(MeleeWeaponTrail trails in trail)
            {
                trails.Emit = false;
                trails.enabled = false;
            }
            
        }
		
        // The AudioSource is added at runtime, so the prefab does not need one.
        source = gameObject.AddComponent<AudioSource>();
	}

    public void GoUpNow()
    {
        StartCoroutine(GoUp());
    }


    void LateUpdate(){

        // All three conditions must hold to face the enemy; if an enemy is hidden and the flags
        // are cleared, the character turns back toward the camera.
        if (GameManager.Instance.EnemyCreated && GameManager.Instance.EnemyFound && enemy != null)
        {
            if(!attackRotate)
            {
                // Converts the enemy position into this object's local space, so Atan2(x, z) gives
                // the yaw still needed, in degrees, with 0 meaning straight ahead.
                Vector3 relative = transform.InverseTransformPoint(enemy.transform.position);
                float angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;
                Vector3 targetAngles = new Vector3(0, angle + deltaAngle, 0);
                // Scaling the needed angle by deltaTime turns only part of the way each frame, so
                // the turn slows as it closes: 30 degrees left at a deltaTime of 0.02 turns 0.6
                // degrees this frame.
                Quaternion deltaRotation = Quaternion.Euler(targetAngles * Time.deltaTime);
                transform.localRotation *= deltaRotation;
            }
            else if(attackRotate)
            {
                // During a SportyShiva attack the character spins at a steady 90 degrees per
                // second instead of tracking the enemy.
                Vector3 targetAngles = new Vector3(0, 90, 0);
                Quaternion deltaRotation = Quaternion.Euler(targetAngles * Time.deltaTime);
                transform.localRotation *= deltaRotation;
            }
            
        }
        else
        {
             // With no enemy, the same partial turn aims at the main camera, so the character
             // faces the viewer.
             Vector3 relative = transform.InverseTransformPoint(Camera.main.transform.position);
             float angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;
             Vector3 targetAngles = new Vector3(0, angle, 0);
             Quaternion deltaRotation = Quaternion.Euler(targetAngles * Time.deltaTime);
             transform.localRotation *= deltaRotation;
        }
        
	}

    public GameObject enemy;
    public void SearchEnemy()
    {
        // Returns one active object tagged Enemy, or null when there is none.
        enemy = GameObject.FindGameObjectWithTag("Enemy");
        if (enemy != null)
        {
            Debug.Log("Enemy Searched " + enemy.name);
            GameManager.Instance.EnemyFound = true;
            // Two seconds later the character steps closer once and the enemy is told to search
            // for the player.
            StartCoroutine(DelayedSearch());

        }
        else
        {
            Debug.Log("Run Attack Animation");
            // With no enemy, the GameManager shows card info text 1 and the idle attack loop
            // starts.
            GameManager.Instance.ShowCardInfoText(1);

            RunAttackAnimation();
        }
    }

    Coroutine routine ;
    Coroutine particleRoutine;
    Coroutine trailRoutine;
    Coroutine audioRoutine;
    public void AttackEnemy()
    {
        // Looks up an enemy first; if none exists this starts the idle attack loop instead, and no
        // hit is counted.
        if(enemy == null)
        {
            SearchEnemy();
            if(enemy == null)
            {
                return;
            }
        }

        // Clears a pending Idle trigger so it cannot pull the Animator out of the attack that is
        // about to start.
        anim.ResetTrigger(idle);
        routine = StartCoroutine(AttackRoutine());
        Debug.Log("Start attacking enemy");
    }

    public void RunAttackAnimation()
    {

        // Only runs once the character has risen to a local y of 0 or more, as GoUp and
        // StopAttacking both leave it.
        if(transform.localPosition.y >= 0f)
        {
            Debug.Log("Start Attack Routine");
            anim.ResetTrigger(idle);
            // One idle attack loop at a time: the one held before is stopped first.
            if(routine != null)
            {
                StopCoroutine(routine);
            }
            routine = StartCoroutine(KeepAttacking());
        }
       
        
    }

    /// <summary>
    /// Once set by a finished fight, StopAttacking no longer restarts the idle attack loop.
    /// </summary>
    bool killed = false;

    /// <summary>
    /// Hits landed in the current fight; AttackRoutine ends the fight when it reaches 2.
    /// </summary>
    int count = 0;
    public void StopAttacking()
    {
        if(routine != null)
        {
            StopCoroutine(routine);
            StopCoroutine("KeepAttacking");
        }

        // Snaps the character back to its standing spot, a local height of 0.15 above the marker.
        transform.localPosition = new Vector3(0f, 0.15f, 0f);

        enemy = null;

        count = 0;

        // Lets the next fight's DelayedSearch step the character forward again.
        moveonce = true;
        attackRotate = false;

        anim.ResetTrigger(attack);
        Idle();

        if(audioRoutine != null)
        {
            StopCoroutine(audioRoutine);
            if(source)
            {
                source.Stop();
            }
        }

        if(!killed)
        {
            RunAttackAnimation();
        }

        if(particleRoutine != null)
        {
            StopCoroutine(particleRoutine);
        }

        if(trailRoutine != null)
        {
            StopCoroutine(trailRoutine);
        }

      
    }

    public void Stop()
    {
        StopAllCoroutines();
        count = 0;
    }

    IEnumerator KeepAttacking()
    {
        // Ends by itself as soon as an enemy is assigned; until then it attacks every attackDelay
        // seconds, but only after GoUp has allowed sound.
        while(enemy == null)
        {
            yield return new WaitForSeconds(attackDelay);
            Debug.Log("Can play Sound " + canPlaySound);

            if (canPlaySound)
            {
                Attack();
            }
        }
    }

    public string pointsTitle;
    public int points;

    AudioSource source;
    Animator anim;

    IEnumerator AttackRoutine()
    {
        if(enemy == null)
        {
            enemy = GameObject.FindGameObjectWithTag("Enemy");
        }

        Attack();
        // Incremented after Attack, even if the Animator was already attacking and Attack did
        // nothing.
        count++;

        if(player != Player.SmartShiva)
        {
            yield return new WaitForSeconds(1f);

            // For other characters, waits one second and then, if still in the Attack state, until
            // 90 percent of that clip has played.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            {
                yield return new WaitWhile(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9);
            }
        }
        else if(player == Player.SmartShiva)
        {
            // SmartShiva waits a fixed 3.5 seconds instead of watching the Animator.
            yield return new WaitForSeconds(3.5f);
        }


        if(count >= 2)
        {
            

            yield return new WaitForSeconds(1f);

            // Needs an EnemyControl on the enemy; the GameManager flags are cleared right after so
            // LateUpdate stops facing it.
            enemy.GetComponent<EnemyControl>().Hide();
            GameManager.Instance.EnemyCreated = false;
            GameManager.Instance.EnemyFound = false;
            enemy = null;


            // Set before StopAttacking so that call does not restart the idle attack loop.
            killed = true;


           
            StopAttacking();

            StartCoroutine(MoveOneStepBack());

            GameManager.Instance.SetPoints(points, pointsTitle);
            GameManager.Instance.PlayWinSound();

            chokiParticle.Play();
            GameManager.Instance.ShowWinPanel();
        }
        else if(count < 2 && enemy != null)
        {
            // Below two hits the turn passes to the enemy's own EnemyControl.AttackEnemy.
            enemy.GetComponent<EnemyControl>().AttackEnemy();
        }
    }

    IEnumerator MoveOneStepCloser()
    {
        float duration = 0f;
        // Moves forward at one unit per second for about 0.15 seconds, so roughly 0.15 units; the
        // exact distance depends on frame timing.
        while(duration < 0.15f)
        {
            duration += Time.deltaTime;
            transform.Translate(Vector3.forward * Time.deltaTime, Space.Self);
            yield return null;
        }
    }

    IEnumerator MoveOneStepBack()
    {
        float duration = 0f;
        while (duration < 0.2f)
        {
            duration += Time.deltaTime;
            transform.Translate(-Vector3.forward * Time.deltaTime, Space.Self);
            yield return null;
        }

        // The backward step is followed by a snap to the standing spot, so frame timing cannot
        // leave it off position.
        transform.localPosition = new Vector3(0f, 0.15f, 0f);
    }

    IEnumerator DelayedSearch()
    {
        yield return new WaitForSeconds(2f);

        // moveonce keeps repeated searches within one fight from stepping closer more than once.
        if(moveonce)
        {
            moveonce = false;
            StartCoroutine(MoveOneStepCloser());
        }

        if (enemy != null)
        {
            Debug.Log(enemy.name + " seacrch Player");
            enemy.GetComponent<EnemyControl>().SearchPlayer();
        }
    }

    IEnumerator GoUp()
    {
        GameManager.Instance.PlayCameraParticle();

        float duration = 0f;
        Debug.Log("One");
        // Rises at one unit per second until the local height reaches 0.1; starting from a height
        // of -0.2 this takes about 0.3 seconds.
        while (transform.localPosition.y < .1f)
        {

            transform.Translate(new Vector3(0f, 1f * Time.deltaTime, 0f), Space.Self);
            Debug.Log("Go Up " + transform.localPosition);

            // Adds only the frame's deltaTime per step, not the full wait, and is used as a cap on
            // the rise.
            duration += Time.deltaTime;

            yield return new WaitForSeconds(0.01f);


            // After about 3 seconds of rising the height is set directly to 0.11 and the loop
            // ends.
            if(duration > 3f)
            {
                Debug.Log("Two");
                Debug.Log("Break");
                transform.localPosition = new Vector3(0f, 0.11f, 0f);
                break;
            }
        }

       
        Debug.Log("Three");

        // Searching only after the rise keeps RunAttackAnimation's height check satisfied if no
        // enemy is found.
        SearchEnemy();
        // From here on Attack starts sounds and the idle loop starts attacks.
        canPlaySound = true;
        Debug.Log("Four");

        GameManager.Instance.StopCameraParticle();
       
        Debug.Log("Five");
    }

    IEnumerator EmitTrailAfterDelay(float sec)
    {
        yield return new WaitForSeconds(sec);
        foreach (MeleeWeaponTrail trails in trail)
        {
            trails.enabled = true;
            trails.Emit = true;
        }
    }

    IEnumerator PlayerParticleAfterDelay(float sec)
    {
        yield return new WaitForSeconds(sec);

        foreach(ParticleSystem particle in particles)
        {
            particle.Play(true);
        }
    }

    IEnumerator PlayAudioClips(bool loop , float delay)
    {
        // Plays only the first clip, once, and does nothing when the array is empty.
        if(attackClips.Length > 0)
        {
                yield return new WaitForSeconds(delay);
                source.PlayOneShot(attackClips[0]);
        }
    }


    /// <summary>
    /// These per-character sequences index attackClips[1], so those characters need at least two
    /// clips assigned; the waits time each clip to its attack animation.
    /// </summary>
    IEnumerator BoldShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(0.5f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator KungfuShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        yield return new WaitForSeconds(0.5f);
        source.PlayOneShot(attackClips[0]);
    }

    IEnumerator AmazingShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator BraveShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(1f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(2.75f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator CoolShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);

        yield return new WaitForSeconds(0.5f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(1.5f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator SmartShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(2f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator FriendlyShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(0.5f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator DynamicShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator ChampShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.25f);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.75f);
        source.PlayOneShot(attackClips[1]);
    }

    IEnumerator SuperShivaAudio(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.PlayOneShot(attackClips[0]);
        yield return new WaitForSeconds(.5f);
        source.PlayOneShot(attackClips[1]);
    }

    public bool attackRotate;

    IEnumerator StopAttackRotateAfterSec(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Ends the SportyShiva spin that Attack started.
        attackRotate = false;
    }

    int idle;
    int walk;
    int attack;
    int damage;
    int death;
    int skill;
    int stand;
    int knockback;
    int run;

    public void Idle ()
    {
        foreach (MeleeWeaponTrail trails in trail)
        {
            trails.Emit = false;
            trails.enabled = false;
        }
        anim.SetTrigger(idle);

    }

    public void Walk ()
    {
        // Triggers Walk only when not already walking, so the trigger is not queued again
        // mid-walk.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
           anim.SetTrigger(walk);
    }

    public void Attack ()
    {
        // Does nothing while the Animator is in Attack or Attack1, so repeated calls during one
        // swing start no second set of sounds, trails or particles.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
            {
                anim.SetTrigger(attack);


                if (player == Player.SportyShiva)
                {
                    attackRotate = true;
                    StartCoroutine(StopAttackRotateAfterSec(4f));
                }

                // One audio coroutine per Player value; any value not listed falls back to
                // PlayAudioClips.
                if (canPlaySound)
                {
                    if (player == Player.BoldShiva)
                    {
                        audioRoutine = StartCoroutine(BoldShivaAudio(delay));
                    }
                    else if (player == Player.KungfuShiva)
                    {
                        audioRoutine = StartCoroutine(KungfuShivaAudio(delay));
                    }
                    else if (player == Player.AmazingShiva)
                    {
                        audioRoutine = StartCoroutine(AmazingShivaAudio(delay));
                    }
                    else if (player == Player.CoolShiva)
                    {
                        audioRoutine = StartCoroutine(CoolShivaAudio(delay));
                    }
                    else if (player == Player.SmartShiva)
                    {
                        audioRoutine = StartCoroutine(SmartShivaAudio(delay));
                    }
                    else if (player == Player.FriendlyShiva)
                    {
                        audioRoutine = StartCoroutine(FriendlyShivaAudio(delay));
                    }
                    else if (player == Player.BraveShiva)
                    {
                        audioRoutine = StartCoroutine(BraveShivaAudio(delay));
                    }

                    else if (player == Player.DynamicShiva)
                    {
                        audioRoutine = StartCoroutine(DynamicShivaAudio(delay));
                    }
                    else if (player == Player.ChampShiva)
                    {
                        audioRoutine = StartCoroutine(ChampShivaAudio(delay));
                    }
                    else if (player == Player.SuperShiva)
                    {
                        audioRoutine = StartCoroutine(SuperShivaAudio(delay));
                    }

                    else
                    {
                        audioRoutine = StartCoroutine(PlayAudioClips(loop, delay));
                    }
                }
                if (canFight)
                {

                    // Trails and particles start after their own delays so they line up with the
                    // swing.
                    trailRoutine = StartCoroutine(EmitTrailAfterDelay(trailDelay));

                }

                if (hasParticle)
                {
                    particleRoutine = StartCoroutine(PlayerParticleAfterDelay(particleDelay));
                }
            }
    }

    public void OnDisable()
    {
        // Stops every coroutine when the component is disabled, so no timed sound, movement or
        // attack step runs afterwards.
        StopAllCoroutines();
    }
}
