public enum BlueprintType
{
}
