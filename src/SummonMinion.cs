/*
 * Creature action that asks the CardManager singleton to summon a creature by name and picks its
 * result message from whether that call reports success.
 */
using UnityEngine;

public class SummonMinion : CreatureAction
{
    string minionName;
    public SummonMinion(string name, string minionName) : base(name, "Summon")
    {
        this.minionName = minionName;
    }
    public override string Execute(CreatureCard creature)
    {
        // A false return is not treated as an error here; it only selects the failure message
        // below.
        bool success = CardManager.Instance.SummonCreature(minionName);
        if (success)
        {
            return "它召唤了一个 " + minionName + "!";
        }
        else
        {
            return "它试图召唤一个 " + minionName + ", 但失败了!";
        }
    }
    public override string GetInfo()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(name).Append(":召唤一个 ").Append(minionName).Append(".");
        return sb.ToString();
    }
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
