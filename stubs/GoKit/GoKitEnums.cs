// Stand-in for the GoKit tween library: the enums that tween configs take.

public enum EaseType
{
	Linear,
	ExpoIn,
	ExpoOut,
	ExpoInOut,
	CircOut
}

public enum LoopType
{
	RestartFromBeginning,
	PingPong
}

public enum UpdateType
{
	Update,
	TimeScaleIndependentUpdate
}

public enum ShakeType
{
	Position,
	Scale
}
