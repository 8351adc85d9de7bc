/// <summary>
/// The game's own listener type: ServerGUIBridge calls its listeners with no arguments.
/// </summary>
public delegate void EventHandler();
