/*
 * InitiateBattle wraps one exchange in a Battle and starts the attacker's first animation. From
 * there each step hands on through callbacks: RollAttack, AttackRolled, DefenseRolled, the second
 * animation, then Strike. The Battle object carries the hits, the blocks and the turn-end callback
 * between these steps, so nothing waits in between.
 */
using UnityEngine;

// Runs one attack: strike-up animation, the attacker's roll, the defender's roll, the blow, damage and the hooks of talents and items
public class BattleHandler : MonoBehaviour
{
	public static BattleHandler instance;

	public AudioClip bossBattleMusic;
	public GameObject[] attackEffects;

	void Awake()
	{
		instance = this;
	}

	// A Hit counts one, a Critical two
	public static int CountHits(int[] results)
	{
		// Faces other than Hit and Critical add nothing: { Hit, Critical, Shield } gives 3.
		int hits = 0;
		foreach (int result in results)
		{
			if (result == DiceHolder.Hit)
			{
				hits++;
			}
			else if (result == DiceHolder.Critical)
			{
				hits += 2;
			}
		}
		return hits;
	}

	public void InitiateBattle(MapEntity attacker, MapEntity target, AttackType attackType, MapEntity.MoveDone turnEnd, Talent talent)
	{
		Debug.Log("Battle: " + attacker.name + " attacks " + target.name + " (" + attackType + (talent != null ? ", " + talent.name : "") + ")");
		Battle battle = new Battle(attacker, target, attackType, turnEnd, talent);
		attacker.RunAttackAnimation(attackType, 1, battle.RollAttack, true);
	}

	public void CreateDamageString(AttackType attackType, string weaponName, int weaponDamage, int power, string talentName, int talentDamage)
	{
		string text = attackType + ": " + power + " power";
		// Empty names leave their part out, for example "Melee: 4 power + Sword 3" with no talent.
		if (weaponName != string.Empty)
		{
			text += " + " + weaponName + " " + weaponDamage;
		}
		if (talentName != string.Empty)
		{
			text += " + " + talentName + " " + talentDamage;
		}
		Debug.Log(text);
		// Without an in-game UI the line only goes to the debug log.
		if (IngameUI.instance != null)
		{
			IngameUI.instance.Log(text);
		}
	}

	public GameObject GetAttackEffect(string effectName)
	{
		foreach (GameObject effect in attackEffects)
		{
			if (effect.name == effectName)
			{
				return effect;
			}
		}
		return null;
	}

	// One exchange; its steps are the callbacks of the animations and the dice
	class Battle
	{
		MapEntity attacker, target;
		AttackType attackType;
		MapEntity.MoveDone turnEnd;
		Talent talent;
		int hits, blocks;

		public Battle(MapEntity attacker, MapEntity target, AttackType attackType, MapEntity.MoveDone turnEnd, Talent talent)
		{
			this.attacker = attacker;
			this.target = target;
			this.attackType = attackType;
			this.turnEnd = turnEnd;
			this.talent = talent;
		}

		public void RollAttack()
		{
			CharacterSheet sheet = attacker.characterSheet;
			bool freeReroll = sheet.HasFreeReroll() || (talent != null && sheet.FreeRerollFor(talent));
			// The dice count floors at 0, so a negative combat value rolls nothing.
			attacker.Roll(Mathf.Max(0, sheet.GetCombatValue(attackType, true, talent)), attackType, AttackRolled, DiceHolder.Hit, target, 1f, false, freeReroll);
		}

		public void AttackRolled(int[] results, MapEntity roller)
		{
			hits = CountHits(results);
			int defense = target.characterSheet.GetCombatValue(attackType, false, null);
			if (talent != null)
			{
				// The talent's adjustment is added to the defense, so it returns a difference, not
				// a new value.
				defense += talent.AdjustDefense(attackType, defense);
			}
			target.Roll(Mathf.Max(0, defense), attackType, DefenseRolled, DiceHolder.Shield, attacker, 1f, true, false);
		}

		public void DefenseRolled(int[] results, MapEntity roller)
		{
			blocks = 0;
			foreach (int result in results)
			{
				if (result == DiceHolder.Shield)
				{
					blocks++;
				}
			}
			Debug.Log("Battle: " + hits + " hits, " + blocks + " blocked");
			// A ranged attack calls Shoot after the dice and before the blow animation.
			if (attackType == AttackType.Ranged)
			{
				attacker.characterSheet.Shoot();
			}
			attacker.RunAttackAnimation(attackType, 2, Strike, false);
		}

		// The blow lands: hits left after the blocks pierce on, a miss or a block deals nothing
		public void Strike()
		{
			// Example: 3 hits against 1 block leave 2, which GetDamage turns into damage; 1 hit
			// against 2 blocks counts as blocked.
			int net = hits - blocks;
			int dealt = 0;
			if (net > 0)
			{
				// A talent with dontDealDamage still plays the hit reaction and the item effect;
				// only dealt stays 0.
				if (talent == null || !talent.dontDealDamage)
				{
					int talentDamage;
					int damage = attacker.characterSheet.GetDamage(attackType, net, talent, out talentDamage);
					dealt = target.characterSheet.OnAttack(attacker, attackType, net, damage, talentDamage, talent);
				}
				if (target.IsAlive())
				{
					target.RunAnimation("hit");
					target.PlaySound("hit");
					EntityController controller = (EntityController)target.GetComponent(typeof(EntityController));
					if (controller != null)
					{
						controller.OnHit(attacker);
					}
				}
				ItemEffect effect = attacker.characterSheet.GetEffect(attackType);
				if (effect != null)
				{
					effect.OnHit(attacker, target);
				}
			}
			else
			{
				Debug.Log("Battle: " + (hits > 0 ? "blocked" : "missed"));
				target.PlaySound(hits > 0 ? "block" : "miss");
				if (hits > 0 && target.talents != null)
				{
					target.talents.Blocked(attackType);
				}
			}
			if (talent != null)
			{
				// A result of -1 reaches the talent as 0.
				talent.OnHit(target, Mathf.Max(0, dealt));
			}
			attacker.characterSheet.OnPostAttack(attackType);
			// When OnAttack returns -1, the turn end is not called here.
			if (dealt != -1 && turnEnd != null)
			{
				turnEnd();
			}
		}
	}
}
