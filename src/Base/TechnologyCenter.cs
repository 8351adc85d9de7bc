/*
 * A TechnologyCenter building record: the id-and-time constructor tags it
 * BuildingType.TechnologyCenter, and the copy constructor passes previous straight to
 * BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class TechnologyCenter : BuildingBase
	{
		private TechnologyCenter() {}

		public TechnologyCenter(int id, DateTime buildTime) : base(id, BuildingType.TechnologyCenter, buildTime)
		{
		}

		public TechnologyCenter(TechnologyCenter previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(TechnologyCenter).Name;
		}
	}
}
