using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

/// <summary>
/// Keeps a local game in save slots: slot 1 holds the player's user and base, slot 2 the user and
/// base being attacked. Each slot is one file under platformSavePath. Also the game's serializer
/// (ToBytes / FromBytes), which NetClient uses to send and load the player's User and Base.
/// </summary>
public class SaveSystem
{
	/// <summary>
	/// Folder of the game's local files, ending with '/': the setting GAME_DATA_PATH (environment),
	/// else "SaveData" beside the program.
	/// </summary>
	public static string DataPath
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(path))
			{
				path = Path.Combine(AppContext.BaseDirectory, "SaveData");
			}
			Directory.CreateDirectory(path);
			return path.EndsWith("/") ? path : path + "/";
		}
	}

	// Folder of the save files and the name file "userinfo"; callers append file names to it.
	public string platformSavePath = DataPath;

	private int currentSaveSlotNumber = 1;

	[Serializable]
	private class SavedGame
	{
		public User user;
		public Base.Core.Base playerBase;
	}

	public void SetCurrentSaveSlotNumber(int slot)
	{
		currentSaveSlotNumber = slot;
	}

	public int GetCurrentSaveSlotNumber()
	{
		return currentSaveSlotNumber;
	}

	private string GetSlotPath(int slot)
	{
		return platformSavePath + "save" + slot + ".dat";
	}

	/// <summary>
	/// Writes the game of the current slot: slot 1 the player's user and base, slot 2 the attacked
	/// user and base. With alsoSavePlayer (the end of a battle, which changed both sides) the
	/// player's slot 1 is written as well.
	/// </summary>
	public void Save(bool alsoSavePlayer)
	{
		GVar gvar = GVar.Instance;
		if (currentSaveSlotNumber == 1)
		{
			WriteSlot(1, gvar.user, gvar.playerBase);
			return;
		}
		WriteSlot(currentSaveSlotNumber, gvar.enemyUser, gvar.enemyBase);
		if (alsoSavePlayer)
		{
			WriteSlot(1, gvar.user, gvar.playerBase);
		}
	}

	private void WriteSlot(int slot, User user, Base.Core.Base savedBase)
	{
		if (user == null || savedBase == null)
		{
			return;
		}
		SavedGame game = new SavedGame();
		game.user = user;
		game.playerBase = savedBase;
		File.WriteAllBytes(GetSlotPath(slot), ToBytes(game));
	}

	public bool HasSave(int slot)
	{
		return File.Exists(GetSlotPath(slot));
	}

	/// <summary>
	/// Loads the game of the current slot into GVar (slot 1: user and playerBase; other slots:
	/// enemyUser and enemyBase). False when the slot holds no game.
	/// </summary>
	public bool Load()
	{
		string path = GetSlotPath(currentSaveSlotNumber);
		if (!File.Exists(path))
		{
			return false;
		}
		SavedGame game = FromBytes<SavedGame>(File.ReadAllBytes(path));
		if (game == null || game.user == null || game.playerBase == null)
		{
			return false;
		}
		if (currentSaveSlotNumber == 1)
		{
			GVar.Instance.user = game.user;
			GVar.Instance.playerBase = game.playerBase;
		}
		else
		{
			GVar.Instance.enemyUser = game.user;
			GVar.Instance.enemyBase = game.playerBase;
		}
		return true;
	}

	#region serializer
	private static JsonSerializerOptions options;

	private static JsonSerializerOptions Options
	{
		get
		{
			if (options == null)
			{
				JsonSerializerOptions o = new JsonSerializerOptions();
				o.ReferenceHandler = ReferenceHandler.IgnoreCycles;
				o.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;
				o.TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly, KeepSubclasses } };
				options = o;
			}
			return options;
		}
	}

	/// <summary>
	/// The object as JSON bytes: every instance field, private ones too, and the class of each
	/// object held through a base type (a BuildingBase list keeps its HQ, Barracks...).
	/// </summary>
	public static byte[] ToBytes(object obj)
	{
		return JsonSerializer.SerializeToUtf8Bytes(obj, obj.GetType(), Options);
	}

	public static T FromBytes<T>(byte[] bytes)
	{
		return JsonSerializer.Deserialize<T>(bytes, Options);
	}

	private static bool IsSaved(FieldInfo field)
	{
		if (field.IsDefined(typeof(NonSerializedAttribute), false))
		{
			return false;
		}
		// Delegates and events, and scene objects, are not part of a saved game.
		return !typeof(Delegate).IsAssignableFrom(field.FieldType) && !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType);
	}

	// Saves each object's instance fields (public and private, of the class and its bases) instead of its properties.
	private static void FieldsOnly(JsonTypeInfo typeInfo)
	{
		if (typeInfo.Kind != JsonTypeInfoKind.Object)
		{
			return;
		}
		Type type = typeInfo.Type;
		typeInfo.Properties.Clear();
		HashSet<string> names = new HashSet<string>();
		for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!IsSaved(field) || !names.Add(field.Name))
				{
					continue;
				}
				FieldInfo f = field;
				JsonPropertyInfo property = typeInfo.CreateJsonPropertyInfo(f.FieldType, f.Name);
				property.Get = obj => f.GetValue(obj);
				property.Set = (obj, value) => f.SetValue(obj, value);
				typeInfo.Properties.Add(property);
			}
		}
		if (!type.IsAbstract && !type.IsInterface)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor != null)
			{
				typeInfo.CreateObject = () => constructor.Invoke(null);
			}
			else
			{
				typeInfo.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
			}
		}
	}

	// Registers every class of the game's assembly that derives from a saved class, so an object keeps its own class.
	private static void KeepSubclasses(JsonTypeInfo typeInfo)
	{
		Type type = typeInfo.Type;
		if (typeInfo.Kind != JsonTypeInfoKind.Object || !type.IsClass || type.IsSealed || type.Assembly != typeof(SaveSystem).Assembly)
		{
			return;
		}
		List<Type> derived = new List<Type>();
		foreach (Type t in type.Assembly.GetTypes())
		{
			if (t != type && type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				derived.Add(t);
			}
		}
		if (derived.Count == 0)
		{
			return;
		}
		JsonPolymorphismOptions polymorphism = new JsonPolymorphismOptions();
		polymorphism.UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToNearestAncestor;
		foreach (Type t in derived)
		{
			polymorphism.DerivedTypes.Add(new JsonDerivedType(t, t.FullName));
		}
		typeInfo.PolymorphismOptions = polymorphism;
	}
	#endregion
}
