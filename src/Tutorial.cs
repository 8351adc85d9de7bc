using System;

/// <summary>
/// The player's progress through the first-play tutorial (User.tutorial). TutorialGUI reads the
/// current step each frame and moves it on or back as the player acts.
/// </summary>
[Serializable]
public class Tutorial
{
	public TutorialStatus tutorialStatus = TutorialStatus.Started;

	public TutorialStep currentStep = TutorialStep.Step1;

	// The battle's tap-and-hold hint: how far it has come (BattleSubMenu stops at 5) and whether it was shown.
	public int tapAndHoldTutorial;

	public bool isTapAndHoldShowed;

	/// <summary>
	/// Moves to the next step in the tutorial's order; from End the tutorial is finished.
	/// </summary>
	public void GoToNextPhase()
	{
		if (tutorialStatus != TutorialStatus.Started)
		{
			return;
		}
		if (currentStep >= TutorialStep.End)
		{
			currentStep = TutorialStep.End;
			tutorialStatus = TutorialStatus.Finished;
			return;
		}
		currentStep++;
	}

	/// <summary>
	/// Sets the current step, backwards when the player left the expected screen, or forwards to skip a part.
	/// </summary>
	public void JumpBackToStep(TutorialStep step)
	{
		currentStep = step;
	}
}
