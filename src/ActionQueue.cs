using System;
using System.Collections.Generic;

/// <summary>
/// Actions queued from any thread, run by whoever calls Flush.
/// </summary>
public class ActionQueue {

	private List<Action> actions = new List<Action>();

	public void QueueAction(Action action) {
		lock (actions) {
			actions.Add(action);
		}
	}

	public void Flush() {
		Action[] queued;
		lock (actions) {
			queued = actions.ToArray();
			actions.Clear();
		}
		foreach (Action action in queued) {
			action();
		}
	}
}
