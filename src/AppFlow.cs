/// <summary>
/// A base behaviour whose per-frame Update does nothing unless a subclass overrides it.
/// </summary>
public class AppFlow : Cydalor.Core.CoreBehaviour {

	protected virtual void Update() {
	}
}
