/*
 * A bunker building: its constructor passes BuildingType.Bunker to the base, and GetClassName
 * reports the type name "Bunker".
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Bunker : BuildingBase
	{
		private Bunker() {}

		public Bunker(int id, DateTime buildTime) : base(id, BuildingType.Bunker, buildTime)
		{
		}

		public Bunker(Bunker previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Bunker).Name;
		}
	}
}
