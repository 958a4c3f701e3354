using System;
using System.Collections.Generic;
using System.Linq;
using Random = System.Random;

public class DefaultActionManager : CreatureActionManager
{
    public List<CreatureAction> actions;

    public int nextAction;

    private static Random rng = new Random();

    public DefaultActionManager(List<CreatureAction> actions)
    {
        // Copies the given list so shuffling never reorders the caller's list.
        this.actions = new List<CreatureAction>(actions);

        // We shuffle the list that we are given, thus assuring us that the action order is random every time
        shuffleList();

        nextAction = 0;
    }

    private void shuffleList()
    {
        // Builds a new list; a list returned earlier by listActions keeps its old order.
        actions = actions.OrderBy(a => rng.Next()).ToList();
    }


    // Kind of a cheap Iterator pattern
    public override CreatureAction getNextAction()
    {
        // actions must be non-empty, or this index throws. After the last action the index wraps
        // to 0 and the order reshuffles, so each action runs once per cycle.
        CreatureAction result = actions[nextAction];
        nextAction += 1;
        if (nextAction >= actions.Count)
        {
            nextAction = 0;
            shuffleList();
        }

        return result;
    }

    public override List<CreatureAction> listActions()
    {
        return actions;
    }
    
    public override CreatureActionManager Copy()
    {
        // The copy gets its own shuffle and starts at its first action.
        return new DefaultActionManager(actions);
    }
}
