using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Fetches one CSV table (&lt;type&gt;.csv) from the game data source and stores it where the CSV loader
/// reads downloaded tables (CSVReader.GetDownloadPath), then tells Main. The source is the folder or
/// http(s) address in the environment variable GAME_DATA_SOURCE; by default the game's own data
/// folder (the tables shipped under Resources/CSV).
/// </summary>
public class TextDownloader : MonoBehaviour
{
	public const string sourceSetting = "GAME_DATA_SOURCE";

	private static readonly HttpClient http = new HttpClient();

	private static string GetSource()
	{
		string source = Environment.GetEnvironmentVariable(sourceSetting);
		if (string.IsNullOrEmpty(source))
		{
			source = Path.Combine(AppContext.BaseDirectory, "Resources", "CSV");
		}
		return source;
	}

	public void DownloadFile(CSVType type)
	{
		StartCoroutine(Download(type));
	}

	private IEnumerator Download(CSVType type)
	{
		string source = GetSource();
		string fileName = type.ToString() + ".csv";
		Task<string> fetch;
		if (source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
		{
			fetch = http.GetStringAsync(source.TrimEnd('/') + "/" + fileName);
		}
		else
		{
			fetch = File.ReadAllTextAsync(Path.Combine(source, fileName));
		}
		while (!fetch.IsCompleted)
		{
			yield return null;
		}
		if (fetch.Status != TaskStatus.RanToCompletion)
		{
			Debug.LogError("Download of " + fileName + " from " + source + " failed: " + fetch.Exception?.GetBaseException().Message);
			yield break;
		}
		string path = CSVReader.GetDownloadPath(type);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, fetch.Result);
		Main main = FindObjectOfType<Main>();
		if (main != null)
		{
			main.OneCSVFileDownloadedSuccesfully();
		}
	}
}
