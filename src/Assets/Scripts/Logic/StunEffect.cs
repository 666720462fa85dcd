/*
 * On a hit, with chance effectProbability, gives the target a "Stun" Stunned state of duration 1.
 */
using UnityEngine;

public class StunEffect : ItemEffect
{
    public override void OnHit(MapEntity attacker, MapEntity target)
    {
        if (Random.value < effectProbability)
        {
            target.characterSheet.AddState(attacker.characterSheet, "Stun", CharacterState.Stunned, 1);
        }
    }
}
