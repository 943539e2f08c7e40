/*
 * Reads numeric tuning values from logic data; each GetParameter returns false with a zero value
 * when the entry is empty, and true with the parsed value otherwise.
 */
using UnityEngine;

public class ModelLogic : MonoBehaviour
{
	private LevelXmlParser levelData;

	private void Start()
	{
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
	}

	public bool GetParameter(string category_name, string variable, out int value)
	{
		string value_str = levelData.GetValueFromLogic(category_name, variable);

		if (value_str != string.Empty)
		{
			value = int.Parse(value_str);
			return true;
		}
		else
		{
			value = 0;
			return false;
		}
	}

	public bool GetParameter(string category_name, string variable, out float value)
	{
		string value_str = levelData.GetValueFromLogic(category_name, variable);

		if (value_str != string.Empty)
		{
			// The invariant culture makes '.' the decimal separator whatever the system locale.
			value = float.Parse(value_str, System.Globalization.CultureInfo.InvariantCulture);
			return true;
		}
		else
		{
			value = 0.0f;
			return false;
		}
	}

}
