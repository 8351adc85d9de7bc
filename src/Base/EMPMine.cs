/*
 * An EMPMine building: its constructors hand the id, BuildingType.EMPMine and build time, or a
 * previous EMPMine, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class EMPMine : BuildingBase
	{
		private EMPMine() {}

		public EMPMine(int id, DateTime buildTime) : base(id, BuildingType.EMPMine, buildTime)
		{
		}

		public EMPMine(EMPMine previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(EMPMine).Name;
		}
	}
}
