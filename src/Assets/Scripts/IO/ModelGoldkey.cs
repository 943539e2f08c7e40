/*
 * Reads and updates the player's gold key count in the save, with a missing value read as zero.
 */
using UnityEngine;

public class ModelGoldkey : MonoBehaviour
{
	private LevelXmlParser levelData;

	private void Start()
	{
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
	}

	/// <summary>
	/// Adds count, which may be negative, to the saved total, writes it back and returns the new
	/// total.
	/// </summary>
	public int ChangeCount(int count)
	{
		int goldkey_count = GetCount();

		goldkey_count += count;

		levelData.UpdateValueSave("player_info", "goldkey_count", goldkey_count.ToString());

		return goldkey_count;
	}

	public int GetCount()
	{
		string str_goldkey_count = levelData.GetValueFromSave("player_info", "goldkey_count");

		int goldkey_count = 0;
		if (str_goldkey_count != string.Empty)
		{
			goldkey_count = int.Parse(str_goldkey_count);
		}

		return goldkey_count;
	}
}
