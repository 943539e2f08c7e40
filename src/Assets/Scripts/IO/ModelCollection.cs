/*
 * Keeps the collection of craftable items: 15 items of 5 parts each, with parts tied to levels
 * through logic data read in Start. Start builds the level-to-part and price tables, applies any
 * pending level sprite, then loads progress from the save; LoadSave writes a blank record for
 * every item when the save has none. TakeItem and CraftItem change one item in memory and at once
 * rewrite that item's save row through SaveItemData.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelCollection : MonoBehaviour
{
	/// <summary>
	/// 15 items times 5 parts gives the 75 entries of numberItemInLevel and priceCraftItem.
	/// </summary>
	const int itemCraftedCount = 15;
	const int oneItemPartsCount = 5;

	public List<Sprite> allItemIcon = new List<Sprite>();
	public List<Sprite> allCraftedIcon = new List<Sprite>();

	private LevelXmlParser levelData;
	private List<CollectionItemData> collectList = new List<CollectionItemData>();
	/// <summary>
	/// Indexed by level minus one; holds the part number that level grants, counted across all
	/// items from 0.
	/// </summary>
	private int[] numberItemInLevel = new int[75];
	private int[] priceCraftItem = new int[75];
	/// <summary>
	/// Level and renderer waiting for TrySetSptiteElement; -1 and null mean nothing is pending.
	/// </summary>
	private int curLevelElement = -1;
	/// <summary>
	/// Set by IsHaveFullItem, -1 when no item qualifies.
	/// </summary>
	private int numberFullItem = -1;
	private SpriteRenderer sprRendElement;

	private char[] separator1 = new char[] { ';' };
	private char[] separator2 = new char[] { '=' };
	private char[] separator3 = new char[] { ',' };

	/// <summary>
	/// Set once Start has filled numberItemInLevel; until then a sprite request is only stored.
	/// </summary>
	private bool isNumberListGenetated = false;

	/// <summary>
	/// One item's progress; Crafted is copied with each struct copy, but Parts is an array shared
	/// by all copies.
	/// </summary>
	public struct CollectionItemData
	{
		public bool Crafted;
		public bool[] Parts;
	};

	public void Awake()
	{
		// Keeps the object across scene loads; when another instance already exists, this game
		// object is destroyed so one copy remains.
		DontDestroyOnLoad(this);
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
		string str = string.Empty;

		//-----------------------------------------------------------получаем данные из XML
		Dictionary<string, string> collectionParams = levelData.GetCoupleFromLogic("collection_params");
		string[] args2;
		// Entries are keyed from collection_item_1, so loop index i is the part number; a value
		// such as "number_level=3,price_craft=10" maps level 3 to part i and sets its price.
		for (int i = 0; i < collectionParams.Count; i++)
		{
			if (collectionParams.TryGetValue("collection_item_" + (i + 1).ToString(), out str))
			{
				str = str.Replace(" ", string.Empty);
				string[] args = str.Split(separator3);
				for (int j = 0; j < args.Length; j++)
				{
					args2 = args[j].Split(separator2);
					switch (args2[0])
					{
						case "number_level":
							// Levels are 1-based in the data and 0-based in the array.
							int level = int.Parse(args2[1]) - 1;
							numberItemInLevel[level] = i;
							break;

						case "price_craft":
							priceCraftItem[i] = int.Parse(args2[1]);
							break;
					}
				}
			}
		}

		isNumberListGenetated = true;
		// Handles a renderer that subscribed before the table existed.
		TrySetSptiteElement();
		LoadSave();
	}

	public void LoadSave()
	{
		Dictionary<string, string> itemParams = levelData.GetCoupleFromSave("collection_item_params");
		string str;
		collectList.Clear();
		// A save with no collection rows is treated as a first run: every item starts empty and a
		// row is written for each, in the same text form SaveItemData uses.
		if (itemParams.Count == 0)
		{
			for (int i = 0; i < itemCraftedCount; i++)
			{
				CollectionItemData item;
				item = new CollectionItemData();
				item.Crafted = false;
				item.Parts = new bool[oneItemPartsCount];
				string itemValue = "crafted = " + item.Crafted.ToString() + "; parts = ";
				for (int j = 0; j < oneItemPartsCount; j++)
				{
					item.Parts[j] = false;
					if (j > 0)
						itemValue += ",";
					itemValue += item.Parts[j].ToString();
				}
				collectList.Add(item);

				levelData.UpdateValueSave("collection_item_" + (i + 1).ToString(), "collection_item_params", itemValue);
			}
		}
		else
		{
			for (int i = 0; i < itemCraftedCount; i++)
			{
				CollectionItemData item;
				item = new CollectionItemData();
				item.Crafted = false;
				item.Parts = new bool[oneItemPartsCount];
				if (itemParams.TryGetValue("collection_item_" + (i + 1).ToString(), out str))
				{
					// Stored rows look like "crafted = False; parts =
					// False,False,False,False,False"; spaces are stripped, fields split on ';',
					// names from values on '=' and parts on ','. An item missing from the save
					// stays uncrafted with no parts.
					str = str.Replace(" ", string.Empty);
					string[] args = str.Split(separator1);
					for (int j = 0; j < args.Length; j++)
					{
						string[] args2 = args[j].Split(separator2);
						switch (args2[0])
						{
							case "crafted":
								item.Crafted = bool.Parse(args2[1]);
								break;

							case "parts":
								string[] args3 = args2[1].Split(separator3);
								for (int k = 0; k < oneItemPartsCount; k++)
								{
									item.Parts[k] = bool.Parse(args3[k]);
								}
								break;
						}
					}
				}
				collectList.Add(item);
			}
		}
	}

	/// <summary>
	/// level is 1-based; part number 12, for example, is part 12 % 5 = 2 of item 12 / 5 = 2.
	/// </summary>
	public void TakeItem(int level)
	{
		int numberItem = numberItemInLevel[level - 1];
		int indexItem = numberItem / oneItemPartsCount;
		int indexItemPart = numberItem % oneItemPartsCount;

		CollectionItemData tmpData = collectList[indexItem];
		tmpData.Parts[indexItemPart] = true;
		// Writing the copy back keeps the list entry in step; the part flag itself lands in the
		// shared array.
		collectList[indexItem] = tmpData;

		SaveItemData(indexItem);
	}

	public void CraftItem(int index_crafted_item)
	{
		CollectionItemData tmpData = collectList[index_crafted_item];
		tmpData.Crafted = true;
		// Crafted lives in the struct copy, so without this write-back the change would be lost.
		collectList[index_crafted_item] = tmpData;

		SaveItemData(index_crafted_item);
	}

	/// <summary>
	/// Rewrites one item's row; rows are keyed from collection_item_1, so index 0 becomes
	/// collection_item_1.
	/// </summary>
	public void SaveItemData(int index)
	{
		CollectionItemData tmpData = collectList[index];
		string itemValue = "crafted = " + tmpData.Crafted.ToString() + "; parts = ";
		for (int n = 0; n < tmpData.Parts.Length; n++)
		{
			if (n > 0)
				itemValue += ",";
			itemValue += tmpData.Parts[n].ToString();
		}

		levelData.UpdateValueSave("collection_item_" + (index + 1).ToString(), "collection_item_params", itemValue);
	}

	/// <summary>
	/// Returns the live list, so callers see later changes.
	/// </summary>
	public List<CollectionItemData> GetItemsList()
	{
		return collectList;
	}

	public int GetItemCraftedCount()
	{
		return itemCraftedCount;
	}

	public bool IsItemCrafted(int index)
	{
		return collectList[index].Crafted;
	}

	public int GetOneItemPartsCount()
	{
		return oneItemPartsCount;
	}

	public Sprite GetSpriteByIndex(int index)
	{
		return allItemIcon[index];
	}

	public int GetPrice(int number_item)
	{
		return priceCraftItem[number_item];
	}

	public Sprite GetCraftSpriteByIndex(int index)
	{
		return allCraftedIcon[index];
	}

	/// <summary>
	/// Finds the first item whose parts are all collected but which is not crafted yet, records its
	/// index for GetFullItemNumber and returns true; otherwise records -1 and returns false.
	/// </summary>
	public bool IsHaveFullItem()
	{
		for (int j = 0; j < collectList.Count; j++)
		{
			CollectionItemData collectionItem = collectList[j];
			bool isFull = true;
			for (int k = 0; k < collectionItem.Parts.Length; k++)
			{
				if (!collectionItem.Parts[k])
					isFull = false;
			}
			if (isFull && !collectionItem.Crafted)
			{
				numberFullItem = j;
				return true;
			}
		}
		numberFullItem = -1;
		return false;
	}

	public int GetFullItemNumber()
	{
		return numberFullItem;
	}

	/// <summary>
	/// Stores the renderer that should show the level's part icon; if Start has already run the
	/// icon is applied now, otherwise Start applies it.
	/// </summary>
	public void SubscribeSetSptiteElement(SpriteRenderer image, int level)
	{
		sprRendElement = image;
		curLevelElement = level;
		if (isNumberListGenetated)
			TrySetSptiteElement();
	}

	/// <summary>
	/// One-shot: after the sprite is set the request is cleared, so later calls do nothing until a
	/// new subscription.
	/// </summary>
	public void TrySetSptiteElement()
	{
		if (sprRendElement != null && curLevelElement != -1)
		{
			int numberItem = numberItemInLevel[curLevelElement - 1];
			sprRendElement.sprite = GetSpriteByIndex(numberItem);
			sprRendElement = null;
			curLevelElement = -1;
		}
	}
}
