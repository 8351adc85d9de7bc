using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// A recorded attack: the commands the battle took, each at the frame it happened, so that
	/// the defender can play the battle back. Kept in the attacked base (Base.SaveReplayObject).
	/// </summary>
	[Serializable]
	public class ReplayObject
	{
		/// <summary>The version a replay must carry to be played back (Base.GetReplayObject).</summary>
		public const string currentVersionNumber = "2.3.0.0";

		public enum ReplayCommandType
		{
			NewUnitTypesAtBattleStart,
			InitBuildingControllerRandomSeed,
			InitBuildingControllerBuildingObjectsRandomSeed,
			InitPeopleControllerRandomSeed,
			InitPeopleControllerEnemyUnitsBattleRandomForSeedRandom,
			InitProjectileControllerRandomSeed,
			AddUnitTypeToUnitTypesAtBattleStart,
			SetUnitSlotDeployed,
			SetRequestUnitSlotDeployed,
			BattleCard,
			EndReplay
		}

		/// <summary>
		/// The arguments of one command: a seed or slot number (intValue), a unit type, or a
		/// battle card with its hit point (x, y, z) and, for some cards, its particle position.
		/// </summary>
		[Serializable]
		public class ReplayCommandParameters
		{
			public int intValue;
			public UnitBase.UnitType unitType = UnitBase.UnitType.NONE;
			public BattleCardBase.CardType cardType = BattleCardBase.CardType.NONE;
			public float x;
			public float y;
			public float z;
			public float particleX;
			public float particleY;
			public float particleZ;

			public ReplayCommandParameters()
			{
			}

			public ReplayCommandParameters(int value)
			{
				intValue = value;
			}

			public ReplayCommandParameters(UnitBase.UnitType type)
			{
				unitType = type;
			}

			public ReplayCommandParameters(BattleCardBase.CardType type, float x, float y, float z)
			{
				cardType = type;
				this.x = x;
				this.y = y;
				this.z = z;
			}

			public ReplayCommandParameters(BattleCardBase.CardType type, float x, float y, float z, float particleX, float particleY, float particleZ) : this(type, x, y, z)
			{
				this.particleX = particleX;
				this.particleY = particleY;
				this.particleZ = particleZ;
			}
		}

		[Serializable]
		public class ReplayCommand
		{
			public int frame;
			public ReplayCommandType commandType;
			public ReplayCommandParameters parameters;
		}

		public int replayId;

		public string versionNumber;

		public List<ReplayCommand> commands = new List<ReplayCommand>();

		/// <summary>The blueprint boosts that were on in the recorded battle.</summary>
		public List<BlueprintBonusType> blueprintBonusTypes;

		public ReplayObject()
		{
		}

		/// <summary>
		/// A new recording of the current version, holding the blueprint boosts active now.
		/// </summary>
		public ReplayObject(bool newRecording)
		{
			if (newRecording)
			{
				versionNumber = currentVersionNumber;
				if (GVar.Instance.battleController != null)
				{
					blueprintBonusTypes = GVar.Instance.battleController.GetBlueprintBoostsActiveInThisBattle(GVar.Instance.timestamp);
				}
			}
		}

		public void AddCommand(int frame, ReplayCommandType commandType, ReplayCommandParameters parameters)
		{
			commands.Add(new ReplayCommand { frame = frame, commandType = commandType, parameters = parameters });
		}

		/// <summary>
		/// The frame of the EndReplay command, or int.MaxValue when the recording has none.
		/// </summary>
		public int FindReplayBattleEndFrame()
		{
			for (int i = 0; i < commands.Count; i++)
			{
				if (commands[i].commandType == ReplayCommandType.EndReplay)
				{
					return commands[i].frame;
				}
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Stores the replay in the attacked base under that base's next replay id; the battle
		/// log entry then points at it with the base's replayId - 1.
		/// </summary>
		public void SaveReplay()
		{
			Core.Base attackedBase = GVar.Instance.enemyBase;
			replayId = attackedBase.replayId++;
			attackedBase.AddNewReplayObject(this);
		}
	}
}
