/// <summary>
/// What the three best alliances of a war league share among their members (index = rank - 1).
/// </summary>
public class WarLeagueRewards
{
	public int[] allianceMedals;
	public int[] allianceTokens;

	public WarLeagueRewards(int[] allianceMedals, int[] allianceTokens)
	{
		this.allianceMedals = allianceMedals;
		this.allianceTokens = allianceTokens;
	}
}
