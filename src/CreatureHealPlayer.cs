using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Action that heals the player through the CardManager singleton by a fixed amount set at
/// construction, and reports that amount in both its result message and its description.
/// </summary>
public class CreatureHealPlayer : CreatureAction
{
    /// <summary>
    /// This field hides the inherited name; the constructor sets both to the same value, so GetInfo
    /// reads this copy.
    /// </summary>
    private string name;
    private int amount;

    public CreatureHealPlayer(string name, int amount) : base(name, "Summon")
    {
        this.name = name;
        this.amount = amount;
    }

    public override string Execute(CreatureCard creature)
    {
        CardManager.Instance.HealPlayer(amount);
        // With amount 5 this returns "It healed you 5 hit points!".
        return "It healed you " + amount + " hit points!";
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": Heals the player ").Append(amount).Append(" hit points!");
        return b.ToString();
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
