using System;
using UnityEngine;

/// <summary>
/// Keeps the UILabel on its object showing the time left until an end time (server time), once a
/// second; at the end it shows zero time.
/// </summary>
public class LabelTimeUpdater : MonoBehaviour
{
	private UILabel label;
	private DateTime endTime;
	private bool colonSeparated;

	/// <summary>Starts showing the time left until end; colonSeparated picks "hh:mm:ss" over "1d 2h".</summary>
	public void Init(DateTime end, bool colonSeparated)
	{
		label = GetComponent<UILabel>();
		SetNewEndTime(end, colonSeparated);
	}

	public void SetNewEndTime(DateTime end, bool colonSeparated)
	{
		endTime = end;
		this.colonSeparated = colonSeparated;
		CancelInvoke("UpdateLabel");
		InvokeRepeating("UpdateLabel", 0f, 1f);
	}

	private void UpdateLabel()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		TimeSpan left = endTime - GVar.Instance.timestamp;
		if (left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
		}
		label.text = colonSeparated ? TimerHandler.GetStringWithColonSeparationFromTimeSpan(left) : TimerHandler.GetStringFromTimeSpan(left, 2);
		if (left == TimeSpan.Zero)
		{
			CancelInvoke("UpdateLabel");
		}
	}
}
