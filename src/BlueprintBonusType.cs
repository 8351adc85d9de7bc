public enum BlueprintBonusType
{
}
