/*
 * Loads level layouts and encrypted XML save data. LoadLevelFromXml decrypts a level file and lays
 * its elements out in two grids, one for main elements and one for ids containing "SECOND", plus a
 * list of hints; the width, height and grid accessors read that state. Three XML documents are
 * kept in memory: the per-slot save loaded by LoadFromXml, the common save loaded by
 * LoadCommonXml, and the read-only logic file. Each loader must run before the getters and
 * updaters that use its document. Every write serializes the whole document, encrypts it with
 * keyCrypt and overwrites the file.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine;

public class LevelXmlParser : MonoBehaviour {
	// Constants.
	private const string configName = "config";
	/// <summary>
	/// Name of the logic file, resolved through GetPathStrings rather than the save folder.
	/// </summary>
	private const string logicName = "logic";
	
	// Variables.
	private string[,] elementsMatrix;
	/// <summary>
	/// Grid indexed [x, y] in level-relative cells, the same size as elementsMatrix; an empty
	/// string marks an empty cell.
	/// </summary>
	private string[,] secondPlanMatrix;
	/// <summary>
	/// Stays zero until LoadLevelFromXml runs, so before that the bounds-checked accessors return
	/// empty or false.
	/// </summary>
	private int levelWidth = 0;
	private int levelHeight = 0;
	/// <summary>
	/// Slot-independent save document, loaded from config.data by LoadCommonXml.
	/// </summary>
	private XmlDocument xmlCommonSaves = null;
	/// <summary>
	/// Per-slot save document, loaded by LoadFromXml from "config" plus currentSlotLoad.
	/// </summary>
	private XmlDocument xmlDataSaves = null;
	/// <summary>
	/// Logic document, loaded by LoadFromXml and only ever read.
	/// </summary>
	private XmlDocument xmlDataLogic = null;
	/// <summary>
	/// Set by GetPathSaves once a "model_steam" object with this component is found, and not
	/// cleared afterwards.
	/// </summary>
	private ModelSteam modelSteam = null;
	/// <summary>
	/// Text of every "tutorial" element in the slot save, in document order.
	/// </summary>
	public  string [] tutorialList;
	/// <summary>
	/// Suffix added to "config" to name the slot file; for example "2" gives config2.data.
	/// </summary>
	public  string currentSlotLoad = string.Empty;
	/// <summary>
	/// Key passed to every Encrypt and Decrypt call here, so existing files can only be read with
	/// the same key.
	/// </summary>
	private string keyCrypt = "ENCRYPTION_KEY_PLACEHOLDER";
	/// <summary>
	/// Cleared and refilled by each LoadLevelFromXml; GetHintList hands out this same instance.
	/// </summary>
	private List<levelData> hintList = new List<levelData>();

	/// <summary>
	/// Filled from the max_level element of the slot save; a new slot starts at 1.
	/// </summary>
	public int playerMaxLevel = 1;
	/// <summary>
	/// Filled from the number_slot element of the common save; a new common save starts at 1.
	/// </summary>
	public int numberSlot     = 1;

	/// <summary>
	/// Empty body: the trace strings the callers build are discarded.
	/// </summary>
	private void DebugTrace(string msg)
	{
	}

	/// <summary>
	/// Builds the platform path to a file shipped with the game. For example, on a platform not
	/// listed, "logic" gives dataPath + "/StreamingAssets/logic.data".
	/// </summary>
	public string GetPathStrings(string xml_name, string extension = ".data") 
	{
		string tempPath;

		switch(Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				tempPath = Application.dataPath + "/Raw/" + xml_name + extension;
				break;
			case RuntimePlatform.Android:  
				// On Android the streaming assets cannot be opened with File, so the file is
				// fetched through WWW and written to persistentDataPath.
				string tempStr  = Path.Combine (Application.streamingAssetsPath,  xml_name + extension);
				WWW    reader   = new WWW(tempStr);
				// Polls until the request finishes, so the call blocks until the bytes are there.
				while ( ! reader.isDone) {}
				string toPath   = Application.persistentDataPath + "/" + xml_name + extension;
				File.WriteAllBytes(toPath, reader.bytes);
				reader.Dispose();
				// The copy is rewritten on every call, and callers read the copy.
				tempPath = toPath;               
				break;
			case RuntimePlatform.OSXPlayer:
				tempPath = Application.streamingAssetsPath + "/" + xml_name + extension;
				break;
			default:
				tempPath = Application.dataPath + "/StreamingAssets/" + xml_name + extension;
				break;
		}				
		return tempPath;
	}
	
	/// <summary>
	/// When a Steam model is present, saves go into a "profile_" + Steam id subfolder of the save
	/// folder. If that folder is missing and no other profile folder exists, the folder is created
	/// and the root-level saves are moved into it.
	/// </summary>
	private string GetPathSaves(string xml_name) 
	{
		// Если есть стим
		GameObject modelSteamObject = GameObject.Find("model_steam");
		if (modelSteamObject != null && modelSteamObject.GetComponent<ModelSteam>()) 
		{
			modelSteam = modelSteamObject.GetComponent<ModelSteam>();
		}
		
		string pathFolder  = GetFolderSaves() + (modelSteam != null ? "/profile_" + modelSteam.GetSteamId() : string.Empty);
		
		if (!Directory.Exists(pathFolder)) 
		{
			bool isOldVersion = false;
			// Directory.GetDirectories needs the save folder to exist, which is why the loaders
			// create it before calling here.
			string[] tempList = Directory.GetDirectories(GetFolderSaves());
			
			for(int index = 0; index < tempList.Length; index++)
			{
				if (tempList[index].Contains("profile_"))
				{
					isOldVersion = true;
					break;
				}
			}
			
			// The folder must exist before SaveMove moves files into it.
			Directory.CreateDirectory(pathFolder);
			
			if (!isOldVersion)
			{
				SaveMove();	
			}
		}	
			
		return pathFolder + "/" + xml_name + ".data";		
	}
	
	/// <summary>
	/// Phones use persistentDataPath; other platforms use dataPath + "/Data".
	/// </summary>
	private string GetFolderSaves()
	{
		string tempFolder;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			tempFolder  = Application.persistentDataPath;
		}
		else
		{
			tempFolder  = Application.dataPath + "/Data";
		}
			
		return tempFolder;	
	}
	
	/// <summary>
	/// Moves every top-level file of the save folder into the Steam profile folder, but only when a
	/// root config.data exists. Subdirectories are not moved.
	/// </summary>
	private void SaveMove()
	{
		string tempDirectory = GetFolderSaves();
		string steamDirectory = GetFolderSaves() + "/profile_" + modelSteam.GetSteamId();
		
		if (File.Exists(tempDirectory + "/config" + ".data"))
		{
			string[] tempList = Directory.GetFiles(tempDirectory);

			foreach (string filename in tempList) 
			{
				string fullLink = Path.GetFileName(filename);
				
				File.Move(filename, steamDirectory + "/" + fullLink);	
			}
		}				
	}
	
	/// <summary>
	/// Every child of each top-level node becomes one element, read from its id, pos_x, pos_y,
	/// target_x and target_y children. Non-hint positions define the grid bounds, and elements are
	/// stored shifted so that the smallest x and y land at index 0.
	/// </summary>
	public void LoadLevelFromXml(string xml_name)
	{
		LevelDateElement levelElement;
		List<LevelDateElement> elementList = new List<LevelDateElement>();
		
		string tempPath = GetPathStrings(xml_name, ".data");
		string tempData = File.ReadAllText(tempPath);
		tempData = Common.DataProtection.Decrypt(tempData, keyCrypt);
		
		XmlDocument tempXmlDoc = new XmlDocument { XmlResolver = null };
		tempXmlDoc.LoadXml(tempData);
		
		foreach (XmlNode tempXmlNode in tempXmlDoc)
		{
			for (int i = 0; i < tempXmlNode.ChildNodes.Count; i++)
			{
				XmlNode tempElementNode = tempXmlNode.ChildNodes[i];
				levelElement = new LevelDateElement();
				// -1 stays as the target when the XML has no target_x or target_y child.
				levelElement.target_x = -1f;
				levelElement.target_y = -1f;
				
				foreach (XmlNode tempItemNode in tempElementNode.ChildNodes)
				{
					// Unknown child tags are skipped; numbers are parsed with the invariant
					// culture, so "1.5" reads the same on any locale.
					switch (tempItemNode.LocalName)
					{
					case "id":
						levelElement.id = tempItemNode.InnerText;
						break;
					case "pos_x":
						levelElement.pos_x = float.Parse(tempItemNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture);
						break;
					case "pos_y":
						levelElement.pos_y = float.Parse(tempItemNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture);
						break;
					case "target_x":
						levelElement.target_x = float.Parse(tempItemNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture);
						break;
					case "target_y":
						levelElement.target_y = float.Parse(tempItemNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture);
						break;	
					}
				}
				elementList.Add(levelElement);		
			}
		}
		
		// Определяем границы уровня.
		int minX = int.MaxValue;
		int maxX = int.MinValue;
		int minY = int.MaxValue;
		int maxY = int.MinValue;
		
		// Hint elements do not widen the bounds. Positions are truncated by the int cast, so 2.9
		// counts as cell 2.
		for (int i = 0; i < elementList.Count; i++)
		{
			if (elementList[i].id.Contains("HINT") == false) 
			{
				int tempX = (int)elementList[i].pos_x;
				int tempY = (int)elementList[i].pos_y;
				
				minX = Mathf.Min(minX, tempX);
				maxX = Mathf.Max(maxX, tempX);
				minY = Mathf.Min(minY, tempY);
				maxY = Mathf.Max(maxY, tempY);
			}
		}
		
		// Example: non-hint x values 2, 3 and 5 give minX 2 and maxX 5, so the width is 5 + 1 - 2
		// = 4; y values -1 and 0 give a height of 2.
		levelWidth = maxX + 1 - minX;
		levelHeight = maxY + 1 - minY;
		
		// Сохраняем данные об уровне.
		elementsMatrix = new string[levelWidth, levelHeight];
		secondPlanMatrix = new string[levelWidth, levelHeight];
		hintList.Clear();
		
		// Filling the grids with empty strings makes empty cells compare equal to string.Empty
		// instead of null.
		for (int m = 0; m < levelWidth; m++)
		{
			for (int n = 0; n < levelHeight; n++)
			{
				elementsMatrix[m, n] = string.Empty;
				secondPlanMatrix[m, n] = string.Empty;
			}
		}
		
		for (int counter = 0; counter < elementList.Count; counter++)
		{
			string tempId = elementList[counter].id;
			
			// The HINT check runs first, so an id containing both "HINT" and "SECOND" becomes a
			// hint.
			if (tempId.Contains("HINT") == true) 
			{
				levelData hintElement = new levelData();
				hintElement.Id = tempId;
				// Hint positions subtract or add the minimum times 1.28 while targets subtract the
				// plain minimum; for example, pos_x 4 with minX 2 gives PosX 4 - 2.56 = 1.44 and
				// target_x 6 gives TargetX 4.
				hintElement.PosX = elementList[counter].pos_x - minX * 1.28f;
				hintElement.PosY = elementList[counter].pos_y + minY * 1.28f;
				hintElement.TargetX = elementList[counter].target_x - minX;
				hintElement.TargetY = elementList[counter].target_y - minY;
				
				hintList.Add(hintElement);
			} 
			else
			{
				// Example: an element at (3, 0) with minX 2 and minY -1 goes to cell [1, 1]; a
				// later element in the same cell overwrites it.
				int tempX = (int)elementList[counter].pos_x - minX;
				int tempY = (int)elementList[counter].pos_y - minY;
				
				if (tempId.Contains("SECOND"))
				{
					secondPlanMatrix[tempX, tempY] = tempId;
				}
				else
				{
					elementsMatrix[tempX, tempY] = tempId;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the live list, so the next LoadLevelFromXml clears and refills what the caller
	/// holds.
	/// </summary>
	public List<levelData> GetHintList()
	{
		return this.hintList;
	}
	
	public int GetWidth()
	{
		return levelWidth;
	}
	
	public int GetHeight()
	{
		return levelHeight;
	}
	
	/// <summary>
	/// Out-of-range coordinates return string.Empty, the same value an empty cell holds.
	/// </summary>
	public string GetElementId(int x, int y)
	{
		if (x >= 0 && y >= 0 && x < levelWidth && y < levelHeight)
		{
			return elementsMatrix[x, y];
		}
		else
		{
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Writes outside the grid are ignored.
	/// </summary>
	public void SetElement(int x, int y, string id)
	{
		if (x >= 0 && y >= 0 && x < levelWidth && y < levelHeight)
		{
			elementsMatrix[x, y] = id;
		}
	}
	
	// Сравниваем одинаковы ли объекты в определенных координатах.
	public bool CompareElements(int x_1, int y_1, int x_2, int y_2)
	{
		// Both cells must be inside the grid, otherwise the result is false; two empty cells
		// compare equal.
		if (x_1 >= 0 && y_1 >= 0 && x_1 < levelWidth && y_1 < levelHeight
			&& x_2 >= 0 && y_2 >= 0 && x_2 < levelWidth && y_2 < levelHeight)
		{
			if (elementsMatrix[x_1, y_1] == elementsMatrix[x_2, y_2])
			{
				return true;
			}	
		}
		
		return false;
	}
	
	/// <summary>
	/// Indexes directly without a range check, so coordinates must lie within GetWidth and
	/// GetHeight or the array access throws.
	/// </summary>
	public string GetSecondPlanId(int x, int y)
	{
		return secondPlanMatrix[x, y];
	}
	
	public void SetSecondPlan(int x, int y, string id)
	{
		secondPlanMatrix[x, y] = id;
	}	
	

	/// <summary>
	/// "saves" resolves through GetPathSaves and "strings" through GetPathStrings; any other type
	/// gives an empty path.
	/// </summary>
	private string GetPathByType(string type_xml, string document)
	{
		string tempPath = string.Empty;
		switch (type_xml)
		{
		case "saves":
			tempPath = GetPathSaves(document);
			break;
		case "strings":
			tempPath = GetPathStrings(document);
			break;
		}
		
		return tempPath;
	}
	
	/// <summary>
	/// Serializes the whole document, declaration included, into one string that the callers then
	/// encrypt.
	/// </summary>
	public string GetXMLAsString(XmlDocument myxml)
	{
		StringWriter sw = new StringWriter();
		XmlTextWriter xw = new XmlTextWriter(sw);
		myxml.WriteTo(xw);
		return sw.ToString();
	}
	
	/// <summary>
	/// Selects the slot named by postfix. If the slot save is missing, it is created with
	/// player_info/max_level set to 1. The slot save and the logic file are then loaded, and
	/// max_level and the tutorials are read from the slot save.
	/// </summary>
	public void LoadFromXml(string postfix = "")
	{
		currentSlotLoad = postfix;
		
		string tempFolderSaves = GetFolderSaves();
		if (!Directory.Exists(tempFolderSaves))
		{
			Directory.CreateDirectory(tempFolderSaves);
		}
				
		string pathXMLSaves  = GetPathSaves(configName + postfix);
		string pathXMLStrings = GetPathStrings(logicName);
		
		if (!File.Exists(pathXMLSaves))
		{
			string text = string.Empty;
			// An unencrypted <strings> skeleton is written first so that XmlDocument.Load can
			// parse it; the file is then overwritten with the encrypted text.
			XmlTextWriter writer = new XmlTextWriter(pathXMLSaves, Encoding.UTF8);
			writer.WriteStartDocument();
			writer.WriteStartElement("strings");
			writer.WriteEndDocument();
			writer.Close();
			
			XmlDocument document = new XmlDocument { XmlResolver = null };
			document.Load(pathXMLSaves);
			XmlElement element = document.CreateElement("player_info");
			XmlElement itemElement = document.CreateElement("max_level");
			itemElement.AppendChild(document.CreateTextNode("1"));
			element.AppendChild(itemElement);
			document.DocumentElement.AppendChild(element);
			
			text = GetXMLAsString(document);
			
			text = Common.DataProtection.Encrypt(text, keyCrypt);
			
			File.WriteAllText(pathXMLSaves, text);
		}

		string data = File.ReadAllText(pathXMLSaves);
		data = Common.DataProtection.Decrypt(data, keyCrypt);	
		
		xmlDataSaves = new XmlDocument { XmlResolver = null };
		xmlDataSaves.LoadXml(data);
		
		data 		  = File.ReadAllText(pathXMLStrings);
		data 		  = Common.DataProtection.Decrypt(data, keyCrypt);
		xmlDataLogic = new XmlDocument { XmlResolver = null };
		xmlDataLogic.LoadXml(data);

		// Reads the first max_level element anywhere in the slot save; a save without one fails
		// here.
		playerMaxLevel  = int.Parse(xmlDataSaves.GetElementsByTagName("max_level")[0].InnerText);

		XmlNodeList tempList = xmlDataSaves.GetElementsByTagName("tutorial");
		
		int tempCount		= tempList.Count;
		// Holds an empty array when the save has no tutorial elements.
		tutorialList = new string[tempCount];
		if (tempCount > 0)
		{
		
			for(int i = 0; i < tempCount; i++)
			{
				tutorialList[i]	= tempList[i].InnerText;
			}
		}
	}
	
	/// <summary>
	/// Does nothing when the file is missing or the type is unknown, since an empty path does not
	/// exist.
	/// </summary>
	public void DeleteXml(string type_xml, string document)
	{
		string tempPath = GetPathByType(type_xml, document);
		
		if (File.Exists(tempPath))
		{
			File.Delete(tempPath);
		}
	}

	/// <summary>
	/// Sets the first element named variable whose parent is named group and rewrites the slot
	/// file. If no such element exists or the file is missing, AddData appends it instead.
	/// xmlDataSaves must already be loaded by LoadFromXml.
	/// </summary>
	public void UpdateValueSave(string group, string variable, string value)
	{
		DebugTrace("UpdateData " + currentSlotLoad + " ( " + group + ", " + variable + " = " + value + " )");
				
		string tempPath = GetPathSaves(configName + currentSlotLoad);
		bool data_isset = false;
		
		if (File.Exists(tempPath))
		{
			// GetElementsByTagName searches every depth of the document, and only the parent's
			// name is compared.
			XmlNodeList resultNodeList = xmlDataSaves.GetElementsByTagName(variable);
			
			for(int i = 0; i < resultNodeList.Count; i++)
			{
				if (resultNodeList[i].ParentNode.LocalName == group)
				{
					resultNodeList[i].InnerText = value;
					data_isset = true;
					break;
				}
			}
		}
			
		if (data_isset == false)
		{
			AddData(group, variable, value);
		}
		else
		{
			string data = GetXMLAsString(xmlDataSaves);
			data = Common.DataProtection.Encrypt(data, keyCrypt);
			
			File.WriteAllText(tempPath, data);
		}
	}
	
	/// <summary>
	/// Appends a variable element under the first element named group, creating the group when none
	/// exists. Calling it directly for a variable that already exists adds a second copy, and the
	/// getters return the first one. A missing file is recreated as an empty skeleton that replaces
	/// the in-memory document.
	/// </summary>
	public void AddData(string group, string variable, string value)
	{
		DebugTrace("AddData  " + currentSlotLoad + "  " + group + "  " + variable + "  " + value);
		
		string tempPath = GetPathSaves(configName + currentSlotLoad);
		
		if (!File.Exists(tempPath))
		{
			XmlTextWriter writer = new XmlTextWriter(tempPath, Encoding.UTF8);
			writer.WriteStartDocument();
			writer.WriteStartElement("strings");
			writer.WriteEndDocument();
			writer.Close();
			
			xmlDataSaves = new XmlDocument { XmlResolver = null };
			xmlDataSaves.Load(tempPath);
		}
			
		bool group_isset = (xmlDataSaves.GetElementsByTagName(group).Count > 0) ? true : false;
		XmlElement element;
			
		if (group_isset)
		{
			element = (XmlElement)xmlDataSaves.GetElementsByTagName(group)[0];					
		}
		else
		{
			element = xmlDataSaves.CreateElement(group);
		}
			
		XmlElement itemElement  = xmlDataSaves.CreateElement(variable);
		XmlText itemText 		= xmlDataSaves.CreateTextNode(value);
		
		itemElement.AppendChild(itemText);
		element.AppendChild(itemElement);			
		// AppendChild moves a group that is already in the document to the end of the root, so
		// updated groups end up last.
		xmlDataSaves.DocumentElement.AppendChild(element);			
		
		string data = GetXMLAsString(xmlDataSaves);
		data = Common.DataProtection.Encrypt(data, keyCrypt);
		
		File.WriteAllText(tempPath, data);	
	}

	/// <summary>
	/// Collects every matching value in document order, or returns an empty list when there is
	/// none.
	/// </summary>
	public List<string> GetListFromSave(string group, string variable) 
	{
		DebugTrace("GetListFromSave  " + group + "  " + variable);
		
		List<string> result = new List<string>();
		
		XmlNodeList resultNodeList = xmlDataSaves.GetElementsByTagName(variable);

		for(int i = 0; i < resultNodeList.Count; i++)
		{
			if (resultNodeList[i].ParentNode.LocalName == group)
			{
				result.Add(resultNodeList[i].InnerText);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns the first match, or an empty string when there is none, so a missing value and an
	/// empty value look the same.
	/// </summary>
	public string GetValueFromSave(string group, string variable) 
	{
		DebugTrace("GetSavesValue ( " + group + ", " + variable + ")");
		
		string result = string.Empty;
		
		XmlNodeList resultNodeList = xmlDataSaves.GetElementsByTagName(variable);

		for(int i = 0; i < resultNodeList.Count; i++)
		{
			if (resultNodeList[i].ParentNode.LocalName == group)
			{
				result = resultNodeList[i].InnerText;
				break;
			}
		}
		
		return result;

	}
	
	/// <summary>
	/// Same lookup as GetValueFromSave, run against the logic document.
	/// </summary>
	public string GetValueFromLogic(string group, string variable) 
	{
		DebugTrace("GetLogicValue (  " + group + ", " + variable + ")");
	
		string result = string.Empty;
		
		XmlNodeList resultNodeList = xmlDataLogic.GetElementsByTagName(variable);

		for(int i = 0; i < resultNodeList.Count; i++)
		{
			if (resultNodeList[i].ParentNode.LocalName == group)
			{
				result = resultNodeList[i].InnerText;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Maps each parent name to the text of its variable child; Dictionary.Add throws if two
	/// matches share a parent name.
	/// </summary>
	public Dictionary<string, string> GetCoupleFromSave(string variable)
	{
		DebugTrace("GetListData  " + variable);
		
		Dictionary<string, string> result = new Dictionary<string, string>();
		
		XmlNodeList resultNodeList = xmlDataSaves.GetElementsByTagName(variable);
		
		for(int i = 0; i < resultNodeList.Count; i++)
		{
			result.Add(resultNodeList[i].ParentNode.LocalName, resultNodeList[i].InnerText);
		}
		
		return result;	
	}

	/// <summary>
	/// Same mapping as GetCoupleFromSave, built from the logic document.
	/// </summary>
	public Dictionary<string, string> GetCoupleFromLogic(string variable)
	{
		DebugTrace("GetListData  " + variable);
		
		Dictionary<string, string> result = new Dictionary<string, string>();
		
		XmlNodeList resultNodeList = xmlDataLogic.GetElementsByTagName(variable);
		
		for(int i = 0; i < resultNodeList.Count; i++)
		{
			result.Add(resultNodeList[i].ParentNode.LocalName, resultNodeList[i].InnerText);
		}
		
		return result;	
	}

	/// <summary>
	/// Loads the slot-independent config.data in the same way LoadFromXml loads a slot. A new file
	/// starts with player_info/number_slot set to 1, which fills numberSlot.
	/// </summary>
	public void LoadCommonXml()
	{
		string tempFolderSaves = GetFolderSaves();
		if (!Directory.Exists(tempFolderSaves))
		{
			Directory.CreateDirectory(tempFolderSaves);
		}
		
		string pathXMLSaves  = GetPathSaves(configName);
		
		if (!File.Exists(pathXMLSaves))
		{
			string text = string.Empty;
			XmlTextWriter writer = new XmlTextWriter(pathXMLSaves, Encoding.UTF8);
			writer.WriteStartDocument();
			writer.WriteStartElement("strings");
			writer.WriteEndDocument();
			writer.Close();
			
			XmlDocument document = new XmlDocument { XmlResolver = null };
			document.Load(pathXMLSaves);
			XmlElement element = document.CreateElement("player_info");
			XmlElement itemElement = document.CreateElement("number_slot");
			itemElement.AppendChild(document.CreateTextNode("1"));
			element.AppendChild(itemElement);
			document.DocumentElement.AppendChild(element);
			
			text = GetXMLAsString(document);
			
			text = Common.DataProtection.Encrypt(text, keyCrypt);
			
			File.WriteAllText(pathXMLSaves, text);
		}

		string data = File.ReadAllText(pathXMLSaves);
		data = Common.DataProtection.Decrypt(data, keyCrypt);	
		
		xmlCommonSaves = new XmlDocument { XmlResolver = null };
		xmlCommonSaves.LoadXml(data);

		numberSlot  = int.Parse(xmlCommonSaves.GetElementsByTagName("number_slot")[0].InnerText);
	}

	/// <summary>
	/// Same update-or-append flow as UpdateValueSave, run against the common document and
	/// config.data.
	/// </summary>
	public void UpdateCommonSave(string group, string variable, string value)
	{
		DebugTrace("UpdateCommonSave ( " + group + ", " + variable + " = " + value + " )");
		
		string tempPath = GetPathSaves(configName);
		bool data_isset = false;
		
		if (File.Exists(tempPath))
		{
			XmlNodeList resultNodeList = xmlCommonSaves.GetElementsByTagName(variable);
			
			for(int i = 0; i < resultNodeList.Count; i++)
			{
				if (resultNodeList[i].ParentNode.LocalName == group)
				{
					resultNodeList[i].InnerText = value;
					data_isset = true;
					break;
				}
			}
		}
			
		if (data_isset == false)
		{
			AddCommonData(group, variable, value);
		}
		else
		{
			string data = GetXMLAsString(xmlCommonSaves);
			data = Common.DataProtection.Encrypt(data, keyCrypt);
			
			File.WriteAllText(tempPath, data);
		}
	}
	
	/// <summary>
	/// Same append logic as AddData, run against the common document.
	/// </summary>
	public void AddCommonData(string group, string variable, string value)
	{
		DebugTrace("AddCommonData  " + currentSlotLoad + "  " + group + "  " + variable + "  " + value);
		
		string tempPath = GetPathSaves(configName);
		
		if (!File.Exists(tempPath))
		{
			XmlTextWriter writer = new XmlTextWriter(tempPath, Encoding.UTF8);
			writer.WriteStartDocument();
			writer.WriteStartElement("strings");
			writer.WriteEndDocument();
			writer.Close();
			
			xmlCommonSaves = new XmlDocument { XmlResolver = null };
			xmlCommonSaves.Load(tempPath);
		}
			
		bool group_isset = (xmlCommonSaves.GetElementsByTagName(group).Count > 0) ? true : false;
		XmlElement element;
			
		if (group_isset)
		{
			element = (XmlElement)xmlCommonSaves.GetElementsByTagName(group)[0];					
		}
		else
		{
			element = xmlCommonSaves.CreateElement(group);
		}
			
		XmlElement itemElement  = xmlCommonSaves.CreateElement(variable);
		XmlText itemText 		= xmlCommonSaves.CreateTextNode(value);
		
		itemElement.AppendChild(itemText);
		element.AppendChild(itemElement);			
		xmlCommonSaves.DocumentElement.AppendChild(element);			
		
		string data = GetXMLAsString(xmlCommonSaves);
		data = Common.DataProtection.Encrypt(data, keyCrypt);
		
		File.WriteAllText(tempPath, data);	
	}

	/// <summary>
	/// Returns the first element named variable under group in the common save, or an empty string.
	/// </summary>
	public string GetCommonFromSave(string group, string variable) 
	{
		DebugTrace("GetCommonFromSave ( " + group + ", " + variable + ")");
		
		string result = string.Empty;
		
		XmlNodeList resultNodeList = xmlCommonSaves.GetElementsByTagName(variable);

		for(int i = 0; i < resultNodeList.Count; i++)
		{
			if (resultNodeList[i].ParentNode.LocalName == group)
			{
				result = resultNodeList[i].InnerText;
				break;
			}
		}
		
		return result;	
	}

	/// <summary>
	/// Reads and decrypts the file from disk on each call instead of using the cached documents. It
	/// looks up groups named prefix_group_name + 1 through prefix_group_name + 61 and, for each one
	/// found, maps the first match's child names to their text. For example, with prefix "level_"
	/// the key 3 holds level_3's children. Missing numbers are left out, and duplicate child names
	/// throw.
	/// </summary>
	public Dictionary<int, Dictionary<string, object>> GetGroupData(string type_xml, string document, string prefix_group_name)
	{
		string tempPath = GetPathByType(type_xml, document);
		XmlDocument xmlDoc;
		
		string data = File.ReadAllText(tempPath);
		data = Common.DataProtection.Decrypt(data, keyCrypt);
		
		xmlDoc = new XmlDocument { XmlResolver = null };
		xmlDoc.LoadXml(data);
		
		Dictionary<int, Dictionary<string, object>> values = new Dictionary<int, Dictionary<string, object>>();

		for (int counter = 1; counter <= 61; counter++)
		{
			string groupName = prefix_group_name + counter;
			
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName(groupName);
			
			if (nodeList.Count > 0)
			{		
				Dictionary<string, object> groupValue = new Dictionary<string, object>();
				
				XmlNodeList groupNodeList = nodeList[0].ChildNodes;
				
				for(int i = 0; i < groupNodeList.Count; i++)
				{
					groupValue.Add(groupNodeList[i].LocalName, groupNodeList[i].InnerText);	
				}
				
				values.Add(counter, groupValue);	
			}	
		}
		
		return values;	
	}
	
	/// <summary>
	/// One parsed level entry before it is placed into a grid or the hint list.
	/// </summary>
	struct LevelDateElement 
	{
		public string id;
		public float pos_x;
		public float pos_y;
		public float target_x;
		public float target_y;
	}
}
