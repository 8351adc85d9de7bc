using System;
using UnityEngine;

namespace Base
{
	public enum ResearchType
	{
	}
}
