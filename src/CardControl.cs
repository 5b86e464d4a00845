using UnityEngine;
using System.Collections;

/// <summary>
/// What the enemy, the friend and the prop share: rising onto the card like the player, turning,
/// and the idle and attack animations with their sound.
/// </summary>
public class CardControl : MonoBehaviour
{
    public bool canPlaySound = false;
    public float attackDelay;
    public AudioClip attackClip;

    protected Animator anim;
    protected AudioSource source;
    protected Coroutine routine;
    int idle;
    int attack;

    protected virtual void Awake()
    {
        anim = GetComponent<Animator>();
        idle = Animator.StringToHash("Idle");
        attack = Animator.StringToHash("Attack");
        source = gameObject.AddComponent<AudioSource>();
    }

    public void GoUpNow()
    {
        StartCoroutine(GoUp());
    }

    IEnumerator GoUp()
    {
        // Rises at one unit per second until local height reaches 0.1, for three seconds at most.
        float duration = 0f;
        while (transform.localPosition.y < .1f && duration <= 3f)
        {
            transform.Translate(new Vector3(0f, 1f * Time.deltaTime, 0f), Space.Self);
            duration += Time.deltaTime;
            yield return null;
        }
        canPlaySound = true;
        Landed();
    }

    protected virtual void Landed()
    {
    }

    public void Idle()
    {
        anim.SetTrigger(idle);
    }

    protected void Attack()
    {
        anim.SetTrigger(attack);
        if (canPlaySound)
        {
            source.PlayOneShot(attackClip);
        }
    }

    /// <summary>
    /// Turns about Y to face the point, as Trackable turns a character toward the camera.
    /// </summary>
    protected void Face(Vector3 point)
    {
        Vector3 relative = transform.InverseTransformPoint(point);
        float angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;
        transform.localRotation *= Quaternion.Euler(new Vector3(0, angle, 0));
    }

    /// <summary>
    /// Stops the attack and its sound and goes back to the rest spot on the card, idle.
    /// </summary>
    public virtual void StopAttacking()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        source.Stop();
        transform.localPosition = new Vector3(0f, 0.15f, 0f);
        Idle();
    }

    public void OnDisable()
    {
        StopAllCoroutines();
    }
}
