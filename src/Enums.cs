/// <summary>
/// Themes, the three kinds of tracked score, and the one easing type.
/// </summary>
public enum Theme {
	None,
	Desert,
	Snow,
	Jungle
}

public enum ScoreType {
	Current,
	BestEver,
	BestToday
}

public enum EaseType {
	Linear
}
