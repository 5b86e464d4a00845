using UnityEngine;
using System.Collections;

/// <summary>
/// The friend on its card: landed, it faces the camera; while an enemy is in play it turns to it
/// and attacks it every attackDelay.
/// </summary>
public class FriendControl : CardControl
{
    public GameObject enemy;

    protected override void Landed()
    {
        Face(Camera.main.transform.position);
        SearchEnemy();
    }

    public void SearchEnemy()
    {
        enemy = GameObject.FindGameObjectWithTag("Enemy");
        if (enemy != null)
        {
            Debug.Log(gameObject.name + " searched " + enemy.name);
            Face(enemy.transform.position);
            enemy.GetComponent<EnemyControl>().SearchFriend(gameObject);
            if (routine != null)
            {
                StopCoroutine(routine);
            }
            routine = StartCoroutine(KeepAttacking());
        }
    }

    IEnumerator KeepAttacking()
    {
        while (enemy != null && GameManager.Instance.EnemyCreated)
        {
            Attack();
            yield return new WaitForSeconds(attackDelay);
        }
    }

    public override void StopAttacking()
    {
        base.StopAttacking();
        enemy = null;
    }
}
