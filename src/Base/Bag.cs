/*
 * Holds a fixed catalog that maps every bag item kind to a main category, a sub-kind number, a
 * duration and a numeric parameter, plus BagItem, a serializable pair of item kind and count. The
 * static constructor fills the catalog once, before any static member is first used, and
 * GetItemInfoByType is the only read path. Speed-up entries carry their effect in time, resource
 * entries carry the amount in Param, and unit and card entries carry an index in SubType with
 * Param 1. A kind with no catalog entry, such as None, reads back as a zeroed BagItemInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

namespace Base
{		
	// Нативный класс для сумок
	[Serializable]
	public class BagManager
	{
		/// <summary>
		/// Values are pinned explicitly from 0 to 48, and every value except None has a catalog
		/// entry, so adding or renumbering a kind needs a matching line in the static constructor.
		/// </summary>
		public enum BagItemType
		{
			BuildSpeed_5m = 0,
			BuildSpeed_30m = 1,
			BuildSpeed_1h = 2,
			BuildSpeed_1d = 3,
			SupplieSpeed_1h_2 = 4,
			SupplieSpeed_2h_2 = 5,
			SupplieSpeed_6h_2 = 6,
			SupplieSpeed_1d_2 = 7,
			CoinsSpeed_1h_2 = 8,
			CoinsSpeed_2h_2 = 9,
			CoinsSpeed_6h_2 = 10,
			CoinsSpeed_1d_2 = 11,
			Res_Supplies_2k = 12,
			Res_Supplies_5k = 13,
			Res_Supplies_10k = 14,
			Res_Supplies_20k = 15,
			Res_Supplies_50k = 16,
			Res_Supplies_100k = 17,
			Res_Supplies_150k = 18,
			Res_Supplies_200k = 19,
			Res_Coins_2k = 20,
			Res_Coins_5k = 21,
			Res_Coins_10k = 22,
			Res_Coins_20k = 23,
			Res_Coins_50k = 24,
			Res_Coins_100k = 25,
			Res_Coins_150k = 26,
			Res_Coins_200k = 27,
			Unit_MissileTank = 28,
			Unit_Rifleman = 29,
			Unit_Grenadier = 30,
			Unit_MissileTrooper = 31,
			Unit_Paratrooper = 32,
			Unit_LightArmouredCar = 33,
			Unit_ArmouredFightingVehicle = 34,
			Unit_BombRobot = 35,
			Unit_AttackHelicopter = 36,
			Unit_Drone = 37,
			Unit_Gunship = 38,
			Unit_Jetpack = 39,
			Unit_Hovercraft = 40,
			Card_ArtilleryStrike = 41,
			Card_Assault = 42,
			Card_Medic = 43,
			Card_Speed = 44,
			Card_EMP = 45,
			Card_Armour = 46,
			Card_Nuke = 47,
			None = 48
		}
		
		/// <summary>
		/// The catalog assigns only the first four values; None is never stored in an entry.
		/// </summary>
		public enum ItemMainType
		{
			SpeedUp = 0,
			Resource = 1,
			Unit = 2,
			Card = 3,
			None = 4
		}
		
		/// <summary>
		/// In the catalog, SubType is 0 for BuildSpeed entries, 1 for CoinsSpeed and Res_Coins
		/// entries, and 2 for SupplieSpeed and Res_Supplies entries; for units and cards it is a
		/// separate index.
		/// </summary>
		public struct BagItemInfo
		{
			public ItemMainType MainType;
			public int SubType;
			public int Param;
			public TimeSpan time;
			
			/// <summary>
			/// Arguments come as type, sub-kind, duration, parameter, so the duration is third and
			/// Param fourth, unlike the field order.
			/// </summary>
			public BagItemInfo (ItemMainType type, int sub, TimeSpan tick, int param)
			{
				MainType = type;
				SubType = sub;
				time = tick;
				Param = param;
			}
		}
		
		/// <summary>
		/// Filled only by the static constructor; being private and readonly, the reference cannot
		/// be replaced afterwards.
		/// </summary>
		static readonly Dictionary<BagItemType, BagItemInfo> ItemList;
		
		/// <summary>
		/// Dictionary.Add throws on a repeated key, so listing one kind twice would make the type
		/// initializer fail and leave every static member of BagManager unusable.
		/// </summary>
		static BagManager ()
		{
			Dictionary<BagItemType, BagItemInfo> data = new Dictionary<BagItemType, BagItemInfo>();
			data.Add(BagItemType.BuildSpeed_5m, new BagItemInfo(ItemMainType.SpeedUp, 0, new TimeSpan(0, 5, 0), 0));
			data.Add(BagItemType.BuildSpeed_30m, new BagItemInfo(ItemMainType.SpeedUp, 0, new TimeSpan(0, 30, 0), 0));
			data.Add(BagItemType.BuildSpeed_1h, new BagItemInfo(ItemMainType.SpeedUp, 0, new TimeSpan(1, 0, 0), 0));
			// The four-argument TimeSpan is days, hours, minutes, seconds, so (1, 0, 0, 0) is one
			// day while the three-argument (1, 0, 0) above is one hour.
			data.Add(BagItemType.BuildSpeed_1d, new BagItemInfo(ItemMainType.SpeedUp, 0, new TimeSpan(1, 0, 0, 0), 0));
			// Supply and coin speed-ups set Param to 2, whereas the build speed-ups above set it
			// to 0.
			data.Add(BagItemType.SupplieSpeed_1h_2, new BagItemInfo(ItemMainType.SpeedUp, 2, new TimeSpan(1, 0, 0), 2));
			data.Add(BagItemType.SupplieSpeed_2h_2, new BagItemInfo(ItemMainType.SpeedUp, 2, new TimeSpan(2, 0, 0), 2));
			data.Add(BagItemType.SupplieSpeed_6h_2, new BagItemInfo(ItemMainType.SpeedUp, 2, new TimeSpan(6, 0, 0), 2));
			data.Add(BagItemType.SupplieSpeed_1d_2, new BagItemInfo(ItemMainType.SpeedUp, 2, new TimeSpan(1, 0, 0, 0), 2));
			data.Add(BagItemType.CoinsSpeed_1h_2, new BagItemInfo(ItemMainType.SpeedUp, 1, new TimeSpan(1, 0, 0), 2));
			data.Add(BagItemType.CoinsSpeed_2h_2, new BagItemInfo(ItemMainType.SpeedUp, 1, new TimeSpan(2, 0, 0), 2));
			data.Add(BagItemType.CoinsSpeed_6h_2, new BagItemInfo(ItemMainType.SpeedUp, 1, new TimeSpan(6, 0, 0), 2));
			data.Add(BagItemType.CoinsSpeed_1d_2, new BagItemInfo(ItemMainType.SpeedUp, 1, new TimeSpan(1, 0, 0, 0), 2));
			// Resource entries use a zero TimeSpan and put the amount in Param, e.g.
			// Res_Supplies_2k stores 2000.
			data.Add(BagItemType.Res_Supplies_2k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 2000));
			data.Add(BagItemType.Res_Supplies_5k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 5000));
			data.Add(BagItemType.Res_Supplies_10k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 10000));
			data.Add(BagItemType.Res_Supplies_20k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 20000));
			data.Add(BagItemType.Res_Supplies_50k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 50000));
			data.Add(BagItemType.Res_Supplies_100k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 100000));
			data.Add(BagItemType.Res_Supplies_150k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 150000));
			data.Add(BagItemType.Res_Supplies_200k, new BagItemInfo(ItemMainType.Resource, 2, new TimeSpan(), 200000));
			data.Add(BagItemType.Res_Coins_2k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 2000));
			data.Add(BagItemType.Res_Coins_5k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 5000));
			data.Add(BagItemType.Res_Coins_10k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 10000));
			data.Add(BagItemType.Res_Coins_20k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 20000));
			data.Add(BagItemType.Res_Coins_50k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 50000));
			data.Add(BagItemType.Res_Coins_100k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 100000));
			data.Add(BagItemType.Res_Coins_150k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 150000));
			data.Add(BagItemType.Res_Coins_200k, new BagItemInfo(ItemMainType.Resource, 1, new TimeSpan(), 200000));
			// Unit sub-kinds do not follow enum order: MissileTank takes 9, Rifleman 0, and 2 and
			// 8 are never used.
			data.Add(BagItemType.Unit_MissileTank, new BagItemInfo(ItemMainType.Unit, 9, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Rifleman, new BagItemInfo(ItemMainType.Unit, 0, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Grenadier, new BagItemInfo(ItemMainType.Unit, 1, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_MissileTrooper, new BagItemInfo(ItemMainType.Unit, 3, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Paratrooper, new BagItemInfo(ItemMainType.Unit, 4, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_LightArmouredCar, new BagItemInfo(ItemMainType.Unit, 5, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_ArmouredFightingVehicle, new BagItemInfo(ItemMainType.Unit, 6, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_BombRobot, new BagItemInfo(ItemMainType.Unit, 7, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_AttackHelicopter, new BagItemInfo(ItemMainType.Unit, 10, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Drone, new BagItemInfo(ItemMainType.Unit, 11, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Gunship, new BagItemInfo(ItemMainType.Unit, 12, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Jetpack, new BagItemInfo(ItemMainType.Unit, 13, new TimeSpan(), 1));
			data.Add(BagItemType.Unit_Hovercraft, new BagItemInfo(ItemMainType.Unit, 14, new TimeSpan(), 1));
			// Card sub-kinds run 0 to 6 in the same order as the Card_ enum values.
			data.Add(BagItemType.Card_ArtilleryStrike, new BagItemInfo(ItemMainType.Card, 0, new TimeSpan(), 1));
			data.Add(BagItemType.Card_Assault, new BagItemInfo(ItemMainType.Card, 1, new TimeSpan(), 1));
			data.Add(BagItemType.Card_Medic, new BagItemInfo(ItemMainType.Card, 2, new TimeSpan(), 1));
			data.Add(BagItemType.Card_Speed, new BagItemInfo(ItemMainType.Card, 3, new TimeSpan(), 1));
			data.Add(BagItemType.Card_EMP, new BagItemInfo(ItemMainType.Card, 4, new TimeSpan(), 1));
			data.Add(BagItemType.Card_Armour, new BagItemInfo(ItemMainType.Card, 5, new TimeSpan(), 1));
			data.Add(BagItemType.Card_Nuke, new BagItemInfo(ItemMainType.Card, 6, new TimeSpan(), 1));
			// The field is assigned only after every entry has been added.
			ItemList = data;
		}
		
		/// <summary>
		/// Checks ContainsKey before indexing because the Dictionary indexer throws
		/// KeyNotFoundException for a missing key.
		/// </summary>
		public static BagItemInfo GetItemInfoByType(BagItemType type)
		{
			if(ItemList.ContainsKey(type))
			{
				return ItemList[type];
			}
			// The default struct has MainType SpeedUp (value 0), SubType 0, Param 0 and zero time,
			// so only its zero time sets it apart from a BuildSpeed entry.
			return new BagItemInfo();
		}
	}

	/// <summary>
	/// Serializable inventory record: one item kind and how many of it are held.
	/// </summary>
	[Serializable]
	public class BagItem
	{
		public BagManager.BagItemType type;
		
		public int amount;
		
		public BagItem (BagManager.BagItemType _type, int _amount)
		{
			this.type = _type;
			this.amount = _amount;
		}
		
		/// <summary>
		/// Leaves type at BuildSpeed_5m (enum value 0) and amount at 0 until the fields are set.
		/// </summary>
		public BagItem ()
		{
		}
	}
}
