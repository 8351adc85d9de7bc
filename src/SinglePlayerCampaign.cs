using System;
using System.Collections.Generic;

/// <summary>
/// A campaign of single-player missions; bucketName is the folder of its level layouts.
/// </summary>
[Serializable]
public class SinglePlayerCampaign
{
	public string bucketName;
	public List<SinglePlayerMission> missions = new List<SinglePlayerMission>();

	public SinglePlayerCampaign()
	{
	}

	public SinglePlayerCampaign(string bucketName)
	{
		this.bucketName = bucketName;
	}

	public void AddMission(string levelName, int maxCoins, int maxSupplies)
	{
		missions.Add(new SinglePlayerMission(levelName, maxCoins, maxSupplies));
	}

	/// <summary>
	/// The mission at index, or null when there is none.
	/// </summary>
	public SinglePlayerMission GetMission(int index)
	{
		if (index < 0 || index >= missions.Count)
		{
			return null;
		}
		return missions[index];
	}

	/// <summary>
	/// Index of the last unlocked mission (0 when none is).
	/// </summary>
	public int FindHighestUnlockedMission()
	{
		int highest = 0;
		for (int i = 0; i < missions.Count; i++)
		{
			if (missions[i].unlocked)
			{
				highest = i;
			}
		}
		return highest;
	}

	public int GetCollectedBullets()
	{
		int bullets = 0;
		for (int i = 0; i < missions.Count; i++)
		{
			bullets += missions[i].stars;
		}
		return bullets;
	}

	public bool HasPlayerOpenedCampaign()
	{
		return missions.Count > 0 && missions[0].unlocked;
	}

	/// <summary>
	/// Unlocks the mission after index; false when index is the last mission.
	/// </summary>
	public bool UnlockNextMission(int index)
	{
		if (index + 1 >= missions.Count)
		{
			return false;
		}
		missions[index + 1].unlocked = true;
		return true;
	}
}
