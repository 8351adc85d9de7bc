/*
 * Runs a developer start screen drawn with IMGUI. Awake rebuilds GVar and resets NetClient's
 * static queues and flags. Start restores the player name saved by OnNameEnter, or uses a fixed
 * default chosen by BuildHelper.isZalrizoBuildMode. OnGUI offers server play, three local start
 * modes and a game-data download; a chosen mode sets GVar flags, and LoadGame switches scenes 0.1
 * s later. The download spawns one TextDownloader per CSVType except Profanity, and
 * OneCSVFileDownloadedSuccesfully reloads the main menu once all of them have reported.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Main : MonoBehaviour
{
	public Transform nameInput;
	public UILabel serverAddress;
    #region privatevars
    private int csvFilesDownloadCount;
    private bool csvDownloadedStarted;
    private bool levelLoadStarted;
	private int campaignNumber;
	private readonly int maxCampaignNumber = 6;
    #endregion privatevars
    void Awake()
    {
        GVar.Clean();
        GVar.Instance.Init();
        NetClient.currentOrderNumber = 0;
        NetClient.containerNames = new List<string>();
        NetClient.containerDatas = new ArrayList();
        NetClient.containerOrderNumbers = new List<int>();
        NetClient.backupContainerNames = new List<string>();
        NetClient.backupContainerDatas = new ArrayList();
        NetClient.backupContainerOrderNumbers = new List<int>();
        NetClient.allianceChatMessagesList = new List<AllianceChatMessageItem>();
        NetClient.outOfSyncMessageReceived = false;
        NetClient.outOfSyncMessageText = string.Empty;
        NetClient.lastSyncTime = DateTime.UtcNow;
        NetClient.tryingToReconnect = false;
        NetClient.reconnectDns = null;
        NetClient.cheatCheckHasFailed = false;
        IAPAgent.isPurchaseHappening = false;
        NetClient.waitingForGameCenterAuthenticate = false;
        NetClient.waitingForInAppPurchase = false;
        ChatSubMenu.allianceChatMessageContents = new List<ChatMessageContents>();
    }

    // Use this for initialization
    void Start()
    {
		// Load player name from save file if there is one
		if (System.IO.File.Exists(GVar.Instance.saveSystem.platformSavePath + @"userinfo"))
		{
			System.IO.FileStream file = System.IO.File.OpenRead(GVar.Instance.saveSystem.platformSavePath + @"userinfo");
			System.IO.BinaryReader reader = new System.IO.BinaryReader(file);

			// ReadString reads the length-prefixed string that BinaryWriter.Write(string) stores
			// in OnNameEnter.
			GVar.Instance.user.name = reader.ReadString();
			GVar.Instance.userToLoadFromServer = GVar.Instance.user.name;
			file.Close();
		}
		
		// A missing or empty name is replaced by a default and shown in the input, so server play
		// has a name to load.
		if(GVar.Instance.user.name == null || GVar.Instance.user.name.Length < 1) 
		{
			if(BuildHelper.isZalrizoBuildMode)
			{
				GVar.Instance.user.name = "Adam";
				GVar.Instance.userToLoadFromServer = GVar.Instance.user.name;
			    nameInput.GetComponentInChildren<UILabel>().text = "Adam";
			}
			else
			{
				GVar.Instance.user.name = "_test";
				GVar.Instance.userToLoadFromServer = GVar.Instance.user.name;
				nameInput.GetComponentInChildren<UILabel>().text = "_test";
			}
		}
		else
		{
			nameInput.GetComponentInChildren<UILabel>().text = GVar.Instance.user.name;
		}
		
		UpdateButtons();
		OnNameEnter();
        serverAddress.text = "Server address: " + NetClient.GetConnectiomUrl();
    }

    void OnGUI()
	{
		// Once a download or load starts, only a status box is drawn, so no second action can be
		// chosen.
		if(csvDownloadedStarted) 
		{
			GUI.Box(new Rect(Screen.width * 0.4f, Screen.height * 0.2f, Screen.width * 0.2f, Screen.height * 0.12f), "Wait for restart!");
			return;
		}
		if(levelLoadStarted) 
		{
			GUI.Box(new Rect(Screen.width * 0.4f, Screen.height * 0.2f, Screen.width * 0.2f, Screen.height * 0.12f), "Game loading");
			return;
		}

		if(GUI.Button(new Rect(Screen.width * 0.375f, Screen.height * 0.3f, Screen.width * 0.25f, Screen.height * 0.25f), "Play on server"))
		{
			if(GVar.Instance.userToLoadFromServer != null && GVar.Instance.userToLoadFromServer.Length > 0)
			{
				UserActiveCheck.lastActivityTime = DateTime.MinValue;
				NetClient.Reset();
				// The name is held in a local across GVar.Clean and written back after it,
				// together with loadFromNet.
				string user = GVar.Instance.userToLoadFromServer;
				Debug.Log("Name: " + user);

				GVar.Clean();

				GVar.Instance.userToLoadFromServer = user;
				GVar.Instance.loadFromNet = true;
				levelLoadStarted = true;
				// LoadGame runs 0.1 s later through Invoke, and the frames in between show only
				// the Game loading box.
				Invoke("LoadGame", 0.1f);
			}
        }
		if(GUI.Button(new Rect(Screen.width * 0.2f, Screen.height * 0.6f, Screen.width * 0.2f, Screen.height * 0.1f), "Continue local game"))
		{
			levelLoadStarted = true;
			Invoke("LoadGame", 0.1f);
		}
        if (GUI.Button(new Rect(Screen.width * 0.4f, Screen.height * 0.6f, Screen.width * 0.2f, Screen.height * 0.1f), "New local game"))
        {
			GVar.Instance.doCleanStart = true;
			levelLoadStarted = true;
			Invoke("LoadGame", 0.1f);
        }
		if (GUI.Button(new Rect(Screen.width * 0.6f, Screen.height * 0.6f, Screen.width * 0.2f, Screen.height * 0.1f), "New local dev game"))
		{
			GVar.Instance.doDevCleanStart = true;
			levelLoadStarted = true;
			Invoke("LoadGame", 0.1f);
		}

		if (GUI.Button(new Rect(Screen.width * 0.4f, Screen.height * 0.1f, Screen.width * 0.2f, Screen.height * 0.12f), "Download Game data\n\n Press this before first game!"))
		{
			csvDownloadedStarted = true;
            GameObject tempDownloader = null;
            // Numbers the downloader objects from 1, giving Downloader1, Downloader2 and so on.
            int tempCount = 1;
			foreach(CSVType type in System.Enum.GetValues(typeof(CSVType)))
			{
				// Profanity is never downloaded here, which is why the completion count excludes
				// one type.
				if(type == CSVType.Profanity) continue;
				
				tempDownloader = GenerateDownloadMacro(tempCount);
				tempDownloader.GetComponent<TextDownloader>().DownloadFile(type);
                ++tempCount;
			}
		}
	}

    private void LoadGame()
    {
        Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
    }
    private GameObject GenerateDownloadMacro(int number)
    {
        GameObject newObject = new GameObject("Downloader" + number);
        newObject.AddComponent<TextDownloader>();
        return newObject;
    }
    public void OnNameEnter()
    {
        string valueType = nameInput.GetComponentInChildren<UILabel>().text;
        if (valueType == null || valueType.Length < 1)
        {
            return;
        }
		// Strips one trailing newline and then one trailing '|', in that order, so "bob|\n"
		// becomes "bob". A lone "\n" ends up empty and is saved as an empty name.
		if(valueType[valueType.Length - 1] == '\n')
		{
			valueType = valueType.Substring(0, valueType.Length - 1);
		}
        if (valueType.Length > 0 && valueType[valueType.Length - 1] == '|')
        {
            valueType = valueType.Substring(0, valueType.Length - 1);
        }
		GVar.Instance.userToLoadFromServer = valueType;
		// File.OpenWrite does not truncate an existing file, but ReadString in Start reads only as
		// many bytes as the length prefix says, so bytes left over from a longer earlier name are
		// ignored.
		System.IO.FileStream file = System.IO.File.OpenWrite(GVar.Instance.saveSystem.platformSavePath+@"userinfo");
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
		writer.Write(valueType);
		file.Close();

        UpdateButtons();
    }
	private void ReloadSceneAndGvar()
	{
		// Called after the last CSV file arrives; GVar and NetClient are reset before the main
		// menu loads.
		GVar.Clean();
		NetClient.Reset();
		GVar.Instance.LoadMainMenu();
	}

    private void UpdateButtons()
    {
        nameInput.gameObject.SetActive(true);
        bool buttonHackedYouState = false;
        if (GVar.Instance.user.userID == 0)
        {            
			nameInput.gameObject.SetActive(true);
            buttonHackedYouState = true;
        }
    }
    public void OneCSVFileDownloadedSuccesfully()
    {
        ++csvFilesDownloadCount;
        // Fires once, when the count reaches the number of CSVType values minus Profanity. With 10
        // types, the ninth success reloads, and calls past that do nothing.
        if (csvFilesDownloadCount == System.Enum.GetNames(typeof(CSVType)).Length - 1)
        {
            ReloadSceneAndGvar();
        }
    }
}
