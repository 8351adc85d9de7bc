using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Hangar : BuildingBase
	{
	}
}
