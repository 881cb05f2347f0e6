/*
 * On its first death, a dragon scatters 16 treasure drops around itself before the normal death
 * runs. It also lets the dragon approach its target almost to contact.
 */
using UnityEngine;

public class LDCreatureAIDragon : LdCreatureAiFighter
{
    public GameObject prefab_treasureOnDeath_coin;
    public GameObject prefab_treasureOnDeath_weapon;
    public GameObject prefab_treasureOnDeath_lore;

    protected override void Die( TM_CombatComponent attacker)
    {
        if( !bDying )
        {
            // The bDying guard keeps a second Die call from dropping the treasure again. Each drop
            // lands up to 2.5 units away, at a random point in the unit circle scaled by 0.5 to
            // 2.5.
            for( int i=0; i< 16; ++i )
            {
                Vector2 vPos = transform.position;
                vPos += Random.insideUnitCircle * Random.Range(0.5f, 2.5f);

                // The roll is an integer from 0 to 99. Values 0–79 give a coin, 80–89 give lore,
                // and 90–99 give a weapon.
                int roll = Random.Range( 0, 100 );
                GameObject prefab = null;
                if( roll < 80 ) // 80%
                    prefab = prefab_treasureOnDeath_coin;
                else if( roll < 90 ) // 10%
                    prefab = prefab_treasureOnDeath_lore;
                else // 10%
                    prefab = prefab_treasureOnDeath_weapon;

                GameManager.PlaceNewTreasure( prefab, vPos );
            }

        }

        base.Die(attacker);
    }

    protected override float GetTooCloseRange()
    {
        // The squared stop range becomes 0.0001, so the dragon keeps moving until it is nearly on
        // top of its target.
        return 0.01f;
    }

}
