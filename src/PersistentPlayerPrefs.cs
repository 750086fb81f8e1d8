/*
 * Stores integer and string settings as child elements of one XML file in the app's persistent
 * data folder. Every public call first makes sure the file exists, then re-reads and parses the
 * whole file. Setters change or add the element and write the whole document back, so nothing is
 * cached between calls.
 */
using UnityEngine;
using System.Xml;
using System.IO;

public static class PersistentPlayerPrefs
{
	/// <summary>
	/// Built once, when the class is first used, from the platform-specific writable folder.
	/// </summary>
	private static string persistentPlayerPrefsPath = Application.persistentDataPath + "/playerprefs.xml";
	
	public static bool HasKey(string key)
	{
		CreatePersistentPlayerPrefsFileIfNotExist();

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(File.ReadAllText(persistentPlayerPrefsPath));

		// The key is spliced into the XPath "//key", so it finds the first element with that name
		// at any depth.
		XmlNode node = doc.SelectSingleNode("//"+key);
		return node != null;
	}

	public static int GetInt(string key)
	{
		CreatePersistentPlayerPrefsFileIfNotExist();

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(File.ReadAllText(persistentPlayerPrefsPath));
		
		XmlNode node = doc.SelectSingleNode("//" + key);
		// A missing key reads as 0.
		if (node == null)
			return 0;
		
		// Text that isn't a whole number makes Convert.ToInt32 throw.
		return System.Convert.ToInt32(node.InnerText);
	}

	public static void SetInt(string key, int value)
	{
		CreatePersistentPlayerPrefsFileIfNotExist();

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(File.ReadAllText(persistentPlayerPrefsPath));

		XmlNode node = doc.SelectSingleNode("//" + key);
		if (node != null)
		{
			node.InnerText = value.ToString();
		}
		else
		{
			// New keys become direct children of the root element.
			node = doc.CreateElement(key);
			node.InnerText = value.ToString();
			doc.DocumentElement.AppendChild(node);
		}

		doc.Save(persistentPlayerPrefsPath);
	}

	public static string GetString(string key)
	{
		CreatePersistentPlayerPrefsFileIfNotExist();
        
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(File.ReadAllText(persistentPlayerPrefsPath));
		
		XmlNode node = doc.SelectSingleNode("//" + key);
		if (node == null)
			return "";
		
		return node.InnerText;
	}

	public static void SetString(string key, string value)
	{
		CreatePersistentPlayerPrefsFileIfNotExist();

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(File.ReadAllText(persistentPlayerPrefsPath));

		XmlNode node = doc.SelectSingleNode("//" + key);
		if (node != null)
		{
			node.InnerText = value;
		}
		else
		{
			node = doc.CreateElement(key);
			node.InnerText = value;
			doc.DocumentElement.AppendChild(node);
		}

		doc.Save(persistentPlayerPrefsPath);
	}

	public static void CreatePersistentPlayerPrefsFileIfNotExist()
	{
		if (!File.Exists(persistentPlayerPrefsPath))
		{
			XmlDocument doc = new XmlDocument();
			// An empty root gives setters a DocumentElement to append to.
			doc.LoadXml("<root></root>");
			doc.Save(persistentPlayerPrefsPath);
		}
	}
}
