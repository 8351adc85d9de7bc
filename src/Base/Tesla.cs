using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// A defence that shoots from a charge; each shot in a battle uses some of loadedAmount, and
	/// reloading fills it to GVar.teslaLoadedAmountMax again.
	/// </summary>
	[Serializable]
	public class Tesla : BuildingBase
	{
		public int loadedAmount;

		private Tesla() {}

		public Tesla(int id, DateTime buildTime) : base(id, BuildingType.Tesla, buildTime)
		{
			loadedAmount = GVar.Instance.teslaLoadedAmountMax;
		}

		public Tesla(Tesla previous) : base(previous)
		{
			loadedAmount = previous.loadedAmount;
		}

		/// <summary>
		/// Pays the reload price (GVar.GetBuildingReloadCost) and fills the charge.
		/// </summary>
		public override ActionResult ReloadTesla()
		{
			GameResource cost = GVar.Instance.GetBuildingReloadCost(this);
			if (!GVar.Instance.user.CanAfford(cost))
			{
				return EnumHelper.GetActionResultFromResourceType(cost.type);
			}

			GVar.Instance.user.UseResource(cost);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_ReloadTesla, buildingType + "|" + cost.type + "|" + cost.amount);
			TDGAItem.OnUse(cost.type + "-" + Statistics.SubID_ReloadTesla, cost.amount);
			loadedAmount = GVar.Instance.teslaLoadedAmountMax;

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("ReloadTesla", id);
			}
			return ActionResult.Ok;
		}

		public override string GetClassName()
		{
			return typeof(Tesla).Name;
		}
	}
}
