/*
 * Describes one card: its shop data, prefab, flags and the PlayerAction it runs. The energyCost
 * property chooses the cost to pay in priority order: temporary cost, then all remaining energy,
 * then the Nomad bow discount, then the base cost. Cards compare equal by name alone. Copy builds
 * a new card that shares the action object, except a GrowingWeapon, which gets its own instance.
 */
using System;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerCard
{
	/// <summary>
	/// Marks "no temporary cost"; energyCost compares tempEnergyCost against this value.
	/// </summary>
	const int UNSET_TEMP_ENERGY_COST = -1;

	[NonSerialized()] public GameObject obj;

	public string name;
	public string description;
	public int shopCost;
	public PlayerAction action;

	public int _energyCost;
	public int tempEnergyCost;

	public bool usesAllEnergy;
	public int healthCost;
	public string prefab;
	public string buyableTileName;
	public bool untargeted;
	public bool isBow;
	public bool consumable;	// like a potion (removed from hand) or a bomb (destroyed immediately after attempting to play it)
	public bool exhaust;
	public PlayerCard leavesBehindCard;

	public string audioClip;

	public PlayerCard(string name, int shopCost, string prefab, string buyableTileName, int energyCount) : this(name, shopCost, prefab, buyableTileName, energyCount, null) {}

	public PlayerCard(string name, int shopCost, string prefab, string buyableTileName, int energyCount, PlayerAction action) {
		this.name = name;
		this.shopCost = shopCost;
		this.prefab = prefab;
		this.buyableTileName = buyableTileName;
		this._energyCost = energyCount;
		this.action = action;
		this.obj = null;
		this.untargeted = false;
		this.consumable = false;
		this.exhaust = false;
		this.audioClip = string.Empty;
		this.isBow = false;
		this.tempEnergyCost = UNSET_TEMP_ENERGY_COST;
		this.usesAllEnergy = false;
	}

	public int energyCost {
		get { 
			if (this.tempEnergyCost != UNSET_TEMP_ENERGY_COST) {
				// A temporary cost can only lower the price: a temporary 0 on a 3-cost card gives
				// 0, but a temporary 5 still gives 3.
				if (this.tempEnergyCost < this._energyCost)
					return this.tempEnergyCost;
				else
					return this._energyCost;
			} else if (this.usesAllEnergy) {
				// An X-cost card costs all remaining energy, or 0 when no player exists yet.
				return getEffectivePlayerEnergy();
			} else if (this.isBow && Player.isInitialized() && Player.GetInstance().characterClass == CharacterClass.Nomad) {
				// The Nomad pays one less for bows, but never below 0.
				return Math.Max(this._energyCost - GameManager.NomadBowEnergyReduction, 0);
			} else {
				return this._energyCost;
			}
		}
	}

	public string EnergyCostStr {
		get {
			// X-cost cards show "X" instead of the current energy number.
			if (this.usesAllEnergy) return "X";
			return "" + this.energyCost;
		}
	}

	public PlayerCard Copy() {
		// The constructor resets tempEnergyCost, so the copy starts with no temporary cost.
		PlayerCard newCard = new PlayerCard (name, shopCost, prefab, buyableTileName, _energyCost, action);
		if (obj != null)
			newCard.obj = MonoBehaviour.Instantiate (obj);
		if (this.action is GrowingWeapon) {
			// A GrowingWeapon is rebuilt, so the two cards hold separate damage fields; every
			// other action object stays shared.
			newCard.action = ((GrowingWeapon)action).Copy ();
		}
		newCard.consumable = consumable;
		newCard.description = description;
		newCard._energyCost = _energyCost;
		newCard.exhaust = exhaust;
		newCard.healthCost = healthCost;
		// leavesBehindCard is shared by reference, not copied.
		newCard.leavesBehindCard = leavesBehindCard;
		newCard.name = name;
		newCard.prefab = prefab;
		newCard.untargeted = untargeted;
		newCard.audioClip = audioClip;
		newCard.isBow = isBow;
		newCard.usesAllEnergy = usesAllEnergy;
		return newCard;
	}

	public override bool Equals(object obj)
	{
		// Equality checks the exact runtime type and the name only, so copies with different costs
		// or flags compare equal.
		if (obj == null || GetType () != obj.GetType ()) {
			return false;
		}
		PlayerCard other = (PlayerCard)obj;
		return other.name == this.name;

	}


	public string GetDescription() {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// A card-level description takes precedence over the action's generated text.
		if (this.description != null) {
			sb.Append(this.description);
		} else {
			sb.Append(this.action.GetDescription());
		}
		sb.Append(". ");

		if (this.exhaust) sb.Append("消耗品. ");
		if (this.consumable) sb.Append("消耗品. ");
		if (this.healthCost > 0) sb.Append("花费 ").Append(this.healthCost).Append(" 血量. ");
		if (this.leavesBehindCard != null) sb.Append("留下一个 ").Append(this.leavesBehindCard.name.ToLower());
		
		return sb.ToString();
	}

	public GameObject GetHealthCostText() {
		// Needs obj to be set and to have a second child holding the card canvas; returns null
		// when no child of that canvas carries the HealthCostText tag.
		Transform cardCanvas = obj.transform.GetChild(1);
		foreach (Transform child in cardCanvas)
		{
			if (child.gameObject.tag == "HealthCostText")
			{
				return child.gameObject;
			}
		}
		return null;
	}

	public static int getEffectivePlayerEnergy() {
		if (Player.isInitialized()) {
			return Player.GetInstance ().getEnergyLeft ();
		} else {
			return 0;
		}
	}
}
