public enum LocalizationLanguages
{
}
