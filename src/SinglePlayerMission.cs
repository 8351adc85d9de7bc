using System;

/// <summary>
/// One mission of a single-player campaign: its level layout, the loot it holds and the player's best result.
/// </summary>
[Serializable]
public class SinglePlayerMission
{
	public string levelName;
	public int maxCoins;
	public int maxSupplies;
	public int stolenCoins;
	public int stolenSupplies;
	// Bullets won, 0..3.
	public int stars;
	public int tries;
	public bool unlocked;

	public SinglePlayerMission()
	{
	}

	public SinglePlayerMission(string levelName, int maxCoins, int maxSupplies)
	{
		this.levelName = levelName;
		this.maxCoins = maxCoins;
		this.maxSupplies = maxSupplies;
	}
}
