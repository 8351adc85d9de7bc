using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// The outcome of a player action on the base; anything but Ok names what stopped it.
	/// </summary>
	public enum ActionResult
	{
		Ok,
		NotEnoughMedals,
		NotEnoughCoins,
		NotEnoughSupplies,
		NotEnoughAllianceMoney,
		NotEnoughEngineers,
		RequirementsNotMet,
		AlreadyAtMaxLevel,
		ErrorBoostNotFound,
		NoSpaceInCardSlots,
		NoSpaceInUnitSlots,
		YouCannotAttackWithoutUnits
	}
}
