using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's recorder and player (tag "Replay"). While an enemy base is attacked, every
/// command the battle takes is stored in the ReplayObject with the frame it came in; in a replay
/// of that battle the same commands are applied again at the same frames. PeopleController steps
/// the frames (StepFrame) before anything else moves.
/// </summary>
public class Replay : MonoBehaviour
{
	private ReplayObject recordedReplay;
	private ReplayObject playedReplay;
	private int frame;
	private int nextCommandIndex;
	private bool isPlayerActive;

	// The deploy about to be recorded: Base only passes the slot, the point and the troops come
	// from PeopleController.
	private int deploySlot;
	private UnitBase.UnitType deployUnitType = UnitBase.UnitType.NONE;
	private int deployAmount;
	private Vector3 deployPosition;

	public void StartRecording(ReplayObject replayObject)
	{
		recordedReplay = replayObject;
		playedReplay = null;
		isPlayerActive = false;
		frame = 0;
	}

	/// <summary>PeopleController tells what it deploys just before Base records the deploy.</summary>
	public void SetDeployToRecord(int slot, UnitBase.UnitType unitType, int amount, Vector3 position)
	{
		deploySlot = slot;
		deployUnitType = unitType;
		deployAmount = amount;
		deployPosition = position;
	}

	/// <summary>
	/// Records a command at the current frame. A deploy keeps its slot in intValue, the troops'
	/// type in unitType and the deploy point in x and z; the point lies on the ground, so y carries
	/// the number of troops. EndReplay closes the recording.
	/// </summary>
	public void TakeCommand(ReplayObject.ReplayCommandType commandType, ReplayObject.ReplayCommandParameters parameters)
	{
		if (recordedReplay == null)
		{
			return;
		}

		if (commandType == ReplayObject.ReplayCommandType.SetUnitSlotDeployed || commandType == ReplayObject.ReplayCommandType.SetRequestUnitSlotDeployed)
		{
			parameters.intValue = deploySlot;
			parameters.unitType = deployUnitType;
			parameters.x = deployPosition.x;
			parameters.y = deployAmount;
			parameters.z = deployPosition.z;
		}

		recordedReplay.AddCommand(frame, commandType, parameters);

		if (commandType == ReplayObject.ReplayCommandType.EndReplay)
		{
			recordedReplay = null;
		}
	}

	/// <summary>Plays a recorded battle from its first frame; nothing plays when it is null.</summary>
	public void StartReplay(ReplayObject replayObject)
	{
		playedReplay = replayObject;
		recordedReplay = null;
		frame = 0;
		nextCommandIndex = 0;
		isPlayerActive = replayObject != null;
	}

	/// <summary>True while a replay is playing, until its EndReplay command or its last command.</summary>
	public bool IsPlayerActive()
	{
		return isPlayerActive;
	}

	/// <summary>
	/// One frame of the battle: a replay applies the commands of this frame, and both the
	/// recording and the replay move on a frame.
	/// </summary>
	public void StepFrame()
	{
		if (isPlayerActive)
		{
			List<ReplayObject.ReplayCommand> commands = playedReplay.commands;
			while (isPlayerActive && nextCommandIndex < commands.Count && commands[nextCommandIndex].frame <= frame)
			{
				ApplyCommand(commands[nextCommandIndex]);
				nextCommandIndex++;
			}
			if (nextCommandIndex >= commands.Count)
			{
				isPlayerActive = false;
			}
		}

		if (isPlayerActive || recordedReplay != null)
		{
			frame++;
		}
	}

	private void ApplyCommand(ReplayObject.ReplayCommand command)
	{
		ReplayObject.ReplayCommandParameters p = command.parameters;
		switch (command.commandType)
		{
		case ReplayObject.ReplayCommandType.NewUnitTypesAtBattleStart:
			ControllerHelper.touchClicker.NewUnitTypesAtBattleStart();
			break;
		case ReplayObject.ReplayCommandType.AddUnitTypeToUnitTypesAtBattleStart:
			ControllerHelper.touchClicker.AddUnitTypeToUnitTypesAtBattleStart(p.unitType);
			break;
		case ReplayObject.ReplayCommandType.InitBuildingControllerRandomSeed:
			ControllerHelper.buildingController.InitBattleRandom(p.intValue);
			break;
		case ReplayObject.ReplayCommandType.InitBuildingControllerBuildingObjectsRandomSeed:
			ControllerHelper.buildingController.InitBuildingObjectsBattleRandom();
			break;
		case ReplayObject.ReplayCommandType.InitPeopleControllerRandomSeed:
			ControllerHelper.peopleController.InitBattleRandom(p.intValue);
			break;
		case ReplayObject.ReplayCommandType.InitPeopleControllerEnemyUnitsBattleRandomForSeedRandom:
			PeopleController.InitEnemyUnitsBattleRandomForSeedRandom(p.intValue);
			break;
		case ReplayObject.ReplayCommandType.InitProjectileControllerRandomSeed:
			ControllerHelper.projectileController.InitBattleRandom(p.intValue);
			break;
		case ReplayObject.ReplayCommandType.SetUnitSlotDeployed:
		case ReplayObject.ReplayCommandType.SetRequestUnitSlotDeployed:
			ControllerHelper.peopleController.DeployUnitsForReplay(p.intValue, p.unitType, (int)p.y, new Vector3(p.x, 0f, p.z));
			break;
		case ReplayObject.ReplayCommandType.BattleCard:
			PlayBattleCard(p);
			break;
		case ReplayObject.ReplayCommandType.EndReplay:
			isPlayerActive = false;
			break;
		}
	}

	private static void PlayBattleCard(ReplayObject.ReplayCommandParameters p)
	{
		Vector3 hit = new Vector3(p.x, p.y, p.z);
		Vector3 particlePosition = new Vector3(p.particleX, p.particleY, p.particleZ);
		switch (p.cardType)
		{
		case BattleCardBase.CardType.ArtilleryStrike:
			ControllerHelper.buildingController.BattleCardArtilleryStrike(hit);
			break;
		case BattleCardBase.CardType.EMP:
			ControllerHelper.buildingController.BattleCardEMP(hit);
			break;
		case BattleCardBase.CardType.Nuke:
			ControllerHelper.buildingController.BattleCardNuke(hit);
			break;
		case BattleCardBase.CardType.Assault:
			ControllerHelper.buildingController.BattleCardAssault(hit, particlePosition);
			break;
		case BattleCardBase.CardType.Medic:
			ControllerHelper.buildingController.BattleCardMedic(hit, particlePosition);
			break;
		case BattleCardBase.CardType.Armour:
			ControllerHelper.buildingController.BattleCardArmour(hit, particlePosition);
			break;
		case BattleCardBase.CardType.Speed:
			ControllerHelper.buildingController.BattleCardSpeed(hit, particlePosition);
			break;
		}
	}
}
