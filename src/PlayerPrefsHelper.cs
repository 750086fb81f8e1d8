using System;
using UnityEngine;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

/// <summary>
/// Static wrapper over PlayerPrefs; every getter returns a fixed default when its key is absent, so
/// callers never see a missing value.
/// </summary>
public static class PlayerPrefsHelper
{
	public static string GetSerializedStringFromObject(System.Object obj)
	{
		// The serializer switch is set before each use so both directions run under the same
		// environment setting.
		SetEnvironmentVariables();
		
		BinaryFormatter bFormatter = new BinaryFormatter();
		MemoryStream mStream = new MemoryStream();
		bFormatter.Serialize(mStream, obj);
		// GetBuffer returns the whole internal buffer, which can be longer than the written bytes,
		// so the Base64 text may carry trailing zero bytes.
		return Convert.ToBase64String(mStream.GetBuffer());
	}
	
	public static System.Object GetDeSerializedObjectFromSerializedString(string data)
	{
		SetEnvironmentVariables();
		
		BinaryFormatter bFormatter = new BinaryFormatter();
		bFormatter.Binder = new StoredTypesBinder();
		MemoryStream mStream = new MemoryStream(Convert.FromBase64String(data));
		return bFormatter.Deserialize(mStream);
	}

	/// <summary>
	/// Binds only the types that SetObject stores (the user names list and UserInfo); stored data
	/// naming any other type is refused.
	/// </summary>
	class StoredTypesBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type != typeof(UserInfo) && type != typeof(List<string>))
				throw new SerializationException("Type not stored in preferences: " + typeName);
			return type;
		}
	}

	public static void SetObject(string key, System.Object obj)
	{
		SetString(key, GetSerializedStringFromObject(obj));
	}

	public static System.Object GetObject(string key)
	{
		string serializedStr = GetString(key);

		// An absent key reads as an empty string, which is reported as null rather than passed to
		// the Base64 decoder.
		if (string.IsNullOrEmpty(serializedStr))
		{
			return null;
		}

		return GetDeSerializedObjectFromSerializedString(serializedStr);
	}

	public static int GetQuranDBContentVersion()
	{
		// With no uncompressed database file present the version reads as 0, so any real content
		// version compares as newer.
		if (File.Exists(QuranDBConnect.QuranDBUnCompressedLocalPath))
		{
			QuranDBConnect quranDBConnect = new QuranDBConnect();
			quranDBConnect.InitializeQuranDocument();
			return quranDBConnect.GetCurrentContentVersion();
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Only stores the number; GetQuranDBContentVersion reads the version from the database file,
	/// not from this key.
	/// </summary>
	public static void SetQuranDBContentVersion(int contentVersion)
	{
		PlayerPrefsHelper.SetInt("quranDBContentVersion", contentVersion);
	}

	public static int GetSelectedUserNameIndex()
	{
		return HasKey("selectedUserNameIndex")? GetInt("selectedUserNameIndex") : 0;
	}

	public static void SetUserNameIndex(int index)
	{
		// Updates the in-memory GameManager copy before persisting so both stay in step.
		GameManager.Instance().selectedUserNameIndex = index;
		SetInt("selectedUserNameIndex", index);
	}

	public static int GetSelectedReciterIndexToDownload()
	{
		return HasKey("selectedReciterIndexToDownload")? GetInt("selectedReciterIndexToDownload") : 0;
	}

	public static void SetSelectedReciterIndexToDownload(int index)
	{
		SetInt("selectedReciterIndexToDownload", index);
	}

	private static void SetEnvironmentVariables()
	{
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

	public static int GetAppRunCount()
	{
		return HasKey("appRunCount")? GetInt("appRunCount") : 0;
	}

	public static void IncreaseAppRunCount()
	{
		// Read-modify-write; a missing key counts from 0, so the first run stores 1.
		SetInt("appRunCount", GetAppRunCount() + 1);
	}

	public static int GetDelayBetweenPlayingAyasForListening()
	{
		// Delay is kept in milliseconds; 0 means no pause between ayas.
		return HasKey("delayBetweenPlayingAyasForListeningMs") ? GetInt("delayBetweenPlayingAyasForListeningMs") : 0;
	}
	public static void SetDelayBetweenPlayingAyasForListening(int value)
	{
		SetInt("delayBetweenPlayingAyasForListeningMs", value);
	}
	
	public static int GetMaxAyaRepeatCountForListening()
	{
		// Defaults to 1, meaning each aya plays once unless the user raises it.
		return HasKey("maxAyaRepeatCountForListening") ? GetInt("maxAyaRepeatCountForListening") : 1;
	}
	public static void SetMaxAyaRepeatCountForListening(int value)
	{
		SetInt("maxAyaRepeatCountForListening", value);
	}
	
	public static int GetMaxConsecutiveAyaRepeatCountForListening()
	{
		return HasKey("maxConsecutiveAyaRepeatCountForListening") ? GetInt("maxConsecutiveAyaRepeatCountForListening") : 1;
	}

	public static void SetMaxConsecutiveAyaRepeatCountForListening(int value)
	{
		SetInt("maxConsecutiveAyaRepeatCountForListening", value);
	}

	public static bool HasUserRatedApp()
	{
		// Only a stored value of exactly 1 counts as rated; any other number reads as not rated.
		return HasKey("userRatedApp") && GetInt("userRatedApp") == 1;
	}

	public static void SetUserRatedApp(bool value)
	{
		SetInt("userRatedApp", value? 1 : 0);
	}

	// + ============================= = = = = ======================#
	// Key value pairs operations
	// - =============================================================|

	/// <summary>
	/// Saves the specifed string value to the specified key.
	/// </summary>
	public static void SetString (string key, string str)
	{
		PersistentPlayerPrefs.SetString (key, str);
	}

	/// <summary>
	/// Gets the value of the specifed key, returns an empty string if key couldn't be found.
	/// </summary>
	public static string GetString (string key)
	{
		return PersistentPlayerPrefs.GetString (key);
	}

	/// <summary>
	/// Saves the specifed int value to the specified key.
	/// </summary>
	public static void SetInt (string key, int num)
	{
		PersistentPlayerPrefs.SetInt (key, num);
	}
	
	/// <summary>
	/// Gets the value of the specifed key, returns 0 if key couldn't be found.
	/// </summary>
	public static int GetInt (string key)
	{
		return PersistentPlayerPrefs.GetInt (key);
	}
	
	/// <summary>
	/// Determines whether the specified key exists in PlayerPrefs.
	/// </summary>
	/// <returns><c>true</c> if the specified key exists in PlayerPrefs; otherwise, <c>false</c>.</returns>
	/// <param name="key">The searched key.</param>
	public static bool HasKey(string key)
	{
		return PersistentPlayerPrefs.HasKey(key);
	}
}
