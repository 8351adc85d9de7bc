using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Barracks : BuildingBase
	{
	}
}
