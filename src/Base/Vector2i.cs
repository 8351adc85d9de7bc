using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public struct Vector2i
	{
	}
}
