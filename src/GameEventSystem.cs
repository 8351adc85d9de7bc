/*
 * Keeps an unsorted list of timed game events. When polled with the current time, it fires the
 * handler for each event whose completion time has passed, earliest first, and then removes that
 * event. The index of the earliest event is cached and recomputed after every add, removal or
 * end-time change. Instant events bypass the list and go straight to their handlers. Listeners are
 * kept per event kind as delegate chains, and ClearListenersOnInGameGUIDestroy drops them all at
 * once.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Value type: list lookups by value compare all three fields, and changing a copy leaves the list
/// entry unchanged.
/// </summary>
public struct GameEvent
{
	public GameEvent(GameEventType gameEventType, DateTime endTime)
	{
		this.eventType = gameEventType;
		this.completionTime = endTime;
		// -1 marks an event not tied to a building.
		this.buildingId = -1;
	}

	public GameEvent(GameEventType gameEventType, DateTime endTime, int id)
	{
		this.eventType = gameEventType;
		this.completionTime = endTime;
		this.buildingId = id;
	}

	/// <summary>
	/// Field-by-field copy, used when a list entry is rewritten with a new end time.
	/// </summary>
	public GameEvent(GameEvent oldEvent)
	{
		this.eventType = oldEvent.eventType;
		this.completionTime = oldEvent.completionTime;
		this.buildingId = oldEvent.buildingId;
	}

	public GameEventType eventType;

	public DateTime completionTime;

	public int buildingId;
}

public class GameEventSystem
{
	private event BuildingLevelIncreaseHandler buildingLevelIncreaseHandler;

	private event BuildingBuildHandler buildingBuildHandler;

	private event BoostEndedHandler boostEndedHandler;

	private event DestroyableRemovedHandler destroyableRemovedHandler;

	private event UnitTrainingCompletedHandler unitTrainingCompletedHandler;

	private event CardDevelopCompletedHandler cardDevelopCompletedHandler;

	/// <summary>
	/// New events are appended; only the cached earliest index is updated, and the list is not
	/// sorted.
	/// </summary>
	public void AddEvent(GameEvent newEvent)
	{
		this.eventList.Add(newEvent);
		this.UpdateFirstEventToCompleteIndex();
	}

	public void CheckListAndProcessHappenedEvents(DateTime currentTime)
	{
		// -1 means the list is empty.
		if (this.firstEventToCompleteIndex < 0)
		{
			return;
		}
		// Strict comparison: an event due exactly at currentTime waits for a later poll.
		if (this.eventList[this.firstEventToCompleteIndex].completionTime < currentTime)
		{
			GameEvent dueEvent = this.eventList[this.firstEventToCompleteIndex];
			this.DoCallbackFor(dueEvent.eventType, currentTime, dueEvent.buildingId);
			// The event is removed after the callback. A callback that adds or removes events
			// moves the index, so the due event is looked up again by value before removal.
			int dueIndex = this.eventList.IndexOf(dueEvent);
			if (dueIndex >= 0)
			{
				this.eventList.RemoveAt(dueIndex);
			}
			this.UpdateFirstEventToCompleteIndex();
			// Each recursive call handles one more due event, earliest first, until the earliest
			// remaining event is still in the future or the list is empty.
			this.CheckListAndProcessHappenedEvents(currentTime);
		}
	}

	public void RemoveEvent(GameEvent eventToRemove)
	{
		this.RemoveEvent(eventToRemove.eventType, eventToRemove.completionTime);
	}

	/// <summary>
	/// Removes only the first event matching both type and end time; buildingId is ignored, and a
	/// miss leaves the list untouched.
	/// </summary>
	public void RemoveEvent(GameEventType typeToRemove, DateTime endTime)
	{
		int foundIndex = -1;
		for (int i = 0; i < this.eventList.Count; i++)
		{
			if (this.eventList[i].eventType == typeToRemove && this.eventList[i].completionTime == endTime)
			{
				foundIndex = i;
				break;
			}
		}
		if (foundIndex > -1)
		{
			this.eventList.RemoveAt(foundIndex);
			this.UpdateFirstEventToCompleteIndex();
			return;
		}
	}

	/// <summary>
	/// Moves every training event that ended at oldEndTime to newEndTime. Each struct element is
	/// copied, changed and written back, because the list indexer returns a copy.
	/// </summary>
	public void ResetTrainingCompleteTime(DateTime oldEndTime, DateTime newEndTime)
	{
		for (int i = 0; i < this.eventList.Count; i++)
		{
			if (this.eventList[i].eventType == GameEventType.Training && this.eventList[i].completionTime == oldEndTime)
			{
				GameEvent value = new GameEvent(this.eventList[i]);
				value.completionTime = newEndTime;
				this.eventList[i] = value;
			}
		}
		this.UpdateFirstEventToCompleteIndex();
	}

	/// <summary>
	/// Works like ResetTrainingCompleteTime, for development events.
	/// </summary>
	public void ResetDevelopCompleteTime(DateTime oldEndTime, DateTime newEndTime)
	{
		for (int i = 0; i < this.eventList.Count; i++)
		{
			if (this.eventList[i].eventType == GameEventType.Development && this.eventList[i].completionTime == oldEndTime)
			{
				GameEvent value = new GameEvent(this.eventList[i]);
				value.completionTime = newEndTime;
				this.eventList[i] = value;
			}
		}
		this.UpdateFirstEventToCompleteIndex();
	}

	/// <summary>
	/// A linear scan for the smallest completion time. Only a strictly earlier time replaces the
	/// current pick, so ties keep the lower index. Example: end times 5, 3, 3 give index 1.
	/// </summary>
	private void UpdateFirstEventToCompleteIndex()
	{
		if (this.eventList.Count < 1)
		{
			this.firstEventToCompleteIndex = -1;
			return;
		}
		DateTime completionTime = this.eventList[0].completionTime;
		this.firstEventToCompleteIndex = 0;
		for (int i = 1; i < this.eventList.Count; i++)
		{
			if (this.eventList[i].completionTime < completionTime)
			{
				completionTime = this.eventList[i].completionTime;
				this.firstEventToCompleteIndex = i;
			}
		}
	}

	/// <summary>
	/// Only boost, training and development events have callbacks. The list entry of any other type
	/// is removed without one.
	/// </summary>
	private void DoCallbackFor(GameEventType eventType, DateTime currenTime, int id)
	{
		switch (eventType)
		{
		case GameEventType.BoostEnded:
			if (this.boostEndedHandler != null)
			{
				this.boostEndedHandler(id);
			}
			break;
		case GameEventType.Training:
			// For training and development events, the current base is checked with the same time
			// before listeners receive the building id.
			GVar.Instance.GetCurrentBase().CheckIfTrainingIsDoneAndUpdateIfNeeded(currenTime);
			if (this.unitTrainingCompletedHandler != null)
			{
				this.unitTrainingCompletedHandler(id);
			}
			break;
		case GameEventType.Development:
			GVar.Instance.GetCurrentBase().CheckIfDevelopmentIsDoneAndUpdateIfNeeded(currenTime);
			if (this.cardDevelopCompletedHandler != null)
			{
				this.cardDevelopCompletedHandler(id);
			}
			break;
		}
	}

	/// <summary>
	/// Fires the handler for building upgrades, builds and removed destroyables immediately,
	/// passing the parameter through. These never enter the event list, and other types do nothing.
	/// </summary>
	public void DoInstantEvent(GameEventType eventType, int additionalParameter)
	{
		switch (eventType)
		{
		case GameEventType.BuildingUpgrade:
			if (this.buildingLevelIncreaseHandler != null)
			{
				this.buildingLevelIncreaseHandler(additionalParameter);
			}
			break;
		case GameEventType.BuildingBuild:
			if (this.buildingBuildHandler != null)
			{
				this.buildingBuildHandler(additionalParameter);
			}
			break;
		case GameEventType.DestroyableRemoved:
			if (this.destroyableRemovedHandler != null)
			{
				this.destroyableRemovedHandler(additionalParameter);
			}
			break;
		}
	}

	/// <summary>
	/// Each Add appends to the chain, so a handler added twice runs twice; Delegate.Remove removes
	/// its last occurrence.
	/// </summary>
	public void AddListenerForBuildingLevelIncrease(BuildingLevelIncreaseHandler addedBuildingLevelIncreaseHandler)
	{
		this.buildingLevelIncreaseHandler = (BuildingLevelIncreaseHandler)Delegate.Combine(this.buildingLevelIncreaseHandler, addedBuildingLevelIncreaseHandler);
	}

	public void RemoveListenerFromBuildingLevelIncrease(BuildingLevelIncreaseHandler removedBuildingLevelIncreaseHandler)
	{
		this.buildingLevelIncreaseHandler = (BuildingLevelIncreaseHandler)Delegate.Remove(this.buildingLevelIncreaseHandler, removedBuildingLevelIncreaseHandler);
	}

	public void AddListenerForBuildingBuilt(BuildingBuildHandler addedBuildingBuildHandler)
	{
		this.buildingBuildHandler = (BuildingBuildHandler)Delegate.Combine(this.buildingBuildHandler, addedBuildingBuildHandler);
	}

	public void RemoveListenerFromBuildingBuilt(BuildingBuildHandler removedBuildingBuildHandler)
	{
		this.buildingBuildHandler = (BuildingBuildHandler)Delegate.Remove(this.buildingBuildHandler, removedBuildingBuildHandler);
	}

	public void AddListenerForBoostEnded(BoostEndedHandler addedBoostEndedHandler)
	{
		this.boostEndedHandler = (BoostEndedHandler)Delegate.Combine(this.boostEndedHandler, addedBoostEndedHandler);
	}

	public void RemoveListenerFromBoostEnded(BoostEndedHandler removedBoostEndedHandler)
	{
		this.boostEndedHandler = (BoostEndedHandler)Delegate.Remove(this.boostEndedHandler, removedBoostEndedHandler);
	}

	public void AddListenerForDestroyableRemoved(DestroyableRemovedHandler addedDestroyableRemovedHandler)
	{
		this.destroyableRemovedHandler = (DestroyableRemovedHandler)Delegate.Combine(this.destroyableRemovedHandler, addedDestroyableRemovedHandler);
	}

	public void RemoveListenerFromDestroyableRemoved(DestroyableRemovedHandler removedDestroyableRemovedHandler)
	{
		this.destroyableRemovedHandler = (DestroyableRemovedHandler)Delegate.Remove(this.destroyableRemovedHandler, removedDestroyableRemovedHandler);
	}

	public void AddListenerForUnitTrainingCompleted(UnitTrainingCompletedHandler addedUnitTrainingCompletedHandler)
	{
		this.unitTrainingCompletedHandler = (UnitTrainingCompletedHandler)Delegate.Combine(this.unitTrainingCompletedHandler, addedUnitTrainingCompletedHandler);
	}

	public void RemoveListenerFromUnitTrainingCompleted(UnitTrainingCompletedHandler removedUnitTrainingCompletedHandler)
	{
		this.unitTrainingCompletedHandler = (UnitTrainingCompletedHandler)Delegate.Remove(this.unitTrainingCompletedHandler, removedUnitTrainingCompletedHandler);
	}

	public void AddListenerForCardDevelopCompletedHandler(CardDevelopCompletedHandler addedCardDevelopCompletedHandler)
	{
		this.cardDevelopCompletedHandler = (CardDevelopCompletedHandler)Delegate.Combine(this.cardDevelopCompletedHandler, addedCardDevelopCompletedHandler);
	}

	public void RemoveListenerFromCardDevelopCompletedHandler(CardDevelopCompletedHandler removedCardDevelopCompletedHandler)
	{
		this.cardDevelopCompletedHandler = (CardDevelopCompletedHandler)Delegate.Remove(this.cardDevelopCompletedHandler, removedCardDevelopCompletedHandler);
	}

	/// <summary>
	/// All six handler chains are reset, dropping every listener regardless of who added it.
	/// </summary>
	public void ClearListenersOnInGameGUIDestroy()
	{
		this.buildingLevelIncreaseHandler = null;
		this.buildingBuildHandler = null;
		this.boostEndedHandler = null;
		this.destroyableRemovedHandler = null;
		this.unitTrainingCompletedHandler = null;
		this.cardDevelopCompletedHandler = null;
	}

	/// <summary>
	/// firstEventToCompleteIndex points at this list's earliest entry and must be refreshed after
	/// any direct change.
	/// </summary>
	public List<GameEvent> eventList = new List<GameEvent>();

	public int firstEventToCompleteIndex = -1;
}
