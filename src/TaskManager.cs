/*
 * Tracks a fixed, linear chain of tasks for the player's base. The taskStep enum orders the chain,
 * taskList holds each step's MainTask data, and the persisted integer mCurStep is cast to taskStep
 * to pick the current task. CheckTaskIsComplete counts the player's buildings of the current
 * task's type and compares their number or levels with the task's target. FinishBuildingOrUpgrade
 * calls it when a building with the given id has the current task's building type.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskManager : MonoBehaviour 
{
	/// <summary>
	/// Order matters: mCurStep is cast straight to this enum, so value 0 is BuildOilWell_2, and
	/// inserting or reordering members shifts every saved step. Finish has no taskList entry, and
	/// indexing the dictionary with it throws KeyNotFoundException.
	/// </summary>
	public enum taskStep
	{
		BuildOilWell_2,
		BuildSupplyFactory_2,
		LevelUpVault_2,
		Fight1_2,
		LevelUpSupplyDepot_2,
		LevelUpOilWell_2,
		LevelUpSupplyFactory_2,
		Fight1_3,
		
		LevelUpBarracks_2,
		LevelUpOilWell2_2,
		LevelUpSupplyFactory2_2,
		Fight1_4,
		
		LevelUpBase_3,
		BuildOilWell_3,
		BuildSupplyFactory_3,
		Fight1_5,
		
		BuildBunker_1,
		BuildSupplyDepot_2,
		BuildOilWellMore_2,
		
		Fight1_6, 
		
		BuildSniperTower_2,
		LevelUpSupplyDepot_3,
		LevelUpOilWellMore_2,
		BuildTechnologyCenter,
		
		Fight1_7, 
		
		LevelUpVault_3,
		LevelUpSupplyDepotMore_3,
		LevelUpHQ_4, 
		
		Finish,
		
	}
	public enum taskType
	{
		Build,
		LevelUp,
		Fight,
	}

	
	/// <summary>
	/// Constructor arguments are type, title, info, building type, target, coin, SupplyFactory and
	/// exp. For Build tasks target is a building count; for LevelUp it is a level that every
	/// building of that type must reach. Fight tasks use BuildingType.NONE.
	/// </summary>
	public static Dictionary<taskStep,MainTask> taskList = new Dictionary<taskStep, MainTask> {

		{taskStep.BuildOilWell_2, new MainTask(taskType.Build,"建造黄金矿场","请在空白地建造2个黄金矿场",Base.BuildingType.OilWell,2,0,60,30)},
		{taskStep.BuildSupplyFactory_2, new MainTask(taskType.Build,"建造炼钢厂","请在空白地建造2个炼钢厂",Base.BuildingType.SupplyFactory,2,60,0,30)},
		
		{taskStep.LevelUpVault_2, new MainTask(taskType.LevelUp,"升级金库","把现有的金库升级到2级",Base.BuildingType.Vault,2,0,220,20)},
		
		{taskStep.Fight1_2, new MainTask(taskType.Fight,"通关战役1-2","通过战役关卡1-2",Base.BuildingType.NONE,2,120,120,15)},
		
		{taskStep.LevelUpSupplyDepot_2, new MainTask(taskType.LevelUp,"升级钢材堆场","把现有的钢材堆场升级到2级",Base.BuildingType.SupplyDepot,2,220,0,20)},
		{taskStep.LevelUpOilWell_2, new MainTask(taskType.LevelUp,"升级黄金矿场","把现有的黄金矿场升级到2级",Base.BuildingType.OilWell,2,0,180,20)},
		{taskStep.LevelUpSupplyFactory_2, new MainTask(taskType.LevelUp,"升级炼钢厂","把现有的炼钢厂升级到2级",Base.BuildingType.SupplyFactory,2,180,0,20)},
		
		{taskStep.Fight1_3, new MainTask(taskType.Fight,"通关战役1-3","通过战役关卡1-3",Base.BuildingType.NONE,3,180,180,30)},
		
		{taskStep.LevelUpBarracks_2, new MainTask(taskType.LevelUp,"升级兵营","把现有的兵营升级到2级",Base.BuildingType.Barracks,2,100,0,20)},
		{taskStep.LevelUpOilWell2_2, new MainTask(taskType.LevelUp,"升级黄金矿场","把现有的黄金矿场升级到2级",Base.BuildingType.OilWell,2,0,180,20)},
		{taskStep.LevelUpSupplyFactory2_2, new MainTask(taskType.LevelUp,"升级炼钢厂","把现有的炼钢厂升级到2级",Base.BuildingType.SupplyFactory,2,180,0,20)},
		
		{taskStep.Fight1_4, new MainTask(taskType.Fight,"通关战役1-4","通过战役关卡1-4",Base.BuildingType.NONE,2,200,200,35)},
		
		{taskStep.LevelUpBase_3, new MainTask(taskType.LevelUp,"升级主基地","把自己的主基地升级到3级",Base.BuildingType.HQ,3,1100,0,30)},
		{taskStep.BuildOilWell_3, new MainTask(taskType.Build,"建造黄金矿场","请在空地新建造3个黄金矿场",Base.BuildingType.OilWell,3,0,90,40)},
		{taskStep.BuildSupplyFactory_3, new MainTask(taskType.Build,"建造炼钢厂","请在空地新建造3个炼钢厂",Base.BuildingType.SupplyFactory,3,90,0,40)},
		
		{taskStep.Fight1_5, new MainTask(taskType.Fight,"通关战役关卡1-5","通过关卡1-5",Base.BuildingType.NONE,5,250,250,40)},
		
		{taskStep.BuildBunker_1, new MainTask(taskType.Build,"建造地堡","请在空地建造1个地堡",Base.BuildingType.Bunker,1,0,280,20)},
		{taskStep.BuildSupplyDepot_2, new MainTask(taskType.Build,"建造钢材堆场","请在空地新建造2个钢材堆场",Base.BuildingType.SupplyDepot,4,120,0,30)},
		{taskStep.BuildOilWellMore_2, new MainTask(taskType.Build,"建造黄金矿场","请在空地新建造4个黄金矿场",Base.BuildingType.OilWell,4,0,120,50)},
		
		{taskStep.Fight1_6, new MainTask(taskType.Fight,"通关战役1-6","通过战役关卡1-6",Base.BuildingType.NONE,6,300,300,45)},
		
		{taskStep.BuildSniperTower_2, new MainTask(taskType.Build,"建造机枪塔","请在空地建造2个机枪塔",Base.BuildingType.SniperTower,2,0,120,30)},
		{taskStep.LevelUpSupplyDepot_3, new MainTask(taskType.LevelUp,"升级钢材堆场","把现有的钢材堆都升级到3级",Base.BuildingType.SupplyDepot,3,900,0,30)},
		{taskStep.LevelUpOilWellMore_2, new MainTask(taskType.LevelUp,"升级黄金矿场","把现有的黄金矿场都升级到2级",Base.BuildingType.OilWell,2,0,1600,40)},
		{taskStep.BuildTechnologyCenter, new MainTask(taskType.Build,"建造科技中心","请在空地建造1个科技中心",Base.BuildingType.TechnologyCenter,1,400,0,20)},
		
		{taskStep.Fight1_7, new MainTask(taskType.Fight,"通关战役1-7","通过战役关卡1-7",Base.BuildingType.NONE,2,350,350,50)},
		
		{taskStep.LevelUpVault_3, new MainTask(taskType.LevelUp,"升级金库","把现有的金库升级到3级",Base.BuildingType.Vault,3,0,900,30)},
		{taskStep.LevelUpSupplyDepotMore_3, new MainTask(taskType.LevelUp,"升级钢材堆场","把现有的钢材堆场升级到3级",Base.BuildingType.SupplyDepot,3,900,0,30)},
		{taskStep.LevelUpHQ_4, new MainTask(taskType.LevelUp,"升级主基地","把自己的主基地升级到4级",Base.BuildingType.HQ,4,1100,0,30)},
	};
	
	/// <summary>
	/// Data holder for one task step; the constructor copies each argument into its field.
	/// </summary>
	public class MainTask
	{
		public taskType type;
		public string taskTitle;
		public string taskInfo;
		public Base.BuildingType buildType;
		public int target;
		public int coin;
		public int SupplyFactory;
		public int exp;
		
		public MainTask(taskType type, string title, string info, Base.BuildingType btype, int tar, int coin, int SupplyFactory, int exp)
		{
			this.type = type;
			this.taskTitle = title;
			this.taskInfo = info;
			this.buildType = btype;
			this.target = tar;
			this.coin = coin;
			this.SupplyFactory = SupplyFactory;
			this.exp = exp;
		}
	}

	/// <summary>
	/// 0 serves both as the not-yet-loaded marker and as the value of the first step.
	/// </summary>
	private static int _mCurStep = 0;
	public static int mCurStep
	{
		get
		{
			// Because 0 is also a real step, the getter reads PlayerPrefs on every access while
			// the step is 0, not just once.
			if (_mCurStep == 0) {
				_mCurStep = PlayerPrefs.GetInt("taskstep",0);
			}
			return _mCurStep;
		}
		set
		{
			// Written through to PlayerPrefs under "taskstep" so the step survives restarts; the
			// getter reads the same key.
			_mCurStep = value ;
			PlayerPrefs.SetInt("taskstep",_mCurStep);
		}
	}
	
	
	
	/// <summary>
	/// buildId picks one building, which counts only if its type equals the current task's building
	/// type. The &amp;&amp; chain stops early, so CheckTaskIsComplete runs only for such a match,
	/// and a completed task is reported through Debug.LogError.
	/// </summary>
	public static void FinishBuildingOrUpgrade(int buildId)
	{
		BuildingBase[] allBuildings = GVar.Instance.playerBase.GetBuildingsArray();
		for (int index = 0, len = allBuildings.Length; index < len; index ++)
		{
			if (allBuildings [index].id == buildId && 
				taskList[(taskStep)(mCurStep)].buildType == allBuildings [index].buildingType &&
				CheckTaskIsComplete ()) {
				Debug.LogError("完成当前任务："+taskList[(taskStep)(mCurStep)].taskInfo);
			}
		}
	}

	public static void FinishTrainingOfSlots(int buildId)
	{
		
	}
	public static void FinishLevelUnlock(int buildId)
	{
		
	}
	
	public static bool CheckTaskIsComplete()
	{
		MainTask curT = taskList[(taskStep)(mCurStep)];
		// Build and LevelUp share one pass that collects how many buildings have the task's type
		// and what their levels are.
		if (curT.type == taskType.Build || curT.type == taskType.LevelUp) {
			BuildingBase[] allBuildings = GVar.Instance.playerBase.GetBuildingsArray ();
			int count = 0;
			List<int> buildLevels = new List<int>();
			for (int index = 0, len = allBuildings.Length; index < len; index ++)
			{
				if(allBuildings[index].buildingType == curT.buildType)
				{
					count ++;
					buildLevels.Add((int)allBuildings[index].level);
				}
			}
			switch (curT.type)
			{
			case taskType.LevelUp:
				bool allAtTarget = true;
				// buildLevels holds exactly count entries, one per matching building. For example,
				// LevelUpVault_2 with vault levels [2, 1] fails at the 1 but passes with [2]. With
				// no matching buildings the loop never runs, and the result is true.
				for (int i=0;i<count;i++){
					if(buildLevels[i] < curT.target)
					{
						allAtTarget = false;
						break;
					}
				}
				return allAtTarget;
			case taskType.Build:
				// For example, BuildOilWell_2 has target 2, so any two or more oil wells in the
				// base complete it, including ones built before this step began.
				if(count >= curT.target)
				{
					return true ;
				}
				// An unmet Build target leaves the switch and reaches the final return false.
				break;
			}
		}
		// Fight tasks only log each mission of the current campaign and never report completion
		// here.
		if (curT.type == taskType.Fight) {
            SinglePlayerCampaign campaign = GVar.Instance.user.singlePlayerCampaigns [GVar.Instance.currentSinglePlayerCampaign];
            for (int i = 0; i<campaign.missions.Count; i++) {
                SinglePlayerMission item = campaign.missions [i];
			Debug.LogError(item.tries+" ; "+item.levelName+" ; "+item.unlocked);
            }
		}
		return false;
	}
}
