/*
 * On a hit, with chance effectProbability, gives the target a "Crippled" Rooted state of duration
 * 3, sourced from the attacker.
 */
using UnityEngine;

public class CrippleEffect : ItemEffect
{
    public override void OnHit(MapEntity attacker, MapEntity target)
    {
        if (Random.value < effectProbability)
        {
            target.characterSheet.AddState(attacker.characterSheet, "Crippled", CharacterState.Rooted, 3);
        }
    }
}
