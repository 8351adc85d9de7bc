public enum DeviceOS
{
}
