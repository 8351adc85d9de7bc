public enum TutorialStep
{
}
