using System.Collections.Generic;
using UnityEngine;
using System.Text;

/// <summary>
/// An action manager which summons another minion once, on the
/// first turn there is an open space. Otherwise the
/// monster does one of the random actions instead. NOTE: the other actions
/// happen at random
/// </summary>
public class SummonOnceThenRepeatOtherActions : CreatureActionManager
{
    public SummonMinion summonAction;
    public CreatureAction[] otherActions;
    public bool hasDoneFirstAction;
    public SummonOnceThenRepeatOtherActions(SummonMinion summon, params CreatureAction[] others)
    {
        this.summonAction = summon;
        this.otherActions = others;
        this.hasDoneFirstAction = false;
    }

    public override CreatureAction getNextAction()
    {
        // The summon is only used up when a spot is free; while the board is full the flag stays
        // false and it is tried again next turn.
        if(!hasDoneFirstAction && CardManager.Instance.GetAvailableCreatureSpots().Count > 0)
        {
            this.hasDoneFirstAction = true;            
            return this.summonAction;
        }
        else
        {
            // if the summon was already done or there is no open space,
            // don't summon anything and instead do one of your other actions
            int rand = Random.Range(0, this.otherActions.Length);
            return this.otherActions[rand];
        }
    }

    public override List<CreatureAction> listActions()
    {
        // The summon is listed first, followed by the other actions in their given order.
        List<CreatureAction> ret = new List<CreatureAction> { this.summonAction };
        ret.AddRange(this.otherActions);
        return ret;
    }

    public override string getActionInfo()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(this.summonAction.GetInfo()).Append(" Only does this once, on the first turn it can.").Append("\n");
        foreach (CreatureAction ca in this.otherActions)
        {
            sb.Append("\n").Append(ca.GetInfo());
        }
        return sb.ToString();
    }

    public override CreatureActionManager Copy()
    {
        // The copy starts with the summon not yet done, but it shares the same action objects and
        // array as this manager.
        return new SummonOnceThenRepeatOtherActions(summonAction, otherActions);
    }
}
