using System;
using UnityEngine;

public static class Functions
{
	/// <summary>
	/// Medals for buying coins or supplies: one per 100, at least one for any amount.
	/// </summary>
	public static int CalculateResourcesToMedals(int amount)
	{
		if (amount <= 0)
		{
			return 0;
		}
		return (int)Math.Ceiling(amount / 100.0);
	}

	/// <summary>
	/// Medals for buying alliance money, which is dearer: one per 10.
	/// </summary>
	public static int CalculateAllianceMoneyToMedals(int amount)
	{
		if (amount <= 0)
		{
			return 0;
		}
		return (int)Math.Ceiling(amount / 10.0);
	}

	/// <summary>
	/// A copy of the building's model for a UI card, greyed when the card is disabled; null when the
	/// type has no model.
	/// </summary>
	public static GameObject InstantiateBuildingToUI(Vector3 position, Base.BuildingType type, int level, bool turnDisabled)
	{
		GameObject prefab = Resources.Load("Prefabs/Buildings/" + type) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		GameObject model = (GameObject)UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
		model.name = type + "_" + level;
		if (turnDisabled)
		{
			foreach (UIWidget widget in model.GetComponentsInChildren<UIWidget>(true))
			{
				widget.color = Color.grey;
			}
		}
		return model;
	}
}
