/// <summary>
/// Holds the current score, the all-time best and today's best as static values. Each setter
/// dispatches a ScoreChangedEvent through the singleton Context. The bests persist in PlayerConfig,
/// and their getters re-read the stored value whenever the key exists.
/// </summary>
public class ScoreChangedEvent : Cydalor.Core.Event.EventHelper<ScoreChangedEvent> {
	public int score;
	public ScoreType scoreType;
	public ScoreChangedEvent(int aScore, ScoreType aScoreType){
		score = aScore;
		scoreType = aScoreType;
	}
}

public class Score {
	
	/// <summary>
	/// Not persisted, so it is 0 whenever the app starts.
	/// </summary>
	private static int _Current = 0;
	public static int Current {
		get { return _Current; }
		set { _Current = value; Singleton<Cydalor.Core.Context>.Instance.GetEventDispatcher().DispatchEvent( new ScoreChangedEvent( _Current, ScoreType.Current ) ); }
	}
	private static int _BestEver;
	public static int BestEver {
		// With no stored key, the cached field is returned, which is 0 before any set.
		get { if (PlayerConfig.IsSet("HighScoreAllTime")) _BestEver = PlayerConfig.Get<int>("HighScoreAllTime", _BestEver); return _BestEver; }
		set { _BestEver = value; PlayerConfig.Set("HighScoreAllTime", _BestEver); Singleton<Cydalor.Core.Context>.Instance.GetEventDispatcher().DispatchEvent( new ScoreChangedEvent( _BestEver, ScoreType.BestEver ) ); }
	}
	private static int _BestToday;
	public static int BestToday {
		get { if (PlayerConfig.IsSet("HighScoreToday")) _BestToday = PlayerConfig.Get<int>("HighScoreToday", _BestToday); return _BestToday; }
		set { _BestToday = value; PlayerConfig.Set("HighScoreToday", _BestToday); Singleton<Cydalor.Core.Context>.Instance.GetEventDispatcher().DispatchEvent( new ScoreChangedEvent( _BestToday, ScoreType.BestToday ) ); }
	}
}
