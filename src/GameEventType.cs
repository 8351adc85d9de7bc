/// <summary>
/// Names six kinds of game event, and declares callback delegates that each receive only an int id
/// and return nothing.
/// </summary>
public enum GameEventType
{
	Training,
	Development,
	BoostEnded,
	BuildingUpgrade,
	BuildingBuild,
	DestroyableRemoved
}

public delegate void BuildingLevelIncreaseHandler(int id);
public delegate void BuildingBuildHandler(int id);
public delegate void BoostEndedHandler(int id);
public delegate void DestroyableRemovedHandler(int id);
public delegate void UnitTrainingCompletedHandler(int id);
public delegate void CardDevelopCompletedHandler(int id);
