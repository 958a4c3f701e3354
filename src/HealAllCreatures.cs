using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Action that heals all creatures by a fixed amount through the CardManager singleton, using the
/// "Medium Magic" clip and Swirl animation.
/// </summary>
public class HealAllCreatures : CreatureAction
{
    private int amount;

    public HealAllCreatures(string name, int amount) : base(name, "Medium Magic")
    {
        this.amount = amount;
    }

    public override string Execute(CreatureCard creature)
    {
        CardManager.Instance.HealAllCreatures(amount);
        // With amount 4 this returns "It healed everyone 4 hit points!"; the acting creature is
        // not used.
        return "It healed everyone " + amount + " hit points!";
    }

    public override string GetInfo()
    {
        StringBuilder b = new StringBuilder();
        b.Append(name).Append(": Heals all creatures by ").Append(amount).Append(" hit points");
        return b.ToString();
    }
    
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
