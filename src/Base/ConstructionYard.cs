using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// Houses one engineer, who works on one building or one destroyable at a time (id 0: idle).
	/// </summary>
	[Serializable]
	public class ConstructionYard : BuildingBase
	{
		private int idOfWorkingBuilding;

		private int idOfWorkingDestroyable;

		private ConstructionYard() {}

		/// <summary>The type is ConstructionYard or ConstructionYard_VIP.</summary>
		public ConstructionYard(int id, BuildingType type, DateTime buildTime) : base(id, type, buildTime)
		{
		}

		public ConstructionYard(ConstructionYard previous) : base(previous)
		{
			idOfWorkingBuilding = previous.idOfWorkingBuilding;
			idOfWorkingDestroyable = previous.idOfWorkingDestroyable;
		}

		public int GetIdOfWorkingBuilding()
		{
			return idOfWorkingBuilding;
		}

		public int GetIdOfWorkingDestroyable()
		{
			return idOfWorkingDestroyable;
		}

		public void SetIdOfWorkingBuilding(int buildingId)
		{
			idOfWorkingBuilding = buildingId;
		}

		public void SetIdOfWorkingDestroyable(int destroyableId)
		{
			idOfWorkingDestroyable = destroyableId;
		}

		public override string GetClassName()
		{
			return typeof(ConstructionYard).Name;
		}
	}
}
