using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class PlayerMap
	{
		public enum MapMode
		{
		}
	}
}
