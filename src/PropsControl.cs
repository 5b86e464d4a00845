using UnityEngine;
using System.Collections;

/// <summary>
/// A prop on its card: it rises like the characters, then plays its animation until the card is lost.
/// </summary>
public class PropsControl : CardControl
{
    int play;

    protected override void Awake()
    {
        base.Awake();
        play = Animator.StringToHash("Play");
    }

    protected override void Landed()
    {
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        while (true)
        {
            anim.SetTrigger(play);
            yield return new WaitWhile(() => anim.GetCurrentAnimatorStateInfo(0).IsName("Play"));
        }
    }

    public void StopAnim()
    {
        StopAllCoroutines();
        Idle();
    }
}
