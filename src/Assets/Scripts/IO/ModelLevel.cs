/*
 * Typed access to per-level values in the save: each GetValue overload reads the stored text and
 * parses it into its type, returning default_value when the text is empty, and each UpdateValue
 * overload writes the value's ToString text under the same names.
 */
using UnityEngine;

public class ModelLevel : MonoBehaviour
{
	private LevelXmlParser levelData;

	/// <summary>
	/// Fetched in Awake, so the getters work when other components call them from their Start.
	/// </summary>
	private void Awake()
	{
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
	}

	public bool GetValue(string level_name, string variable, bool default_value)
	{
		string str_value = levelData.GetValueFromSave(level_name, variable);

		bool value = default_value;
		// Only an empty string counts as absent; any other text must parse, or Parse throws.
		if (str_value != string.Empty)
		{
			value = bool.Parse(str_value);
		}

		return value;
	}

	public int GetValue(string level_name, string variable, int default_value)
	{
		string str_value = levelData.GetValueFromSave(level_name, variable);

		int value = default_value;
		if (str_value != string.Empty)
		{
			value = int.Parse(str_value);
		}

		return value;
	}

	public float GetValue(string level_name, string variable, float default_value)
	{
		string str_value = levelData.GetValueFromSave(level_name, variable);

		float value = default_value;
		if (str_value != string.Empty)
		{
			value = float.Parse(str_value);
		}

		return value;
	}

	public double GetValue(string level_name, string variable, double default_value, bool is_double)
	{
		string str_value = levelData.GetValueFromSave(level_name, variable);

		double value = default_value;
		if (str_value != string.Empty)
		{
			value = double.Parse(str_value);
		}

		return value;
	}

	/// <summary>
	/// The key is stored by enum name, so a value written by UpdateValue(KeyCode) such as "Space"
	/// parses back to the same key.
	/// </summary>
	public KeyCode GetValue(string level_name, string variable, KeyCode default_value)
	{
		string str_value = levelData.GetValueFromSave(level_name, variable);

		KeyCode value = default_value;
		if (str_value != string.Empty)
		{
			value = (KeyCode)System.Enum.Parse(typeof(KeyCode), str_value);
		}

		return value;
	}

	/// <summary>
	/// Returns the stored text as is, and default_value only when it is empty.
	/// </summary>
	public string GetValue(string level_name, string variable, string default_value)
	{
		string value = levelData.GetValueFromSave(level_name, variable);
		if (value == string.Empty)
		{
			value = default_value;
		}

		return value;
	}

	public void UpdateValue(string level_name, string variable, bool value)
	{
		levelData.UpdateValueSave(level_name, variable, value.ToString());
	}

	public void UpdateValue(string level_name, string variable, int value)
	{
		levelData.UpdateValueSave(level_name, variable, value.ToString());
	}

	public void UpdateValue(string level_name, string variable, float value)
	{
		levelData.UpdateValueSave(level_name, variable, value.ToString());
	}

	public void UpdateValue(string level_name, string variable, string value)
	{
		levelData.UpdateValueSave(level_name, variable, value);
	}

	public void UpdateValue(string level_name, string variable, KeyCode value)
	{
		levelData.UpdateValueSave(level_name, variable, value.ToString());
	}
}
