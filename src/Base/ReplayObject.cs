using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ReplayObject
	{
		public enum ReplayCommandType
		{
		}

		[Serializable]
		public class ReplayCommandParameters
		{
		}
	}
}
