/*
 * Turns each collision outside the tutorial into damage that scales with squared impact speed over
 * 75, and reports it to GameManager.
 */
using UnityEngine;

public class Damage : MonoBehaviour
{
    public float DamageCount;

    public void OnCollisionEnter(Collision col)
    {
        if (GameData.instance.IsTutorial)
        {
            return;
        }
        float sqrMagnitude = col.relativeVelocity.sqrMagnitude;
        float DamageMultiplier = sqrMagnitude / 75.0f;
        float dmg = DamageCount * DamageMultiplier;
        GameManager.instance.GetDamage(dmg);
    }
}
