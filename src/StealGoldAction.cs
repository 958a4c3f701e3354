/*
 * Creature action that makes the player lose a fixed amount of gold when executed and reports that
 * amount in the returned message.
 */
using UnityEngine;

public class StealGoldAction : CreatureAction
{
    int amount;
    public StealGoldAction(string name, int amount) : base(name, "Small Coins")
    {
        this.amount = amount;
    }
    public override string Execute(CreatureCard creature)
    {
        // The stored amount is passed unchanged, and no check against the player's current gold
        // happens here.
        CardManager.Instance.PlayerLoseGold(amount);
        return "它偷了 " + amount + " 金币!";
    }
    public override string GetInfo()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(name).Append(": Steals ").Append(amount).Append(" from your stash and permanently destroys it");
        return sb.ToString();
    }
    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
