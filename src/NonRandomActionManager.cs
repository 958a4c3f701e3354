using System.Collections.Generic;

// the action manager for most monsters is a random one,
// this one makes the monster do its actions in a certain
// order and not at random
public class NonRandomActionManager : CreatureActionManager
{
    public List<CreatureAction> actions;
    public int nextAction;
    public NonRandomActionManager(List<CreatureAction> actions)
    {
        this.actions = new List<CreatureAction>(actions);
        this.nextAction = 0;
    }

    public override CreatureAction getNextAction()
    {
        // Wraps back to zero after the last action, so with three actions the order is 0, 1, 2, 0,
        // 1, ... An empty list throws here on the first call.
        CreatureAction action = actions[this.nextAction];        
        this.nextAction++;
        if(this.nextAction >= this.actions.Count)
        {
            this.nextAction = 0;
        }
        return action;
    }

    public override List<CreatureAction> listActions()
    {
        return this.actions;
    }

    public override CreatureActionManager Copy()
    {
        // Starts the copy back at the first action rather than at this manager's current position.
        return new NonRandomActionManager(this.actions);
    }
}
