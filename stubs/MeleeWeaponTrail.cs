// Stand-in for the third-party melee weapon trail effect, which cannot be had here: it draws
// nothing and only holds whether the trail emits.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public bool Emit;
}
