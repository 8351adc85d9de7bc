public enum DeviceOS
{
	/// <summary>
	/// First member, so it is the value of any unset DeviceOS field.
	/// </summary>
	Unknown,
	Android,
	iOS
}
