/*
 * Runs a queue of actions one after another, updating only the front action on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequenceAction : Action
{
    public LinkedList<Action> actions;

    public SequenceAction()
    {
        // Left null until AddAction creates the list.
        actions = null;
    }

    public SequenceAction(params Action[] actions_)
    {
        actions = new LinkedList<Action>(actions_);
    }

    public void AddAction(params Action[] actions_)
    {
        if(actions == null)
        {
            actions = new LinkedList<Action>();
        }

        foreach (var action in actions_)
        {
            actions.AddLast(action);
        }
    }

    public override bool OnUpdate(float deltaTime)
    {
        // Expects a non-empty queue; a finished action is dropped now, and its successor first
        // updates on the next call.
        bool finish = actions.First.Value.OnUpdate(deltaTime);

        if (finish)
        {
            actions.RemoveFirst();
        }

        if (actions.Count == 0)
        {
            return true;
        }

        return false;
    }
}
