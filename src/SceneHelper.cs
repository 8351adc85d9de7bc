using UnityEngine;

/// <summary>
/// Picks the game scene to load from the flags set before a scene change. Going back home
/// (GVar.returningToOwnBase, when not already at home) wins; then a war battle (goingToWarBattle), a
/// campaign battle (goingToBattle with singlePlayerBattle), a battle (goingToBattle), a visit
/// (NetClient.visitPlayerId set) and a replay (goingToReplay); with none of them, the player's own
/// base. The request flags of the other kinds of scene are cleared, so that a stale one never decides
/// a later change; the chosen kind's flags stay for the new scene to read.
/// </summary>
public static class SceneHelper
{
	public const string ownBaseScene = "OwnBase";
	public const string battleScene = "Battle";
	public const string warBattleScene = "WarBattle";
	public const string campaignScene = "Campaign";
	public const string visitScene = "Visit";
	public const string replayScene = "Replay";

	/// <summary>Set before loading a scene to watch a replay.</summary>
	public static bool goingToReplay;

	public static string GetNameOfNextSceneToLoad()
	{
		GVar gVar = GVar.Instance;
		if (gVar.returningToOwnBase && Application.loadedLevelName != ownBaseScene)
		{
			gVar.goingToBattle = false;
			gVar.goingToWarBattle = false;
			goingToReplay = false;
			return ownBaseScene;
		}
		gVar.returningToOwnBase = false;
		string scene = ownBaseScene;
		if (gVar.goingToWarBattle)
		{
			scene = warBattleScene;
		}
		else if (gVar.goingToBattle)
		{
			scene = gVar.singlePlayerBattle ? campaignScene : battleScene;
		}
		else if (NetClient.visitPlayerId > 0)
		{
			scene = visitScene;
		}
		else if (goingToReplay)
		{
			scene = replayScene;
		}
		if (scene != replayScene)
		{
			goingToReplay = false;
		}
		return scene;
	}
}
