/*
 * Creature action that has CardManager swap a random player card for its stored card and names
 * both cards in the returned message.
 */
using UnityEngine;

public class TransmuteCardAttack : CreatureAction
{
    PlayerCard newCard;
    public TransmuteCardAttack(string name, PlayerCard newCard) : base(name, "Transmute")
    {
        this.newCard = newCard;
    }

    public override string Execute(CreatureCard creature)
    {
        // The replace call's return value is inserted as the text for the player's old card.
        return "把你的 "+ CardManager.Instance.ReplaceRandomPlayerCard(newCard) + " 变成 "+newCard.name+"!";
    }

    public override string GetInfo()
    {
        return name + ": 把你的装备变成 "+newCard.name;
    }

    public override CreatureAnimationType GetAnimationType()
    {
        return CreatureAnimationType.Swirl;
    }
}
