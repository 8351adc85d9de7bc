/*
 * Holds game configuration lookups, answered by indexing per-level tables, plus a few methods with
 * side effects for purchases, time and scene loading. Building, price and civilian tables are
 * indexed by HQ level minus one, so level 1 is index 0 and level 10 is index 9. Reserve-building
 * tables use the reserve building's level the same way. The decoration flags and decoration unlock
 * levels are built on first query and then reused. War alliance entries are assembled from
 * parallel arrays in the war info and can then be sorted by score and last attack time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GVar
{
	/// <summary>
	/// Returns the decoration types whose XP unlock level equals xpLevel, used as a set with every
	/// value 1. Only types present in buildingMaximumAmount are considered, and an empty dictionary
	/// means the level opens no decoration.
	/// </summary>
	public Dictionary<Base.BuildingType, byte> GetDecorationsThatExperienceLevelOpens(int xpLevel)
	{
		Dictionary<Base.BuildingType, byte> dictionary = new Dictionary<Base.BuildingType, byte>(BuildingTypeComparer.Instance);
		foreach (object obj in Enum.GetValues(typeof(Base.BuildingType)))
		{
			Base.BuildingType buildingType = (Base.BuildingType)obj;
			if (buildingType != Base.BuildingType.NONE)
			{
				if (this.buildingMaximumAmount.ContainsKey(buildingType))
				{
					if (this.IsBuildingDecoration(buildingType) && this.GetDecorationXpUnlockLevel(buildingType) == xpLevel)
					{
						dictionary[buildingType] = 1;
					}
				}
			}
		}
		return dictionary;
	}

	public bool DoesBuildingAmountStillIncreaseViaHqUpgrade(Base.BuildingType bt, byte hqLevel)
	{
		// HQ level 10 or above is already the top, and 0 is not a level, so both report no further
		// increase.
		if (hqLevel >= 10)
		{
			return false;
		}
		if (hqLevel < 1)
		{
			return false;
		}
		if (bt == Base.BuildingType.NONE)
		{
			return false;
		}
		// Index 9 holds the HQ level 10 amount, the top of the table. bt must be a key of
		// buildingMaximumAmount or the dictionary lookup throws.
		int topLevelAmount = this.buildingMaximumAmount[bt][9];
		int currentAmount = this.buildingMaximumAmount[bt][hqLevel - 1];
		// Example: if bt's table holds 1 at index 1 and 3 at index 9, hqLevel 2 compares 1 with 3
		// and returns true.
		return currentAmount < topLevelAmount;
	}

	/// <summary>
	/// Returns the first HQ level above hqLevel whose maximum amount for bt is larger than at
	/// hqLevel, or -1 if there is none. Example: amounts 1,1,1,2 at levels 1 to 4 with hqLevel 3
	/// give a current amount of 1, index 3 holds 2, so 4 is returned.
	/// </summary>
	public int GetNextBuildingAmountIncreaseLevel(Base.BuildingType bt, byte hqLevel)
	{
		if (hqLevel < 1)
		{
			return -1;
		}
		if (bt == Base.BuildingType.NONE)
		{
			return -1;
		}
		int currentAmount = this.buildingMaximumAmount[bt][hqLevel - 1];
		// index starts at hqLevel, which as an index is the next level up; returning index + 1
		// turns the index back into a level.
		for (byte index = hqLevel; index < 10; index += 1)
		{
			if (this.buildingMaximumAmount[bt][index] > currentAmount)
			{
				return index + 1;
			}
		}
		return -1;
	}

	public int GetPriceOfFindNextEnemy()
	{
		// The price follows the player's current HQ level.
		return this.priceOfFindNextEnemy[this.playerBase.GetHQ().level - 1];
	}

	/// <summary>
	/// Returns the lowest reserve building level holding at least one unit of the type, computed as
	/// the first non-zero entry's index plus one. 0 means the type never appears, and is also the
	/// result for other unit types. Example: rifleman amounts 0,0,2 give 3.
	/// </summary>
	public byte GetReserveUnitUnlockLevel(UnitBase.UnitType ut)
	{
		byte result = 0;
		if (ut == UnitBase.UnitType.Rifleman)
		{
			for (int i = 0; i < this.reserveBuildingRiflemanAmount.Length; i++)
			{
				if (this.reserveBuildingRiflemanAmount[i] > 0)
				{
					result = (byte)(i + 1);
					break;
				}
			}
		}
		else if (ut == UnitBase.UnitType.Grenadier)
		{
			for (int j = 0; j < this.reserveBuildingGrenadierAmount.Length; j++)
			{
				if (this.reserveBuildingGrenadierAmount[j] > 0)
				{
					result = (byte)(j + 1);
					break;
				}
			}
		}
		else if (ut == UnitBase.UnitType.MissileTrooper)
		{
			for (int k = 0; k < this.reserveBuildingMissileTrooperAmount.Length; k++)
			{
				if (this.reserveBuildingMissileTrooperAmount[k] > 0)
				{
					result = (byte)(k + 1);
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// reserveBuildingLevel is 1-based and must lie within the table; unit types other than the
	/// three listed give 0.
	/// </summary>
	public byte GetAmountOfUnitsOfTypeInReserveBuilding(UnitBase.UnitType ut, int reserveBuildingLevel)
	{
		byte result = 0;
		if (ut == UnitBase.UnitType.Rifleman)
		{
			result = this.reserveBuildingRiflemanAmount[reserveBuildingLevel - 1];
		}
		else if (ut == UnitBase.UnitType.Grenadier)
		{
			result = this.reserveBuildingGrenadierAmount[reserveBuildingLevel - 1];
		}
		else if (ut == UnitBase.UnitType.MissileTrooper)
		{
			result = this.reserveBuildingMissileTrooperAmount[reserveBuildingLevel - 1];
		}
		return result;
	}

	private void InitIsBuildingDecorationArray()
	{
		// One slot per building type value 1 to 74, stored at value minus one, so the mapping
		// holds only while those enum values run contiguously from 1.
		this.isBuildingDecorationArray = new bool[74];
		for (int i = 0; i < this.isBuildingDecorationArray.Length; i++)
		{
			// A type counts as a decoration when its enum name begins with Decoration, so renaming
			// an enum member changes this result.
			this.isBuildingDecorationArray[i] = ((Base.BuildingType)(i + 1)).ToString().StartsWith("Decoration");
		}
	}

	public bool IsBuildingDecoration(Base.BuildingType bt)
	{
		if (this.isBuildingDecorationArray == null)
		{
			this.InitIsBuildingDecorationArray();
		}
		return this.isBuildingDecorationArray[(int)(bt - 1)];
	}

	private void InitDecorationUnlockLevels()
	{
		this.decorationUnlockLevels = new List<int>();
		// Levels 2, 3 and 4 are always present. Each XP unlock level above 1 found across all
		// building types is then added once, so the list has no duplicates but is not sorted.
		this.decorationUnlockLevels.Add(2);
		this.decorationUnlockLevels.Add(3);
		this.decorationUnlockLevels.Add(4);
		foreach (object obj in Enum.GetValues(typeof(Base.BuildingType)))
		{
			byte decorationXpUnlockLevel = this.GetDecorationXpUnlockLevel((Base.BuildingType)obj);
			if (decorationXpUnlockLevel > 1 && !this.decorationUnlockLevels.Contains((int)decorationXpUnlockLevel))
			{
				this.decorationUnlockLevels.Add((int)decorationXpUnlockLevel);
			}
		}
	}

	public bool IsDecorationUnlockLevel(int level)
	{
		if (this.decorationUnlockLevels == null)
		{
			this.InitDecorationUnlockLevels();
		}
		return this.decorationUnlockLevels.Contains(level);
	}

	/// <summary>
	/// Sorts in place, highest score first, with ties broken by the most recent attack time; a null
	/// array is left as it is. Example: scores 5, 8, 8, where the second 8 was attacked later, sort
	/// as that 8, the other 8, then 5.
	/// </summary>
	public void SortWarAllianceWithScoreAndLastAttackTime(ref GVar.WarAllianceWithScoreAndLastAttackTime[] array)
	{
		if (array == null)
		{
			return;
		}
		Array.Sort<GVar.WarAllianceWithScoreAndLastAttackTime>(array, delegate(GVar.WarAllianceWithScoreAndLastAttackTime x, GVar.WarAllianceWithScoreAndLastAttackTime y)
		{
			// Comparing y to x rather than x to y makes both keys descending.
			int byScore = y.score.CompareTo(x.score);
			if (byScore != 0)
			{
				return byScore;
			}
			return y.attackTime.CompareTo(x.attackTime);
		});
	}

	/// <summary>
	/// Builds one entry per alliance id, reading scores, banners and frames at the same index, so
	/// those arrays must be at least as long as allianceIds. Returns null when there are no ids.
	/// </summary>
	public GVar.WarAllianceWithScoreAndLastAttackTime[] GenerateWarAllianceWithScoreAndLastAttackTimeFromWarInfo(GetWarInfo warInfo)
	{
		if (warInfo.allianceIds == null)
		{
			return null;
		}
		GVar.WarAllianceWithScoreAndLastAttackTime[] array = new GVar.WarAllianceWithScoreAndLastAttackTime[warInfo.allianceIds.Length];
		for (int i = 0; i < array.Length; i++)
		{
			array[i].id = warInfo.allianceIds[i];
			array[i].score = warInfo.allianceScores[i];
			array[i].banner = warInfo.allianceFlagBanners[i];
			array[i].frame = warInfo.allianceFlagFrames[i];
			// MinValue marks an alliance with no recorded attack, which sorts it after any
			// alliance of equal score that has one.
			array[i].attackTime = DateTime.MinValue;
			// Each lastAttacks entry is read as an alliance id, a comma, then a tick count. Every
			// entry is scanned, so when several match the same alliance the last one wins.
			// Example: 42,1000 gives alliance 42 a DateTime of 1000 ticks.
			for (int j = 0; j < warInfo.lastAttacks.Length; j++)
			{
				string lastAttack = warInfo.lastAttacks[j];
				int commaIndex = lastAttack.IndexOf(',');
				long allianceId = long.Parse(lastAttack.Substring(0, commaIndex));
				if (allianceId == warInfo.allianceIds[i])
				{
					array[i].attackTime = new DateTime(long.Parse(lastAttack.Substring(commaIndex + 1)));
					GVar.Instance.DebugText("Setting attack time: " + array[i].attackTime);
				}
			}
		}
		return array;
	}

	/// <summary>
	/// Grants whatever the bundle id stands for. An id matching no case grants nothing, but the
	/// success dialog flag at the end is still set.
	/// </summary>
	public void AddMedalsToPlayer(string iapBundleId, bool SpecialOfferPurchase)
	{
		UnityEngine.Debug.Log("+++++++++++++++++++++++++++++++++++++++++1");
		int medalsMultiplier = 1;
		// The special offer doubles medals only on its first use. The flags are set before the
		// switch, so the offer is spent even when the bundle is not a medal bundle.
		if (SpecialOfferPurchase && !GVar.Instance.user.alreadyUsedSpecialOffer)
		{
			medalsMultiplier = 2;
			GVar.Instance.user.currentSpecialOfferId = 1;
			GVar.Instance.user.alreadyUsedSpecialOffer = true;
		}
		switch (iapBundleId)
		{
		case "V2_Medal1":
		case "V2_Medal2":
		case "V3_Medal3":
		case "Medal1":
		case "Medal2":
		case "Medal3":
		case "Medal4":
		case "Medal5":
		case "Medal6":
		{
			// The multiplier applies only here, and an id missing from Products yields 0 medals.
			GameResource ikv = new GameResource(GVar.Instance.GetMedalsAmountWithIapBundleId(iapBundleId) * medalsMultiplier, GameResource.ResourceType.Medals);
			GVar.Instance.user.GiveResource(ikv);
			GVar.Instance.NeedToPopUpBuyFinish = true;
			break;
		}
		case "BuildSpeedUp":
			UnityEngine.Debug.Log("--------------------------------------991");
			GVar.Instance.NeedToPopUpBuyFinish = true;
			// Each speed-up purchase adds 0.1 to the matching kind.
			GVar.Instance.addSpeedUp(GVar.SpeedUp.BuildSpeed, 0.1f);
			break;
		case "GoldSpeedUp":
			GVar.Instance.NeedToPopUpBuyFinish = true;
			GVar.Instance.addSpeedUp(GVar.SpeedUp.GoldSpeed, 0.1f);
			break;
		case "SteelSpeedUp":
			GVar.Instance.NeedToPopUpBuyFinish = true;
			GVar.Instance.addSpeedUp(GVar.SpeedUp.SteelSpeed, 0.1f);
			break;
		case "vip":
			GVar.Instance.NeedToPopUpBuyFinish = true;
			GVar.Instance.user.BuyVip();
			break;
		case "vipMedal":
			GVar.Instance.NeedToPopUpBuyFinish = true;
			GVar.Instance.user.BuyMedalVip();
			break;
		case "RookieGift":
			GVar.Instance.NeedToPopUpBuyFinish = true;
			GVar.Instance.user.addBagItem(BagManager.BagItemType.Unit_Jetpack, 2);
			break;
		case "ChariotGift":
			GVar.Instance.NeedToPopUpBuyFinish = true;
			GVar.Instance.user.addBagItem(BagManager.BagItemType.Unit_ArmouredFightingVehicle, 2);
			GVar.Instance.user.addBagItem(BagManager.BagItemType.Unit_AttackHelicopter, 2);
			GVar.Instance.user.addBagItem(BagManager.BagItemType.Unit_BombRobot, 2);
			GVar.Instance.user.addBagItem(BagManager.BagItemType.Card_ArtilleryStrike, 2);
			break;
		}
		IAPAgent.shouldWeShowPurchaseSuccessDialog = true;
	}

	/// <summary>
	/// Products and medalsInIAP are parallel arrays: the id's position in Products picks the medal
	/// count, and an unknown id returns 0.
	/// </summary>
	public int GetMedalsAmountWithIapBundleId(string iapId)
	{
		int productIndex = -1;
		for (int i = 0; i < GVar.Products.Length; i++)
		{
			if (GVar.Products[i] == iapId)
			{
				productIndex = i;
				break;
			}
		}
		if (productIndex > -1)
		{
			return this.medalsInIAP[productIndex];
		}
		return 0;
	}

	/// <summary>
	/// Maps a destroy percentage to 0 to 3 bullets by testing thresholds from the lowest up, so the
	/// thresholds must ascend. Example: if they were 50, 75 and 100, 80 would return 2 and 100
	/// would return 3.
	/// </summary>
	public int TurnDestroyPercentageToBullets(float destroyPercentage)
	{
		if (destroyPercentage < this.oneBulletPercentage)
		{
			return 0;
		}
		if (destroyPercentage < this.twoBulletsPercentage)
		{
			return 1;
		}
		if (destroyPercentage < this.threeBulletsPercentage)
		{
			return 2;
		}
		return 3;
	}

	/// <summary>
	/// Uses the same bands as TurnDestroyPercentageToBullets but returns the threshold reached,
	/// snapping the percentage down to it. Below the first threshold the result is 0.
	/// </summary>
	public float TurnDestroyPercentageToBulletsClampedPercentage(float destroyPercentage)
	{
		if (destroyPercentage < this.oneBulletPercentage)
		{
			return 0f;
		}
		if (destroyPercentage < this.twoBulletsPercentage)
		{
			return this.oneBulletPercentage;
		}
		if (destroyPercentage < this.threeBulletsPercentage)
		{
			return this.twoBulletsPercentage;
		}
		return this.threeBulletsPercentage;
	}

	/// <summary>
	/// Counts are indexed by HQ level minus one for levels up to 10. Higher levels and civilian
	/// types not listed return 0.
	/// </summary>
	public int GetCivilianMaxCount(CivilianController.CivilianType civilianType, byte hqLevel)
	{
		int result = 0;
		if (civilianType == CivilianController.CivilianType.Officer && hqLevel <= 10)
		{
			result = this.civilianOfficerCount[(int)(hqLevel - 1)];
		}
		else if (civilianType == CivilianController.CivilianType.Chicken && hqLevel <= 10)
		{
			result = this.civilianChickenCount[(int)(hqLevel - 1)];
		}
		else if (civilianType == CivilianController.CivilianType.Vulture && hqLevel <= 10)
		{
			result = this.civilianVultureCount[(int)(hqLevel - 1)];
		}
		else if (civilianType == CivilianController.CivilianType.Butterfly && hqLevel <= 10)
		{
			result = this.civilianButterflyCount[(int)(hqLevel - 1)];
		}
		else if (civilianType == CivilianController.CivilianType.Fish && hqLevel <= 10)
		{
			result = this.civilianFishCount[(int)(hqLevel - 1)];
		}
		return result;
	}

	public void SetTime(DateTime time)
	{
		// The given time is kept together with the local clock reading taken when it was stored.
		this.timestamp = time;
		this.lastTimestamp = DateTime.Now;
		// The last activity time is seeded from the given time only while it is still MinValue;
		// later calls leave it alone.
		if (UserActiveCheck.lastActivityTime == DateTime.MinValue)
		{
			UserActiveCheck.lastActivityTime = this.timestamp;
		}
	}

	public void DebugText(string text)
	{
		UnityEngine.Debug.Log(text);
	}

	public void LoadLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}

	public void LoadMainMenu()
	{
		// Both branches silence sound before the scene change. Release builds load the menu scene
		// by name, and other builds load the scene at build index 0.
		if (BuildHelper.isReleaseMode)
		{
			if (ControllerHelper.soundManager != null)
			{
				ControllerHelper.soundManager.ForceSilence();
			}
			Application.LoadLevel("MainMenuNew");
		}
		else
		{
			if (ControllerHelper.soundManager != null)
			{
				ControllerHelper.soundManager.ForceSilence();
			}
			Application.LoadLevel(0);
		}
	}

	public enum SpeedUp
	{
		BuildSpeed,
		GoldSpeed,
		SteelSpeed
	}

	/// <summary>
	/// Pairs a campaign name with its mission rows.
	/// </summary>
	public class CampaignProperties
	{
		public CampaignProperties(string campaignName, CSVArrayElement[] missions)
		{
			this.campaignName = campaignName;
			this.missions = missions;
		}

		public string campaignName;

		public CSVArrayElement[] missions;

		public class MissionProperties
		{
			public string levelName;

			public int maxCoins;

			public int maxSupplies;
		}
	}
}
