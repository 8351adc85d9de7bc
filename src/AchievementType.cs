namespace CS
{
	/// <summary>
	/// The achievements; each value is its index in User.achievementCounter and achievementLevel.
	/// </summary>
	public enum AchievementType
	{
		Grunt,
		Patton,
		DeathFromAbove,
		EliteAction,
		DrillSergeant,
		DeckOfCards,
		Landscaping,
		BlueprintHoarder,
		BattleRank,
		MyCampaign,
		Strategist,
		TourOfDuty,
		Veteran,
		Defender
	}
}
