/*
 * Queues parameterless callbacks and runs them in insertion order on ProcessAll, then empties the
 * queue.
 */
namespace GalraLin
{
  using System.Collections.Generic;

  public class ActionProcessor
  {
    public void Add(System.Action action)
    {
      _actions.Add(action);
    }

    public void ProcessAll()
    {
      // Count is reread on each pass, so actions added by a running action also run before the
      // Clear.
      for (int i = 0; i < _actions.Count; i++)
      {
        _actions[i]();
      }

      _actions.Clear();
    }

    private List<System.Action> _actions = new List<System.Action>();
  }
}
