using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// What a unit research raises. Attack is the screens' name for Damage.
	/// </summary>
	public enum ResearchType
	{
		Damage = 0,
		Attack = Damage,
		Health = 1,
		UnitSize = 2
	}
}
