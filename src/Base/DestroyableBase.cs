/*
 * Models a removable map obstacle and its timed removal. Destruct checks for a free engineer and
 * enough of the cost resource, records start and end times, charges the cost and picks the medal
 * reward up front. CheckIfDestructIsCompleted, called with a timestamp, clears the times once the
 * end has passed, removes the object from scene and base, raises an event, grants achievement
 * progress and XP, and pays the stored medals. FinishDestructNow and InstantDesctruction charge
 * medals and set the end time to MinValue plus one second so that check completes at once.
 * destructEndTime equal to DateTime.MinValue marks an idle obstacle, and server commands go out
 * only when GVar.Instance.loadFromNet is set.
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

/// <summary>
/// Plain snapshot of an obstacle's id and grid coordinates, produced by GetMapCheck.
/// </summary>
public class DestroyableBaseMapCheck
{
	public int id;
	
	public int xPos;
	
	public int yPos;
	
	public DestroyableBaseMapCheck (int destroyableId, int x, int y)
	{
		id = destroyableId;
		
		xPos = x;
		
		yPos = y;
	}
}

namespace Base
{
	[Serializable]
	public class DestroyableBase
	{
		/// <summary>
		/// Each subclass passes its own value here; price, duration, cost type and XP are all
		/// looked up by this value through GVar.
		/// </summary>
		public enum DestroyableType
		{
			Rock01 = 0, 
			Rock02 = 1, 
			Ruins01 = 2, 
			Tree01 = 3, 
			Tree02 = 4, 
			Tree03 = 5, 
			Tree04 = 6, 
			TreeStump01 = 7, 
			GiftBox01 = 8
		}

		public int id;

		public DestroyableType destroyableType;

		/// <summary>
		/// DateTime.MinValue means no destruction in progress; IsDestructionUnderWork and
		/// CheckIfDestructIsCompleted both test against this sentinel.
		/// </summary>
		public DateTime destructEndTime = DateTime.MinValue;
		
		public DateTime destructStartTime = DateTime.MinValue;
		
		public Vector2i pos;
		
		/// <summary>
		/// Medal reward chosen when destruction starts and paid on completion; as a byte it holds 0
		/// to 255.
		/// </summary>
		public byte medalsGotFromDestroyable;

		public enum DestroyableAction
		{
			StartDestruct = 0,
			FinishDestructNow = 1
		}
		
		/// <summary>
		/// Leaves id at 0, type at Rock01 (value 0) and both times at MinValue.
		/// </summary>
		public DestroyableBase ()
		{
		}

		public DestroyableBase (int newId, DestroyableType ourType)
		{
			id = newId;
			this.destroyableType = ourType;
		}

		/// <summary>
		/// Copies id, type, both times and position, but not medalsGotFromDestroyable, which stays
		/// 0 in the copy.
		/// </summary>
		public DestroyableBase (DestroyableBase previous)
		{
			id = previous.id;
			destroyableType = previous.destroyableType;
			this.destructEndTime = previous.destructEndTime;
			this.destructStartTime = previous.destructStartTime;
			this.pos = previous.pos;
		}
		
		/// <summary>
		/// Passes actionTime to the timestamped overloads; an unlisted action value returns Ok and
		/// changes nothing.
		/// </summary>
		public ActionResult MakeAction (DestroyableAction action, DateTime actionTime)
		{
			switch (action) {
			case DestroyableAction.StartDestruct:
				return Destruct (actionTime);
			case DestroyableAction.FinishDestructNow:
				return FinishDestructNow (actionTime);
			default:
				return ActionResult.Ok;
			}
		}

		/// <summary>
		/// Uses the global current timestamp as the destruction start.
		/// </summary>
		public ActionResult Destruct ()
		{
			return Destruct (GVar.Instance.timestamp);
		}

		/// <summary>
		/// Both failure checks return before any state changes, so a refused call costs nothing.
		/// For a 60-second destruct started at time T, the end becomes T + 60 s, and the reward
		/// picked here is paid later by CheckIfDestructIsCompleted.
		/// </summary>
		public ActionResult Destruct (System.DateTime destructStartTimeStamp)
		{
			if (GVar.Instance.GetCurrentBase().GetFreeEngineers () < 1) {
				return ActionResult.NotEnoughEngineers;
			}
			
			if (!EnoughCurrencyForDestruct ()) {
				// The failure code is derived from whichever resource type this obstacle's
				// destruction costs.
				return EnumHelper.GetActionResultFromResourceType (GVar.Instance.GetDestructionCostResourceType (this.destroyableType));
			}
			
			// Times are set before the charge; the int duration from GetDestructTimeInSeconds is
			// widened to float.
			StartDestruction (GetDestructTimeInSeconds(), destructStartTimeStamp);
			
			GameResource resourceToUse = GetDestructCost ();
			
			GVar.Instance.user.UseResource(resourceToUse);
			
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_Destruct, 
	            destroyableType.ToString() + "|" + resourceToUse.type.ToString() + "|" + resourceToUse.amount.ToString());
			
			TDGAItem.OnUse (resourceToUse.type.ToString() + "-" + Statistics.SubID_Destruct, resourceToUse.amount);
			
			// A gift box pays the fixed giftBoxRewardMedals amount; every other type draws from
			// PickFromGiftBags.
			if (this.destroyableType != DestroyableType.GiftBox01) {
				this.medalsGotFromDestroyable = GVar.Instance.PickFromGiftBags ();
			}
			else {
				this.medalsGotFromDestroyable = (byte)GVar.Instance.giftBoxRewardMedals;
			}
			
			// The server is told only after the local state and charge are applied.
			if (GVar.Instance.loadFromNet) {
				NetClient.SendDestroyableCommand(this.id, DestroyableAction.StartDestruct);
			}
						
			return ActionResult.Ok;		
		}
		
		/// <summary>
		/// Clears the end time but not the start time, and refunds half the destruction price as
		/// Coins, whatever resource type Destruct charged. With a price of 999 the refund is 499
		/// after truncation, and if only 300 more coins fit, 300 is given.
		/// </summary>
		public void CancelDestruct ()
		{		
			if (GVar.Instance.loadFromNet && GVar.Instance.loadFromNet) {
			   NetClient.SendCommand ("CancelDestruct", this.id);
			}		
				
			this.destructEndTime = DateTime.MinValue;
			
			GameResource resourceToGive = new GameResource (GVar.Instance.GetDestructionPrice (this.destroyableType), GameResource.ResourceType.Coins);

			resourceToGive.amount = (int)(resourceToGive.amount * 0.5f);
			
			resourceToGive.amount = Math.Min (resourceToGive.amount, GVar.Instance.user.HowMuchCanStillCollect (resourceToGive.type));
			
			GVar.Instance.user.GiveResource (resourceToGive);
			
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_CancelDestruct, 
			    destroyableType.ToString() + "|" + GameResource.ResourceType.Coins.ToString() + "|" + resourceToGive.amount.ToString());	
		}
		
		public ActionResult FinishDestructNow ()
		{
			return (FinishDestructNow (GVar.Instance.timestamp));
		}
		
		/// <summary>
		/// Same medal formula that EnoughCurrencyForFinishDestructNow compares against the user's
		/// medals.
		/// </summary>
		public int GetFinishDestructNowMedalsNeed ()
		{
			return GVar.Instance.ConvertTimeToMedals(this.GetDestructTimeRemaining());
		}
		
		/// <summary>
		/// Medals are priced from the remaining time before the end time is overwritten. MinValue
		/// plus one second still counts as in progress, yet lies before any real timestamp, so the
		/// following completion check removes the obstacle at once and pays the reward stored by
		/// Destruct.
		/// </summary>
		public ActionResult FinishDestructNow (System.DateTime destructTimestamp)
		{
			if (EnoughCurrencyForFinishDestructNow ()) {
				int medalsToTake = GVar.Instance.ConvertTimeToMedals(this.GetDestructTimeRemaining());
				
				GVar.Instance.user.UseResource(new GameResource (medalsToTake, GameResource.ResourceType.Medals));
				
				Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_DestructFinishNow, 
                    destroyableType.ToString() + "|" + GameResource.ResourceType.Medals.ToString() + "|" + medalsToTake);
				
				TDGAItem.OnPurchase(Statistics.SubID_DestructFinishNow, (Int32)this.destroyableType, medalsToTake);
			
				//Завершаем конструирование
				this.destructEndTime = DateTime.MinValue.AddSeconds(1);
				
				CheckIfDestructIsCompleted (destructTimestamp, GVar.Instance.GetCurrentBase());
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendDestroyableCommand(this.id, DestroyableAction.FinishDestructNow);
				}
				
				return ActionResult.Ok;
			}
			
			return ActionResult.NotEnoughMedals;
		}

		/// <summary>
		/// Costs the fixed extra charge plus medals for the full destruct time, and needs no
		/// earlier Destruct, free engineer or coin or supply check. It completes through
		/// CheckIfDestructIsCompleted, then picks and pays the reward directly, and tells the
		/// server with RemoveDestroyableInstant.
		/// </summary>
		public ActionResult InstantDesctruction()
		{
			if (EnoughCurrencyForInstantDestruction()) 
			{
				int costOfFinish = this.GetCostOfInstantDestruction();
				
				GVar.Instance.user.UseResource(new GameResource (costOfFinish, GameResource.ResourceType.Medals));
				
				Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_InstantDesctruction, 
	                destroyableType.ToString() + "|" + GameResource.ResourceType.Medals.ToString() + "|" + costOfFinish);
				
				TDGAItem.OnPurchase(Statistics.SubID_InstantDesctruction, (Int32)this.destroyableType, costOfFinish);
				
				//Завершаем конструирование
				this.destructEndTime = DateTime.MinValue.AddSeconds(1);
				
				// Runs before the reward is picked; any medals stored from an earlier Destruct are
				// cleared first, so only the reward picked below is paid.
				this.medalsGotFromDestroyable = 0;
				CheckIfDestructIsCompleted (GVar.Instance.timestamp, GVar.Instance.GetCurrentBase());
				
				//Получаем награду
				if (this.destroyableType != DestroyableType.GiftBox01) {
					this.medalsGotFromDestroyable = GVar.Instance.PickFromGiftBags ();
				}
				else {
					this.medalsGotFromDestroyable = (byte)GVar.Instance.giftBoxRewardMedals;
				}
				
				// A zero reward skips the grant and both statistics calls.
				if (this.medalsGotFromDestroyable > 0) {
					GVar.Instance.user.GiveResource (new GameResource ((int)this.medalsGotFromDestroyable, GameResource.ResourceType.Medals));
					Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Destruct, 
				        destroyableType.ToString() + "|" + GameResource.ResourceType.Medals.ToString() + "|" + this.medalsGotFromDestroyable);
					
					TDGAVirtualCurrency.OnReward (this.medalsGotFromDestroyable, GameResource.ResourceType.Medals.ToString() + Statistics.SubID_Destruct);
				}
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendCommand ("RemoveDestroyableInstant", this.id);			
				}
							

				return ActionResult.Ok;
			}
			
			return ActionResult.NotEnoughMedals;
		}

		/// <summary>
		/// The start time is kept so GetDestructCompletionPercentage can measure progress between
		/// start and end.
		/// </summary>
		private void StartDestruction (float upgradeTime, System.DateTime destructStartTimeStamp)
		{
			this.destructEndTime = destructStartTimeStamp.AddSeconds (upgradeTime);
			
			this.destructStartTime = destructStartTimeStamp;
		}
		
		/// <summary>
		/// Also true for the MinValue-plus-one-second finish marker until
		/// CheckIfDestructIsCompleted runs.
		/// </summary>
		public bool IsDestructionUnderWork ()
		{
			return (this.destructEndTime != DateTime.MinValue);	
		}
		
		/// <summary>
		/// The comparison is strict, so a timestamp equal to the end time does not complete yet.
		/// Achievement progress and XP go to the player on PlayerBase and to the enemy on EnemyHq,
		/// while any other map mode gives neither; medals always go to GVar.Instance.user.
		/// </summary>
		public void CheckIfDestructIsCompleted (DateTime destructTimestamp, Core.Base thisBase)
		{
			if (this.destructEndTime > DateTime.MinValue && destructTimestamp > this.destructEndTime) {
				this.destructEndTime = DateTime.MinValue;
				this.destructStartTime = DateTime.MinValue;

				GVar.Instance.RemoveDestroyableGameObject(this.id);
				thisBase.DestroyDestroyable(id);
				thisBase.gameEventSystem.DoInstantEvent(GameEventType.DestroyableRemoved, id);
				
				//Добавляем ачивку за уборку
				if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.PlayerBase) {
					GVar.Instance.achievementAgent.AddOneToAchievement (CS.AchievementType.Landscaping);
				}
				else if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.EnemyHq) {
					GVar.Instance.achievementAgent.AddOneToAchievementEnemy (CS.AchievementType.Landscaping);
				}
				
				if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.PlayerBase) {
					GVar.Instance.user.GiveXp (GVar.Instance.GetDestroyableExperienceAmount (this.destroyableType));
				}
				else if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.EnemyHq) {
					GVar.Instance.enemyUser.GiveXp (GVar.Instance.GetDestroyableExperienceAmount (this.destroyableType));
				}

				if (this.medalsGotFromDestroyable > 0) {
					GVar.Instance.user.GiveResource (new GameResource ((int)this.medalsGotFromDestroyable, GameResource.ResourceType.Medals));
					Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Destruct, 
				            destroyableType.ToString() + "|" + GameResource.ResourceType.Medals.ToString() + "|" + this.medalsGotFromDestroyable);
					
					TDGAVirtualCurrency.OnReward (this.medalsGotFromDestroyable, GameResource.ResourceType.Medals.ToString () + Statistics.SubID_Destruct);
				}
			}
		}
		
		/// <summary>
		/// Compares against the price in the resource type configured for this obstacle type, not
		/// always Coins.
		/// </summary>
		public bool EnoughCurrencyForDestruct ()
		{
			return GVar.Instance.user.CanAfford (new GameResource(GetDestructPrice(), GVar.Instance.GetDestructionCostResourceType(destroyableType)));			
		}
		
		public bool EnoughCurrencyForFinishDestructNow ()
		{
			// True when the medals needed for the remaining time do not exceed the user's medals.
			if (GVar.Instance.ConvertTimeToMedals(GetDestructTimeRemaining()) <= GVar.Instance.user.medals) {
				return true;
			}
			return false;
		}
		
		public bool EnoughCurrencyForInstantDestruction ()
		{
			if (GetCostOfInstantDestruction () <= GVar.Instance.user.medals) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Priced on the full destruct time, not the remaining time: an extra cost of 5 plus 10
		/// medals from ConvertTimeToMedals gives 15.
		/// </summary>
		public int GetCostOfInstantDestruction()
		{
			return GVar.Instance.instantDestructionAdditionalMedalCost + GVar.Instance.ConvertTimeToMedals(TimeSpan.FromSeconds(GetDestructTimeInSeconds()));
		}

		/// <summary>
		/// Negative once the end has passed; when idle, the end is MinValue, so the result is a
		/// large negative span.
		/// </summary>
		public TimeSpan GetDestructTimeRemaining ()
		{
			return (this.destructEndTime - GVar.Instance.timestamp);	
		}
		
		/// <summary>
		/// Elapsed ticks over total ticks: 30 s into a 60 s destruct gives 0.5, and the value
		/// exceeds 1 after the end. If start and end are equal, the float division yields Infinity
		/// or NaN instead of throwing.
		/// </summary>
		public float GetDestructCompletionPercentage ()
		{
			return ((float)(GVar.Instance.timestamp - this.destructStartTime).Ticks / (float)(this.destructEndTime - this.destructStartTime).Ticks);			
		}
		
		public int GetDestructPrice ()
		{
			return GVar.Instance.GetDestructionPrice(destroyableType);
		}
		
		public GameResource GetDestructCost ()
		{
			return new GameResource(GetDestructPrice (), GVar.Instance.GetDestructionCostResourceType (destroyableType));
		}
		
		public int GetDestructTimeInSeconds ()
		{
			return GVar.Instance.GetDestructionTimeInSeconds(destroyableType);
		}
		
		/// <summary>
		/// Each subclass in this document overrides this with its own type name.
		/// </summary>
		public virtual string GetDestroyableName ()
		{
			return "FAIL!";
		}
		
		public virtual string GetClassName ()
		{
			return typeof (DestroyableBase).Name;
		}
    
		/// <summary>
		/// Builds a new snapshot from the current id and pos on each call.
		/// </summary>
		public DestroyableBaseMapCheck GetMapCheck ()
		{
			return new DestroyableBaseMapCheck (this.id, pos.x, pos.y);
		}
	}
}
