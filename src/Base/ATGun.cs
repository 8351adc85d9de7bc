/*
 * ATGun building whose constructor fixes BuildingType.ATGun, which BuildingBase uses to look up
 * its build time in GVar.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ATGun : BuildingBase
	{
		private ATGun() {}

		public ATGun(int id, DateTime buildTime) : base(id, BuildingType.ATGun, buildTime)
		{
		}

		public ATGun(ATGun previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(ATGun).Name;
		}
	}
}
