/// <summary>
/// The tutorial's states; GoToNextPhase acts only while the status is Started and sets Finished at
/// the end.
/// </summary>
public enum TutorialStatus
{
	NotStarted,
	Started,
	Finished
}
