using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one live manager, made on a GameObject of its own when there is none. Each frame it runs
/// every action it holds and drops those that finish.
/// </summary>
public class ActionManager : MonoBehaviour
{
    private static ActionManager instance;
    private List<Action> actions = new List<Action>();

    public static ActionManager Inst()
    {
        if (instance == null)
        {
            instance = new GameObject("ActionManager").AddComponent<ActionManager>();
        }
        return instance;
    }

    public void AddAction(Action action)
    {
        actions.Add(action);
    }

    void Update()
    {
        // A copy, so actions added by a finishing callback start on the next frame.
        foreach (Action action in actions.ToArray())
        {
            if (action.OnUpdate(Time.deltaTime))
            {
                actions.Remove(action);
            }
        }
    }
}
