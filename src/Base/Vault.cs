/*
 * A Vault building: its constructors pass the id, BuildingType.Vault and build time, or a previous
 * Vault, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Vault : BuildingBase
	{
		private Vault() {}

		public Vault(int id, DateTime buildTime) : base(id, BuildingType.Vault, buildTime)
		{
		}

		public Vault(Vault previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Vault).Name;
		}
	}
}
