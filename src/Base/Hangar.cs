/*
 * A Hangar building: the id-and-time constructor tags it BuildingType.Hangar, and the copy
 * constructor defers to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Hangar : BuildingBase
	{
		private Hangar() {}

		public Hangar(int id, DateTime buildTime) : base(id, BuildingType.Hangar, buildTime)
		{
		}

		public Hangar(Hangar previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Hangar).Name;
		}
	}
}
