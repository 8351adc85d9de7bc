using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class BuildingBase
	{
		public enum BuildingActions
		{
		}

		public enum BuildingState
		{
		}

		public virtual string GetClassName()
		{
			return "BuildingBase";
		}
	}
}
