using UnityEngine;
using System.Collections;

/// <summary>
/// The enemy on its card: found by the player it faces it and starts the fight, strikes back after
/// each hit, and hides when defeated. A friend that attacks it is faced while no player is there.
/// </summary>
public class EnemyControl : CardControl
{
    public GameObject player;
    public GameObject friend;

    public void SearchPlayer()
    {
        // A second search while it has its player starts nothing new.
        if (player != null)
            return;

        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            Debug.Log(gameObject.name + " searched " + player.name);
            GameManager.Instance.PlayerFound = true;
            Face(player.transform.position);
            player.GetComponent<PlayerControl>().AttackEnemy();
        }
    }

    public void SearchFriend(GameObject searcher)
    {
        friend = searcher;
        GameManager.Instance.FriendFound = true;
        if (player == null)
        {
            Face(friend.transform.position);
        }
    }

    public void AttackEnemy()
    {
        routine = StartCoroutine(StrikeBack());
    }

    IEnumerator StrikeBack()
    {
        Attack();
        yield return new WaitWhile(() => anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
        if (player != null)
        {
            player.GetComponent<PlayerControl>().AttackEnemy();
        }
    }

    public void Hide()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = false;
        }
        tag = "Untagged";
        StopAttacking();
    }

    public override void StopAttacking()
    {
        base.StopAttacking();
        player = null;
        if (friend != null)
        {
            Face(friend.transform.position);
        }
    }
}
