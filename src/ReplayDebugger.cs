/*
 * Collects debug strings in a list, tagging each with a running number from 0 so entries keep
 * their insertion order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ReplayDebugger
{
	public void NewDebugItem(string item)
	{
		this.debugList.Add(new ReplayDebugger.ReplayDebugItem(this.index, item));
		this.index++;
	}

	public List<ReplayDebugger.ReplayDebugItem> debugList;

	private int index;

	public struct ReplayDebugItem
	{
		public ReplayDebugItem(int index, string item)
		{
			this.index = index;
			this.item = item;
		}

		public int index;

		public string item;
	}
}
