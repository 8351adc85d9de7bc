/*
 * A ResearchCenter building record: the id-and-time constructor tags it
 * BuildingType.ResearchCenter, and the copy constructor defers to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ResearchCenter : BuildingBase
	{
		private ResearchCenter() {}

		public ResearchCenter(int id, DateTime buildTime) : base(id, BuildingType.ResearchCenter, buildTime)
		{
		}

		public ResearchCenter(ResearchCenter previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(ResearchCenter).Name;
		}
	}
}
