/*
 * Events for the dispatcher, each class naming itself as EventHelper's type; a restart carries
 * whether to run in tutorial mode and whether to show the main menu.
 */
using Cydalor.Core.Event;

public class GameStartedEvent : EventHelper<GameStartedEvent> {
}

public class GameEndedEvent : EventHelper<GameEndedEvent> {
}

public class PlayButtonPressedEvent : EventHelper<PlayButtonPressedEvent> {
}

public class RestartGameEvent : EventHelper<RestartGameEvent> {
	public bool tutorialMode;
	public bool showMainMenu;
	public RestartGameEvent(bool aTutorialMode, bool aShowMainMenu) {
		tutorialMode = aTutorialMode;
		showMainMenu = aShowMainMenu;
	}
}
