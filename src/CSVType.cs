/// <summary>
/// The game's CSV tables. Each is src/Resources/CSV/&lt;type&gt;.csv, or its downloaded copy in
/// CSVReader.downloadFolder (Main.cs's "Download Game data" fetches every table but Profanity).
/// </summary>
public enum CSVType
{
	Campaigns,
	Profanity
}
