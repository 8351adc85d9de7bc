public enum AdditionalInGameTip
{
}
