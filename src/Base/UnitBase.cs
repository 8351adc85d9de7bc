using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class UnitBase
	{
		public enum UnitType
		{
		}
	}
}
