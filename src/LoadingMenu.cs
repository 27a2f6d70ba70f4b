/// <summary>
/// A menu with only the base show, hide and visibility behaviour.
/// </summary>
public class LoadingMenu : Cydalor.Core.UI.Menu {
}
