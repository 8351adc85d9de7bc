/*
 * A Mortar building: its constructors hand the id, BuildingType.Mortar and build time, or a
 * previous Mortar, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Mortar : BuildingBase
	{
		private Mortar() {}

		public Mortar(int id, DateTime buildTime) : base(id, BuildingType.Mortar, buildTime)
		{
		}

		public Mortar(Mortar previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Mortar).Name;
		}
	}
}
