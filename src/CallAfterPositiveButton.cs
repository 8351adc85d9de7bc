/// <summary>
/// Called when the player confirms a popup; returns whether the action was done.
/// </summary>
public delegate bool CallAfterPositiveButton();
