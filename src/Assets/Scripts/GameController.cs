/*
 * Builds a playable level from the grid data in LevelXmlParser and then maintains that level
 * during play. Start collects scene components, loads the XML for the selected level, and runs
 * InitLevel. InitLevel clones prefabs for every foreground cell, a random subset of key cells,
 * every second-plan cell and every hint, then places the border objects. GenerateGroundColliders
 * reads the same grid and merges runs of ground cells into PolygonCollider2D objects. When a
 * ground cell is removed, UpdateBorderGround re-enables the border sprites on neighbouring cells,
 * clears the cell from the grid and rebuilds the colliders around it. The remaining public methods
 * cover dropping the player's items, scene changes, gold keys, banners and quest progress.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {
	/// <summary>
	/// One key cell set aside during the grid scan, so that keys can be placed at random once every
	/// K001 cell is known.
	/// </summary>
	private struct ElementRandom {
		public string Postfix;
		public GameObject Sample;
		public float PosX;
		public float PosY;
	}

	/// <summary>
	/// Prefix for every cloned element's name. With a "_x_y" postfix it gives names such as
	/// "element_3_2", which CloneHintElement, EnableBorderGround and UpdateBorderGround rely on.
	/// </summary>
	private const string elemenName = "element";
	/// <summary>
	/// Marker put into second-plan postfixes. IsGroundElement looks for it to decide whether a
	/// neighbour is read from the second-plan grid or the foreground grid.
	/// </summary>
	private const string postfixSecondPlanName = "second_plan";
	/// <summary>
	/// Collider objects are named ground_line_x_y after the first cell of their run.
	/// CreatePolygonHorizontal spells out the same literal, so both must stay in step.
	/// </summary>
	private const string groundColliderName = "ground_line";
	/// <summary>
	/// Appended to vertical collider names so a vertical and a horizontal collider can start at the
	/// same cell without a name clash.
	/// </summary>
	private const string verticalPostfix = "_vertical";

	public GameObject gameController;
	public GameObject dieDown;
	public GameObject borderLeft;
	public GameObject borderRight;

	public GameObject objPlayer;
	public GameObject objCamera;
	public GameObject objCanvas;

	public GameObject prfGroundPolygon;
	public GameObject prfGround1;
	public GameObject prfGround2;
	public GameObject prfGround4;
	public GameObject prfGround5;
	public GameObject prfGround6;
	public GameObject prfGround7;
	public GameObject prfGround8;
	public GameObject prfGround10;
	public GameObject prfGround11;
	public GameObject prfGround12;
	public GameObject prfTorch;
	public GameObject prfGroundRespawn; 
	public GameObject prfToxicDrop; 
	public GameObject prfGround1CoverExtra; 
	public GameObject prfGround4Fossil; 
	public GameObject prfGround4CoverExtra; 
	public GameObject prfGround7CoverExtra; 
	public GameObject prfGround8Stuck; 
	public GameObject prfGround10Extra; 
    public GameObject prfDoor1;
	public GameObject prfDoor2;
	public GameObject prfDoor3;
	public GameObject prfDoor4;
	public GameObject prfBox1;
	public GameObject prfHazard1;
	public GameObject prfItem1;
	public GameObject prfItem2;
	public GameObject prfItem3;
	public GameObject prfItem4;
	public GameObject prfItem5;
	public GameObject prfKey1;
	public GameObject prfCollection1;
	public GameObject prfAlmanac;
	public GameObject prfWall1;
	public GameObject prfWall2;
	public GameObject prfWall3;
	public GameObject prfWall4;
	public GameObject prfWall5;
	public GameObject prfFly1;
	public GameObject prfSecond_1; 
	public GameObject prfSecond_4; 
	public GameObject prfSecond_5; 
	public GameObject prfSecond_7; 
	public GameObject prfSecond_10; 
	public GameObject prfSecond_10_2;
	public GameObject prfSecond_10_3;
	public GameObject prfSecondBanner1; 
	public GameObject prfSecondBanner2; 
	public GameObject prfSecondBanner3;
	public GameObject prfSecondBanner4;
	public GameObject prfSecondTree;
	public GameObject prfSecondTree2;
	public GameObject prfSecondRockpaint;
	public GameObject prfSecondCrystal;
	public GameObject prfSecondSwampTree;
	public GameObject prfSecondSwampTree2;

	public GameObject prfHintGetItem1;
	public GameObject prfHintGetItem2;
	public GameObject prfHintGetItem3;
	public GameObject prfHintGetItem4;
	public GameObject prfHintGetItem5;
	public GameObject prfHintUseItem4;
	public GameObject prfHintUseItem5;
	public GameObject prfHintJump;
	public GameObject prfHintThrowItems;
	public GameObject prfHintThrowItems2;
	public GameObject prfHintDropItem1;
	public GameObject prfHintDropItem2;
	public GameObject prfHintDropItem3;
	public GameObject prfHintDropItem4;
	public GameObject prfHintDropItem5;
	public GameObject prfHintMoveBox1;
	public GameObject prfHintStuckSwamp1;
	public GameObject prfHintStuckSwamp2;
	public GameObject prfHintMummy1;
	public GameObject prfHintMummy2;
	public GameObject prfHintMummy3;
	public GameObject prfHintMummy4;
	public GameObject prfHintMummy5;

	public GameObject objInterfaceAnim;
	/// <summary>
	/// Sprites that SetObjBannerArt picks from at random, one per banner.
	/// </summary>
	[Header("Banner art")][Space(-10)]
	public List<Sprite> sprBannerArtList = new List<Sprite>();
	/// <summary>
	/// Sprites used in order by SetObjTutorial, indexed by tutCount.
	/// </summary>
	[Header("Tutorial")][Space(-10)]
	public List<Sprite> sprTutorialList = new List<Sprite>();

	/// <summary>
	/// Copied from objGlobal.selectLevel in Start and used to build the "level"+n keys for the XML,
	/// save data and ModelLogic lookups.
	/// </summary>
	public int currentLevel;
	public LevelXmlParser levelData;

    public BlackoutManager objBlackout;
    public GameObject objStartPlace;

	/// <summary>
	/// Counter appended to the names of items made at runtime by CloneInventary. It starts at 1,
	/// rises on every call and is never reset here.
	/// </summary>
	private int numberElementsExtra = 1;
	/// <summary>
	/// Number of tutorial banners filled so far. It selects both the sprite and the button text.
	/// </summary>
	private int tutCount=0;
	private GlobalManager objGlobal;
	private GameObject fxPlayerTrain;

	private InputController inputController;
	private ModelGoldkey modelGoldkey;
	private ModelQuest modelQuest;
	private ModelCollection modelCollection;
	private ChangeSkin modelChangeSkin;
	private ModelLogic modelLogic;
	private PanelHint pnlHint;
	private PanelGoldkey pnlGoldKey;

	private string nameFileConfig;

	/// <summary>
	/// The order matters. References are gathered first, the level data is loaded before InitLevel
	/// because every cell lookup reads it, and the colliders are generated after the element clones
	/// exist.
	/// </summary>
	void Start () {
		DebugLog("//////////////////////////////////////////////////////////////////////");
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
		objGlobal = GameObject.Find("obj_global").GetComponent<GlobalManager>();
		modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
		modelLogic = GameObject.Find("model_logic").GetComponent<ModelLogic>();
		modelQuest = GameObject.Find("model_quest").GetComponent<ModelQuest>();
		modelCollection = GameObject.Find("model_collection").GetComponent<ModelCollection>();
		modelChangeSkin = GameObject.Find("obj_global").GetComponent<ChangeSkin>();
		inputController = GameObject.Find("model_input").GetComponent<InputController>();
		pnlGoldKey = GameObject.Find("int_panel_goldkey").GetComponent<PanelGoldkey>();
		// GameObject.Find returns only active objects, so the train effect has to be found here,
		// before SetActivePlayerTrain(false) hides it. InitLevel turns it back on when it reaches
		// the player cell.
		fxPlayerTrain = GameObject.Find("fx_player_train");
		pnlHint = GameObject.Find("int_panel_hint").GetComponent<PanelHint>();
		DebugLog("1 Получены ссылки ");
		SetActivePlayerTrain(false);
		DebugLog("2 трейн");
		currentLevel = objGlobal.selectLevel;			//В глобальном скрипте указывается номер уровня, по которому искать сцену
		levelData.LoadLevelFromXml("level"+currentLevel);
		DebugLog("3 Загружен уровень");
		InitLevel();
		DebugLog("4 Генерация уровня");
		GenerateGroundColliders();
		DebugLog("5 Генерация Коллаэдров платформ"); 
		pnlHint.CheckActiveButton();
		DebugLog("6 Проверен хинт");
		objBlackout.Show();
		DebugLog("7 Запущена анимация затемнения");
		// Canvas buttons are switched off at the start. This class only ever calls
		// ButtonComponentEnable with false.
		ButtonComponentEnable(false);
		GameObject.Find("model_steam").GetComponent<ModelSteam>().StartLocal();
	}

	/// <summary>
	/// The body is empty, so every DebugLog call in Start produces no output.
	/// </summary>
	private void DebugLog(string message) {
	}

	private void ButtonComponentEnable(bool state) {
		// No includeInactive argument is passed, so only buttons on active children are changed.
		var btn = objCanvas.GetComponentsInChildren<UnityEngine.UI.Button>();
		foreach (var item in btn) {
			item.enabled = state;
		}
	}

	/// <summary>
	/// Makes three passes over the level data. The first covers foreground cells, the second covers
	/// second-plan cells and the third covers the hint list. After these, the kill zone and side
	/// borders are sized to the grid.
	/// </summary>
	private void InitLevel(){
		var wigth = levelData.GetWidth();
		var height = levelData.GetHeight();

		// Each list holds the neighbour ids that count as joined for one ground kind;
		// CloneSpecialGround hides the border on an edge shared with any of them. Each cell uses
		// its own list, so borders can be one-sided. For example, a G001 next to a G003 hides its
		// edge because G003 is in list 1, while the G003 keeps its edge because list 2 holds only
		// G003 and G004.
		var specialGroundElementBeside1 = new string[] {"G001", "G003", "G004", "G005", "G006", "G007", "G007_RESPAWN", "G008", "G009"};
		var specialGroundElementBeside2 = new string[] {"G003", "G004"};
		var specialGroundElementBeside3 = new string[] {"G003", "G004", "G005", "G006", "G008", "G009"};
		var specialGroundElementBeside4 = new string[] {"G003", "G004", "G006", "G008", "G009"};
		var specialGroundElementBeside5 = new string[] {"G003", "G004", "G005", "G006", "G007", "G007_RESPAWN", "G009"};
		var specialGroundElementBeside6 = new string[] {"G003", "G004", "G007", "G007_RESPAWN", "G008", "G009"};
		var specialGroundElementBeside7 = new string[] {"G010"};
		var specialGroundElementBeside8 = new string[] {"G010", "G011"};
		var specialGroundElementBeside9 = new string[] {"G010", "G011", "G012"};

		// K001 cells are collected here rather than cloned straight away; the random pick after
		// the scan decides which of them get a key.
		List<ElementRandom> keyList = new List<ElementRandom>(); //список и информация о ключах

		// The scan is column by column, with x outer and y inner. This order decides which P001
		// cell wins and which banner gets which tutorial sprite.
		for (int x = 0; x < wigth; x++) {
			for (int y = 0; y < height; y++) {
				string element_id = levelData.GetElementId(x, y);
				// Empty cells produce nothing.
				if (element_id == string.Empty) continue; 
				var pos_x = (float)x;
				var pos_y = (float)y;
				// A cell is 1.28 units wide and y is negated so that row 0 is at the top. For
				// example, cell (3,2) is placed at (3.84, -2.56) and named element_3_2.
				var cur_x = pos_x*1.28f; 
                var cur_y = -pos_y*1.28f; 
                var postfix = "_"+x+"_"+y;

				// The chance arguments are percentages. G001 gets a cover extra 50% of the time
				// and no plus. G003 always gets a torch, while G004 gets a fossil 20% of the time;
				// both use prfGround4 with a 30% cover extra. G007_RESPAWN always gets the respawn
				// marker, and G009 always gets the toxic drop because its chance defaults to 100.
				if (element_id == "G001") 	CloneSpecialGround(postfix, prfGround1, pos_x, pos_y, 0, 0, specialGroundElementBeside1, null, prfGround1CoverExtra, 0, 50); 
				else if (element_id == "G002") CloneElement(postfix, prfGround2, cur_x, cur_y);
				else if (element_id == "G003")  CloneSpecialGround(postfix, prfGround4, pos_x, pos_y, 0, 0, specialGroundElementBeside2, prfTorch, prfGround4CoverExtra, 100, 30); 
				else if (element_id == "G004")  CloneSpecialGround(postfix, prfGround4, pos_x, pos_y, 0, 0, specialGroundElementBeside2, prfGround4Fossil, prfGround4CoverExtra, 20, 30); 
				else if (element_id == "G005")  CloneSpecialGround(postfix, prfGround5, pos_x, pos_y, 0, 0, specialGroundElementBeside3);
                else if (element_id == "G006") CloneSpecialGround(postfix, prfGround6, pos_x, pos_y, 0, 0, specialGroundElementBeside4);
                else if (element_id == "G007") CloneSpecialGround(postfix, prfGround7, pos_x, pos_y, 0, 0, specialGroundElementBeside5, null, prfGround7CoverExtra, 0, 90);
                else if (element_id == "G007_RESPAWN") CloneSpecialGround(postfix, prfGround7, pos_x, pos_y, 0, 0, specialGroundElementBeside5, prfGroundRespawn, prfGround7CoverExtra, 100, 90); 
				else if (element_id == "G008") CloneSpecialGround(postfix, prfGround8, pos_x, pos_y, 0, 0, specialGroundElementBeside6);
                else if (element_id == "G009") CloneSpecialGround(postfix, prfGround8, pos_x, pos_y, 0, 0, specialGroundElementBeside6, prfToxicDrop);
                else if (element_id == "G010") CloneSpecialGround(postfix, prfGround10, pos_x, pos_y, 0, 0, specialGroundElementBeside7);
                else if (element_id == "G011") CloneSpecialGround(postfix, prfGround11, pos_x, pos_y, 0, 0, specialGroundElementBeside8);
                else if (element_id == "G012") CloneSpecialGround(postfix, prfGround12, pos_x, pos_y, 0, 0, specialGroundElementBeside9);
				
				else if (element_id == "D001") CloneElement(postfix, prfDoor1, cur_x, cur_y);
				else if (element_id == "D002") CloneElement(postfix, prfDoor2, cur_x, cur_y);
				else if (element_id == "D003") CloneElement(postfix, prfDoor3, cur_x, cur_y);
				else if (element_id == "D004") CloneElement(postfix, prfDoor4, cur_x, cur_y);
				else if (element_id == "B001") CloneElement(postfix, prfBox1, cur_x, cur_y);
				else if (element_id == "H001") CloneElement(postfix, prfHazard1, cur_x, cur_y, -0.025f);
				else if (element_id == "I001") {
					// The item is cloned first and then ChangeSkin puts the current skin's sprite
					// on it. I002 and I003 below do the same, with small downward offsets.
					var newItem = CloneElement(postfix, prfItem1, cur_x, cur_y);
					modelChangeSkin.SetSprBody(newItem);
				}
				else if (element_id == "I002") {
					var newItem = CloneElement(postfix, prfItem2, cur_x, cur_y, 0, -0.29f);
					modelChangeSkin.SetSprHands(newItem);
				}
				else if (element_id == "I003") {
					var newItem = CloneElement(postfix, prfItem3, cur_x, cur_y, 0, -0.05f);
					modelChangeSkin.SetSprFoots(newItem);
				}
				else if (element_id == "I004") CloneElement(postfix, prfItem4, cur_x, cur_y, 0, -0.05f); //смещение по y для предмета 4
				else if (element_id == "I005") CloneElement(postfix, prfItem5, cur_x, cur_y);
				else if (element_id == "K001") keyList.Add(new ElementRandom{Postfix=postfix, Sample=prfKey1, PosX=cur_x, PosY=cur_y});
				else if (element_id == "COLLECTION001") { 
                    // CloneRemovedElement returns null when this collection element is already in
                    // the save's removed list. In that case there is no child to subscribe.
                    var newColelement = CloneRemovedElement(postfix, prfCollection1, cur_x, cur_y);
                    if (newColelement != null) {
                        modelCollection.SubscribeSetSptiteElement(newColelement.transform.Find("collection_center").gameObject.GetComponent<SpriteRenderer>(), currentLevel);   
                    }
                }
				
				else if (element_id == "ALMANAC") CloneRemovedElement(postfix, prfAlmanac, cur_x, cur_y);
				else if (element_id == "WALL001") CloneElement(postfix, prfWall1, cur_x, cur_y);
				else if (element_id == "WALL002") CloneElement(postfix, prfWall2, cur_x, cur_y);
				else if (element_id == "WALL003") CloneElement(postfix, prfWall3, cur_x, cur_y);
				else if (element_id == "WALL004") CloneElement(postfix, prfWall4, cur_x, cur_y);
				else if (element_id == "WALL005") CloneElement(postfix, prfWall5, cur_x, cur_y);
				else if (element_id == "FLY_PLATFORM_001") CloneElement(postfix, prfFly1, cur_x, cur_y);
				else if (element_id == "P001") { // Player
					// The player, its start place and the camera are all moved to this cell. If
					// several P001 cells exist, the last one in scan order wins.
					SetPosElement(objPlayer, cur_x, cur_y);
					SetActivePlayerTrain(true);
					SetTargetCamera(objCamera, objPlayer);
                    SetPosElement(objStartPlace, cur_x, cur_y);
                    modelChangeSkin.SetSprPlayer(objPlayer);
                }
			}
		}

		int count_keys;
		// The number of keys to place comes from the ModelLogic parameter goldkey_inside for this
		// level.
		modelLogic.GetParameter("level"+currentLevel, "goldkey_inside", out count_keys);
		for (int i = 0; i < count_keys; i++) {
			// Each chosen entry is removed, so keys land on distinct K001 cells and the cells not
			// chosen stay empty. For example, with 5 K001 cells and count_keys 2, two different
			// random cells get a key.
			int rand_index = Random.Range(0, keyList.Count);
			var info = keyList[rand_index];
			CloneElement(info.Postfix, info.Sample, info.PosX, info.PosY);
			keyList.RemoveAt(rand_index);
		}

		// Neighbour lists for second-plan kinds, used in the same way as the foreground lists
		// above.
		var specialSecondElementBeside1 = new string[] {"SECOND_1", "SECOND_4"};
		var specialSecondElementBeside2 = new string[] {"SECOND_4"};
		var specialSecondElementBeside3 = new string[] {"SECOND_1", "SECOND_4", "SECOND_5", "SECOND_7"};
		var specialSecondElementBeside4 = new string[] {"SECOND_1", "SECOND_4", "SECOND_7"};
		var specialSecondElementBeside5 = new string[] {"SECOND_1", "SECOND_4", "SECOND_7", "SECOND_10"};

		for (int x = 0; x < wigth; x++) {
			for (int y = 0; y < height; y++) {
				// Second-plan ids come from a separate grid, read with GetSecondPlanId.
				string element_id = levelData.GetSecondPlanId(x, y);
				if (element_id == string.Empty) continue; 
				var pos_x = (float)x;
				var pos_y = (float)y;
				var cur_x = pos_x*1.28f; 
                var cur_y = -pos_y*1.28f; 
                // Second-plan clones are named element_second_plan_x_y. This keeps them apart from
                // foreground names and carries the marker that IsGroundElement checks.
                var postfix = "_"+postfixSecondPlanName+"_"+x+"_"+y; 

				// The switch has no default, so unknown second-plan ids are skipped.
				switch (element_id) {
					case "SECOND_1":  CloneSpecialGround(postfix, prfSecond_1, pos_x, pos_y, 0, 0, specialSecondElementBeside1); break; 
					// SECOND_4 gets rock paint 10% of the time. It has no cover extra, so the 100
					// passed for the cover chance never applies.
					case "SECOND_4":  CloneSpecialGround(postfix, prfSecond_4, pos_x, pos_y, 0, 0, specialSecondElementBeside2, prfSecondRockpaint, null, 10, 100); break; 
					case "SECOND_5":  CloneSpecialGround(postfix, prfSecond_5, pos_x, pos_y, 0, 0, specialSecondElementBeside3); break; 
					case "SECOND_7":  CloneSpecialGround(postfix, prfSecond_7, pos_x, pos_y, 0, 0, specialSecondElementBeside4); break; 
					// SECOND_10 gets the extra 40% of the time and has no cover extra.
					case "SECOND_10": CloneSpecialGround(postfix, prfSecond_10, pos_x, pos_y, 0, 0, specialSecondElementBeside5, prfGround10Extra, null, 40); break; 

					case "SECOND_10_2":  CloneElement(postfix, prfSecond_10_2, cur_x, cur_y); break;
					case "SECOND_10_3":  CloneElement(postfix, prfSecond_10_3, cur_x, cur_y); break;
					case "SECOND_CRYSTAL_1":  CloneElement(postfix, prfSecondCrystal, cur_x, cur_y); break;
					case "SECOND_TREE_1":  CloneElement(postfix, prfSecondTree, cur_x, cur_y); break;
					case "SECOND_BANNER_1": { 
						var newBanner = CloneElement(postfix, prfSecondBanner1, cur_x, cur_y);
						// On level 1 this banner kind shows tutorial sprites in scan order; on
						// every other level it shows random art.
						if(currentLevel==1) SetObjTutorial(newBanner);
						else SetObjBannerArt(newBanner);
						break; 
					}
					case "SECOND_BANNER_2": {
						var newBanner = CloneElement(postfix, prfSecondBanner2, cur_x, cur_y);
						SetObjBannerArt(newBanner);
						break;
					}
					case "SECOND_BANNER_3":  {
						var newBanner = CloneElement(postfix, prfSecondBanner3, cur_x, cur_y);
						SetObjBannerArt(newBanner);
						break;
					}
					case "SECOND_BANNER_4":  { 
						var newBanner = CloneElement(postfix, prfSecondBanner4, cur_x, cur_y);
						SetObjBannerArt(newBanner);
						break;
					}
					case "SECOND_TREE_2":    { CloneElement(postfix, prfSecondTree2, cur_x, cur_y); break; }
					case "SECOND_SWAMP_TREE_1":    { CloneElement(postfix, prfSecondSwampTree, cur_x, cur_y); break; }
					case "SECOND_SWAMP_TREE_2":    { CloneElement(postfix, prfSecondSwampTree2, cur_x, cur_y); break; }
				}
			}
		}

		////////////////////////////////////////////////////////
		// Clone Hint elements
		////////////////////////////////////////////////////////

		var hintList = levelData.GetHintList();
		// Each hint is named by its list index (element_hint_i), so duplicate ids still get unique
		// names. Ids not listed below are skipped.
		for (int i = 0; i < hintList.Count; i++) {
			var elementId = hintList[i].Id;
			var postfix = "_hint_" + i;
			if (elementId=="HINT_GET_ITEM_1") CloneHintElement(postfix, prfHintGetItem1, hintList[i]);
			else if (elementId == "HINT_GET_ITEM_2") CloneHintElement(postfix, prfHintGetItem2, hintList[i]);
			else if (elementId == "HINT_GET_ITEM_3") CloneHintElement(postfix, prfHintGetItem3, hintList[i]);
			else if (elementId == "HINT_GET_ITEM_4") CloneHintElement(postfix, prfHintGetItem4, hintList[i]);
			else if (elementId == "HINT_GET_ITEM_5") CloneHintElement(postfix, prfHintGetItem5, hintList[i]);

			else if (elementId == "HINT_USE_ITEM_4") CloneHintElement(postfix, prfHintUseItem4, hintList[i]);
			else if (elementId == "HINT_USE_ITEM_5") CloneHintElement(postfix, prfHintUseItem5, hintList[i]);

			else if (elementId == "HINT_JUMP") CloneHintElement(postfix, prfHintJump, hintList[i]);
			else if (elementId == "HINT_THROW_ITEMS") CloneHintElement(postfix, prfHintThrowItems, hintList[i]);
			else if (elementId == "HINT_THROW_ITEMS_2") CloneHintElement(postfix, prfHintThrowItems2, hintList[i]);

			else if (elementId == "HINT_DROP_ITEM_1") CloneHintElement(postfix, prfHintDropItem1, hintList[i]);
			else if (elementId == "HINT_DROP_ITEM_2") CloneHintElement(postfix, prfHintDropItem2, hintList[i]);
			else if (elementId == "HINT_DROP_ITEM_3") CloneHintElement(postfix, prfHintDropItem3, hintList[i]);
			else if (elementId == "HINT_DROP_ITEM_4") CloneHintElement(postfix, prfHintDropItem4, hintList[i]);
			else if (elementId == "HINT_DROP_ITEM_5") CloneHintElement(postfix, prfHintDropItem5, hintList[i]);

			else if (elementId == "HINT_MOVE_BOX_1") CloneHintElement(postfix, prfHintMoveBox1, hintList[i]);
			else if (elementId == "HINT_STUCK_SWAMP_1") CloneHintElement(postfix, prfHintStuckSwamp1, hintList[i]);
			else if (elementId == "HINT_STUCK_SWAMP_2") CloneHintElement(postfix, prfHintStuckSwamp2, hintList[i]);
			else if (elementId == "HINT_MUMMY_ITEM_1") CloneHintElement(postfix, prfHintMummy1, hintList[i]);
			else if (elementId == "HINT_MUMMY_ITEM_2") CloneHintElement(postfix, prfHintMummy2, hintList[i]);
			else if (elementId == "HINT_MUMMY_ITEM_3") CloneHintElement(postfix, prfHintMummy3, hintList[i]);
			else if (elementId == "HINT_MUMMY_ITEM_4") CloneHintElement(postfix, prfHintMummy4, hintList[i]);
			else if (elementId == "HINT_MUMMY_ITEM_5") CloneHintElement(postfix, prfHintMummy5, hintList[i]);
		}

		////////////////////////////////////////////////////////
		// Update GameObject pos
		////////////////////////////////////////////////////////

		dieDown.transform.position = new Vector3(wigth*1.28f/2, -(height+1)*1.28f);
		// The kill zone sits centred under the grid, one row below the bottom, and the side
		// borders sit on the outer cell edges at mid-height. For example, with width 10 and height
		// 8 the kill zone is at (6.4, -11.52), the left border at (-0.64, -5.12) and the right
		// border at (12.16, -5.12).
		borderLeft.transform.position = new Vector3(-0.64f, -(height)*1.28f/2);
		borderRight.transform.position = new Vector3(wigth*1.28f-0.64f, -(height)*1.28f/2);
	}
	
	/// <summary>
	/// Every clone is parented under obj_field_game and named elemenName+id. The position is local
	/// to that root, and the offsets are added before placing.
	/// </summary>
	private GameObject CloneElement(string id, GameObject sample, float pos_x, float pos_y, float offset_x = 0, float offset_y = 0) {
		// Keeps the prefab's own z so that depth ordering stays as authored.
		var pos = new Vector3(pos_x+offset_x, pos_y+offset_y, sample.transform.position.z);
		var root_obj = GameObject.Find("obj_field_game").transform;
		var new_clone = GameObject.Instantiate(sample); 
		new_clone.name = elemenName+id;
		// Passing false keeps local values, and localPosition is then set, so the grid coordinates
		// are relative to obj_field_game.
		new_clone.transform.SetParent(root_obj, false);
		new_clone.transform.localPosition = pos; 

		return new_clone;
	}

	/// <summary>
	/// Converts grid indices to world coordinates, clones the cell, adds the optional random
	/// extras, and then hides the border children on any side where a listed neighbour joins.
	/// </summary>
	private GameObject CloneSpecialGround(string id, GameObject sample, float pos_x, float pos_y, float offset_x, float offset_y, string[] element_beside, GameObject sample_plus = null, GameObject sample_cover_extra = null, int extra_probability = 100, int cover_extra_probability = 100) {
		var new_pos_x = pos_x*1.28f;
		var new_pos_y = -pos_y*1.28f;
		var new_element = CloneElement(id, sample, new_pos_x, new_pos_y, offset_x, offset_y);
		
		if (sample_plus != null) {
			// Range(0,100) with ints gives 0..99, so rand is 1..100. The test rand <= p therefore
			// hits p percent of the time: 100 always hits and 0 never does.
			var rand = Random.Range(0, 100)+1;
			if (rand <= extra_probability) {
				CloneGroundExtra(sample_plus, new_element, "_plus");
			}
		}

		// Every sample must have children named sample.name plus _left, _right, _up and _down.
		// Find matches the first active object with that name. Earlier clones' children were
		// renamed, so here it matches the new clone's children, provided the prefab asset itself
		// is not in the scene.
		var obj_left = GameObject.Find(sample.name + "_left"); 
		var obj_right = GameObject.Find(sample.name + "_right"); 
		var obj_up = GameObject.Find(sample.name + "_up"); 
		var obj_down = GameObject.Find(sample.name + "_down"); 
		var obj_cover = GameObject.Find(sample.name + "_cover"); 

		// The renaming is required. Without it the next clone of the same sample would find this
		// clone's children, and EnableBorderGround could not match them later.
		obj_left.name = new_element.name + "_left"; 
		obj_right.name = new_element.name  + "_right"; 
		obj_up.name = new_element.name  + "_up"; 
		obj_down.name = new_element.name  + "_down"; 

		var int_pos_x = (int)pos_x;
		var int_pos_y = (int)pos_y;

		// The bounds checks keep neighbour lookups inside the grid. Column 0 has no left neighbour
		// and the last column has no right one.
		if (int_pos_x>0 && IsGroundElement(id, int_pos_x-1, int_pos_y, element_beside)) obj_left.SetActive(false); 
		if (int_pos_x<levelData.GetWidth()-1 && IsGroundElement(id, int_pos_x+1, int_pos_y, element_beside)) obj_right.SetActive(false); 
		// When the sample has a cover child, the plain top border is always hidden and the cover
		// takes its place.
		if (obj_cover != null) {
			obj_cover.name = new_element.name + "_cover";
			obj_up.SetActive(false); 
		}
		// A joined cell above hides whichever top edge is in use, either the cover or the up
		// border.
		if (int_pos_y>0 && IsGroundElement(id, int_pos_x, int_pos_y-1, element_beside)) {
            if (obj_cover != null) {
				obj_cover.SetActive(false); 
			} else {
				obj_up.SetActive(false); 
			}
		}
		else if (sample_cover_extra != null && int_pos_y>0 && levelData.GetElementId(int_pos_x, int_pos_y-1) == string.Empty) {
			// A cover extra is only tried when nothing joins from above and the foreground cell
			// above is empty. Row 0 never gets one.
			var rand = Random.Range(0, 100)+1;
			if (rand <= cover_extra_probability) {
				CloneGroundExtra(sample_cover_extra, new_element, "_cover_plus");
			}
		}
		if (int_pos_y<levelData.GetHeight()-1 && IsGroundElement(id, int_pos_x, int_pos_y+1, element_beside)) obj_down.SetActive(false); 

		return new_element;
	}

	/// <summary>
	/// Returns null instead of cloning when the element's full name is already recorded in the
	/// save's removed_element list for this level. The match is exact.
	/// </summary>
	private GameObject CloneRemovedElement(string id, GameObject sample, float pos_x, float pos_y, float offset_x = 0, float offset_y = 0) {
		var level_name = "level"+currentLevel;
		var removedElements = levelData.GetListFromSave(level_name, "removed_element");
		var need_clone = true;
		for (int i = 0; i < removedElements.Count; i++) {
			if (removedElements[i] == elemenName+id) {
				need_clone = false;
				break;
			}
		}
		if (need_clone) return CloneElement(id, sample, pos_x, pos_y, offset_x, offset_y); 
		return null;
	}

	/// <summary>
	/// Records the element as removed and raises the collected_keys counter by one for any name
	/// passed in. An empty stored value counts as 0, so the first call stores "1".
	/// </summary>
	public void SaveRemovedElement(string element_name) {
		var level_name = "level"+currentLevel;
		levelData.AddData(level_name, "removed_element", element_name);
		var current_val = levelData.GetValueFromSave(level_name, "collected_keys");

		var count_key = 0;
		if (current_val != string.Empty) count_key = int.Parse(current_val);
		count_key++;
		levelData.UpdateValueSave(level_name, "collected_keys", count_key.ToString());
	}

	/// <summary>
	/// Hint positions are used exactly as given, without the 1.28 grid scaling. The target is
	/// looked up by the element_x_y name, so a missing or inactive cell gives null, which is passed
	/// to PanelHint.Add unchanged.
	/// </summary>
	private GameObject CloneHintElement(string id, GameObject sample, levelData element_data) {
		var el = CloneElement(id, sample, element_data.PosX, element_data.PosY, 0);
		var ground = GameObject.Find("element_"+element_data.TargetX+"_"+element_data.TargetY);
		pnlHint.Add(element_data.Id, el, ground);
		return el;
	}

	private void CloneGroundExtra(GameObject sample, GameObject curent_element, string posfix) {
		var current_tr = curent_element.transform;
		// The extra is parented with worldPositionStays false, so its prefab transform becomes an
		// offset from the ground cell, and its name is the cell name plus the suffix.
		var new_clone = GameObject.Instantiate(sample); 
		new_clone.name = curent_element.name + posfix;
		new_clone.transform.SetParent(current_tr, false);
	}

	private void SetPosElement(GameObject element, float pos_x, float pos_y) {
		// Sets the world position and keeps the object's own z.
		var pos = new Vector3(pos_x, pos_y, element.transform.position.z);
		element.GetComponent<Transform>().position = pos;
	}
	
	private void SetTargetCamera(GameObject camera, GameObject target) {
		// The camera's x and y jump to the target, and its z is kept.
		camera.transform.position = new Vector3(target.transform.position.x, target.transform.position.y, camera.transform.position.z);
	}

	public float GetLevelHeight() {
		// The grid size is returned as a float.
		return levelData.GetHeight(); //Метод из LevelXmlParser, который считывает высоту и ширину из нашего конфига 
	}

	public float GetLevelWidth() {
		return levelData.GetWidth();
	}

	public GameObject GetStartPlace() {
		return objStartPlace;
	}

	private bool IsGroundElement(string id, int target_pos_x, int target_pos_y, string[] element_beside) {
		string current_id;
		// Second-plan clones are recognised by their name and their neighbours are read from the
		// second-plan grid. The id is then tested for membership in the neighbour list.
		if (id.Contains(postfixSecondPlanName)) current_id = levelData.GetSecondPlanId(target_pos_x, target_pos_y);
		else current_id = levelData.GetElementId(target_pos_x, target_pos_y);
		for (int i = 0; i < element_beside.Length; i++) {
			if (current_id == element_beside[i]) {
				return true;
			}
		}
		return false;
	}

	private void EnableBorderGround(int pos_x, int pos_y, string postfix) {
		//Метод поиска объекта на сцене по его имени 
		var element = GameObject.Find("element_"+pos_x+"_"+pos_y);
		if (element) {
			var childrenTr = element.GetComponentsInChildren<Transform>(true);
			foreach (var child in childrenTr) {
				if (child.name == element.name + postfix) {
					child.gameObject.SetActive(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Expects a foreground name of the form element_x_y. The neighbour comparisons read the cell
	/// before RegenerateGroundColliders clears it from the grid, so the order of these steps must
	/// stay.
	/// </summary>
	public void UpdateBorderGround(string ground_name) { //Функция, обновляющее границы платформ
		// For example, "element_3_5" splits into ["element","3","5"], giving x 3 and y 5.
		var array_param = ground_name.Split('_');
		var pos_x = int.Parse(array_param[1]);
		var pos_y = int.Parse(array_param[2]);
		if (levelData.CompareElements(pos_x, pos_y, pos_x, pos_y-1)) { //Сравнение двух платформ
			EnableBorderGround(pos_x, pos_y-1, "_down");
		}
		if (levelData.CompareElements(pos_x, pos_y, pos_x, pos_y+1)) {
			EnableBorderGround(pos_x, pos_y+1, "_up");
		}
		if (levelData.CompareElements(pos_x, pos_y, pos_x-1, pos_y)) {
			EnableBorderGround(pos_x-1, pos_y, "_right");
		}
		if (levelData.CompareElements(pos_x, pos_y, pos_x+1, pos_y)) {
			EnableBorderGround(pos_x+1, pos_y, "_left");
		}
		RegenerateGroundColliders(pos_x, pos_y, true);
		// The neighbouring runs are refitted because their corner insets depend on whether this
		// cell was ground.
		FixGroundColliders(pos_x-1, pos_y);
		FixGroundColliders(pos_x+1, pos_y);
		FixGroundColliders(pos_x, pos_y-1);
		FixGroundColliders(pos_x, pos_y+1);
	}

	/// <summary>
	/// Measures the horizontal and vertical runs through the cell while it still counts as ground,
	/// then optionally clears it. The old colliders, named after the old run starts, are deleted
	/// and regenerated over the old span. For example, removing x=3 from a run at x 2..4
	/// regenerates x 2..4 as two one-cell runs at x 2 and x 4.
	/// </summary>
	private void RegenerateGroundColliders(int pos_x, int pos_y, bool need_fix_value = false) {
		int hor_x, hor_y, hor_size;
		GetPosAndSizeLine(pos_x, pos_y, 1, 0, out hor_x, out hor_y, out hor_size);

		int vert_x, vert_y, vert_size;
		GetPosAndSizeLine(pos_x, pos_y, 0, 1, out vert_x, out vert_y, out vert_size);

		if (need_fix_value) {
			levelData.SetElement(pos_x, pos_y, string.Empty);
		}

		DeleteOneLine(hor_x, hor_y);
		DeleteOneLine(vert_x, vert_y, verticalPostfix);

		GenerateHorizontalLine(hor_y, hor_x, hor_x+hor_size);
		// The end is exclusive, so hor_x+hor_size covers exactly the old run.
		GenerateVerticalLine(vert_x, vert_y, vert_y+vert_size);
	}

	private void FixGroundColliders(int pos_x, int pos_y) {
		// Only ground cells have colliders to refit. The run is measured again and the colliders
		// named at its start cell are reshaped in place.
		var element_id = levelData.GetElementId(pos_x, pos_y);

		if (!IsConstainsGround(element_id)) {
			return;
		}

		int hor_x, hor_y, hor_size;
		GetPosAndSizeLine(pos_x, pos_y, 1, 0, out hor_x, out hor_y, out hor_size);

		int vert_x, vert_y, vert_size;
		GetPosAndSizeLine(pos_x, pos_y, 0, 1, out vert_x, out vert_y, out vert_size);

		FixHorizontalLine(hor_x, hor_y, hor_size);
		FixVerticalLine(vert_x, vert_y, vert_size);
	}

	/// <summary>
	/// Builds one horizontal collider per run in every row, then one vertical collider per run in
	/// every column.
	/// </summary>
	private void GenerateGroundColliders() {
		var height = levelData.GetHeight();
		var wigth = levelData.GetWidth();
		for (int i = 0; i < height; i++) { //Генерация коллайдеров платформ
			GenerateHorizontalLine(i);
		}
		for (int i = 0; i < wigth; i++) {
			GenerateVerticalLine(i);
		}
	}

	private void GenerateHorizontalLine(int y, int x_beg = 0, int x_end = -1) {
		// An end of -1 means the full width.
		if (x_end == -1) x_end = levelData.GetWidth();
		var new_root = GameObject.Find("obj_field_game").transform;
		for (int x = x_beg; x < x_end; x++) {
			var id = levelData.GetElementId(x, y);
			if (IsConstainsGround(id)) {
				var size_line = GetSizeHorizontalLine(x, y); 
				// A one-cell horizontal run gets a collider only when the cell above is not
				// ground.
				if (size_line == 1) {
					var id_check = levelData.GetElementId(x, y-1);
					if (!IsConstainsGround(id_check)) CreatePolygonHorizontal(x, y, size_line, new_root); 
				} else if (size_line >= 2) CreatePolygonHorizontal(x, y, size_line, new_root); 
				// Skips the rest of the run. The loop's own x++ then also skips the cell just
				// after it, which is known not to be ground.
				x+=size_line;
			}
		}
	}

	private void GenerateVerticalLine(int x, int y_beg = 0, int y_end = -1) { //Генерация вертикального коллайдера
		if (y_end == -1) y_end = levelData.GetHeight();
		var new_root = GameObject.Find("obj_field_game").transform;
		for (int y = y_beg; y < y_end; y++) {
			var id = levelData.GetElementId(x, y);
			if (IsConstainsGround(id)) {
				var size_line = GetSizeVerticalLine(x, y);
				// The cell here is ground, so size_line is at least 1 and every vertical run gets
				// a collider.
				if (size_line >= 1) {
					CreatePolygonVertical(x, y, size_line, new_root); 
				}
				y+=size_line;
			}
		}
	}

	private void DeleteOneLine(int x, int y, string postfix = "") { //Отдельная функция, по которой удаляется коллайдер платформы
		// Deletes a collider by its run-start name, with the vertical postfix if one is given.
		// Nothing happens when no such object exists.
		var obj = GameObject.Find(groundColliderName+"_"+x+"_"+y+postfix);
		if (obj != null) Destroy(obj);
	}

	private int GetSizeHorizontalLine(int x, int y) { //Получение горизонтальных платформ по оси X и У

		// Counts consecutive ground cells to the right, recursing once per cell. It stops at the
		// first id without a G.
		var id = levelData.GetElementId(x, y); //Получаем id элемента
		if (IsConstainsGround(id)) { 
			return 1+GetSizeHorizontalLine(x+1, y);
		} else {
			return 0;
		}
	}

	private int GetSizeVerticalLine(int x, int y) { //Тоже для формирования границ карты
		var id = levelData.GetElementId(x, y);
		if (IsConstainsGround(id)) {
			return 1+GetSizeVerticalLine(x, y+1);
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Walks backwards from (x,y) to the first ground cell of the run, then forwards to count its
	/// length. For example, with ground at x 2..4 and x=3, the first loop stops at x=1 with size 2,
	/// so target_x is 2. After the decrement the size is 1, and the second loop reaches x=5 with
	/// size 3.
	/// </summary>
	private void GetPosAndSizeLine(int x, int y, int delta_x, int delta_y, out int target_x, out int target_y, out int target_size) {
		var cur_x = x;
		var cur_y = y;
		var size = 0; 
		string id;
		do {
			size++;
			cur_x-=delta_x; 
			cur_y-=delta_y; 
			id = levelData.GetElementId(cur_x, cur_y);
		} while (IsConstainsGround(id));
		target_x = cur_x+delta_x;
		target_y = cur_y+delta_y;
		cur_x = x;
		cur_y = y;
		// The start cell was counted by the first loop and will be counted again by the second, so
		// one is taken off. The start cell is counted even if it is not ground, which
		// RegenerateGroundColliders uses after a cell is cleared.
		size--;
		do {
			size++;
			cur_x+=delta_x; 
			cur_y+=delta_y; 
			id = levelData.GetElementId(cur_x, cur_y);
		} while (IsConstainsGround(id));
		target_size = size;
	}
	//Проверка элементов при расчётах (на какие грани накладывать "пограничные" пиксели)
	private bool IsConstainsGround(string id) {
		// This is a substring test, not a prefix test, so any id with a capital G anywhere counts
		// as ground.
		return id.Contains("G");
	}

	private void CreatePolygonHorizontal(int x, int y, int size_x, Transform parent_tr) {
		// The horizontal collider keeps the prefab's tag. SetParent keeps the world position, and
		// FixHorizontalLine then sets the real position and shape.
		var new_polygon = Object.Instantiate(prfGroundPolygon); //Физическое тело платформы
		new_polygon.name = "ground_line_"+x+"_"+y;
		new_polygon.transform.SetParent(parent_tr);
		FixHorizontalLine(x, y, size_x, new_polygon);
	}

	private void CreatePolygonVertical(int x, int y, int size_y, Transform parent_tr) {
		var new_polygon = Object.Instantiate(prfGroundPolygon);
		// Vertical colliders are untagged, so any check on the prefab's tag matches only
		// horizontal lines.
		new_polygon.tag = "Untagged";
		new_polygon.name = "ground_line_"+x+"_"+y+verticalPostfix;
		new_polygon.transform.SetParent(parent_tr);
		FixVerticalLine(x, y, size_y, new_polygon);
	}

	/// <summary>
	/// Centres the collider on the run and builds a four-point outline one cell tall. Each end
	/// reaches half a cell past the end cell's centre, unless ground sits above or below that end,
	/// which pulls that corner in to the centre. For example, with x=2 and size 3, the centre is
	/// 3.84 and the half width is 1.92. With ground above cell 2, the top-left point moves to
	/// -1.28.
	/// </summary>
	private void FixHorizontalLine(int x, int y, int size_x, GameObject obj = null) {
		var ground = obj;
		if (ground == null) {
			ground = GameObject.Find("ground_line_"+x+"_"+y);
			// When called without an object, a missing collider is silently skipped.
			if (ground == null) return;
		}
		var middle = (size_x-1)/2f;
		ground.transform.position = new Vector3((x+middle)*1.28f, -y*1.28f);
		var id_up_first = levelData.GetElementId(x, y-1);
		var id_up_last = levelData.GetElementId(x+size_x-1, y-1);
		var id_down_first = levelData.GetElementId(x, y+1);
		var id_down_last = levelData.GetElementId(x+size_x-1, y+1);
		var left_up = 0.5f;
		var right_up = 0.5f;
		var left_down = 0.5f;
		var right_down = 0.5f;
		if (IsConstainsGround(id_up_first)) left_up = 0;
		if (IsConstainsGround(id_up_last)) right_up = 0;
		if (IsConstainsGround(id_down_first)) left_down = 0;
		if (IsConstainsGround(id_down_last)) right_down = 0;
		var points = new Vector2[4];
		// The points are listed clockwise from the top-left, with the top edge at +0.64 and the
		// bottom at -0.64.
		points[0] = new Vector2(-(left_up+middle)*1.28f, 0.64f);
		points[1] = new Vector2((right_up+middle)*1.28f, 0.64f);
		points[2] = new Vector2((right_down+middle)*1.28f, -0.64f);
		points[3] = new Vector2(-(left_down+middle)*1.28f, -0.64f);
        ground.GetComponent<PolygonCollider2D>().points = points;
    }

    /// <summary>
    /// Mirrors FixHorizontalLine along the other axis. The run is centred vertically and the
    /// corners are inset where ground sits left or right of the first or last cell.
    /// </summary>
    private void FixVerticalLine(int x, int y, int size_y, GameObject obj = null) { //Обновление полигонального коллайдера
        var ground = obj;
        if (ground == null)
        {
            ground = GameObject.Find(groundColliderName + "_" + x + "_" + y+verticalPostfix);
            if (ground == null) return;
        }
        var middle = (size_y - 1) / 2f;
        ground.transform.position = new Vector3(x * 1.28f, -(y+middle) * 1.28f);
		var id_left_up = levelData.GetElementId(x-1, y);
		var id_right_up = levelData.GetElementId(x+1, y);
		var id_left_down = levelData.GetElementId(x-1, y+size_y-1);
		var id_right_down = levelData.GetElementId(x+1, y+size_y-1);
		var left_up = 0.5f;
		var right_up = 0.5f;
		var left_down = 0.5f;
		var right_down = 0.5f;
		if (IsConstainsGround(id_left_up)) left_up = 0;
		if (IsConstainsGround(id_right_up)) right_up = 0;
		if (IsConstainsGround(id_left_down)) left_down = 0;
		if (IsConstainsGround(id_right_down)) right_down = 0;
		var points = new Vector2[4];
		points[0] = new Vector2(-0.64f, (left_up+middle)*1.28f);
		points[1] = new Vector2(0.64f, (right_up+middle)*1.28f);
		points[2] = new Vector2(0.64f, -(right_down+middle)*1.28f);
		points[3] = new Vector2(-0.64f, -(left_down+middle)*1.28f);
        ground.GetComponent<PolygonCollider2D>().points = points;
    }
	public int ThrowItems(bool only_part=false, bool items_stuck=false) {
		// The sign of the player's x scale gives the facing direction, which mirrors the dropped
		// feet item.
		float dir = objPlayer.transform.localScale.x;

		// The allowed flags come from the PlayerController on gameController and say which parts
		// and which item the player holds.
		var allowed = gameController.GetComponent<PlayerController>().GetAllowed();
		var count = 0;
		var createItem = true;
		// With only_part and feet held, only the feet item is dropped. The feet branch ignores
		// createItem, so the result is 1.
		if (only_part && allowed.Foots) createItem = false;

		// The swamp hint is marked done for feet if held, otherwise for trunk.
		if (allowed.Foots) pnlHint.Done("HINT_STUCK_SWAMP_1",null,null,true);
		else if (allowed.Trunk) pnlHint.Done("HINT_STUCK_SWAMP_2",null,null,true);

		if (allowed.Trunk && createItem) {
			var newItem = CloneInventary(1);
			if (items_stuck) ItemStuck(newItem);
			count++;
		}
		if (allowed.Hands && createItem) {
			var newItem = CloneInventary(2);
			if (items_stuck) ItemStuck(newItem);
			else newItem.transform.position = new Vector3(newItem.transform.position.x+0.2f, newItem.transform.position.y, newItem.transform.position.z);
			count++;
		}
		if (allowed.Foots) {
			var newItem = CloneInventary(3);
			// The feet item's x scale is multiplied by -dir so that it faces according to the
			// player's direction.
			newItem.transform.localScale = new Vector3(newItem.transform.localScale.x*-dir, newItem.transform.localScale.y, newItem.transform.localScale.z);
			if (items_stuck) ItemStuck(newItem);
			else newItem.transform.position = new Vector3(newItem.transform.position.x-0.2f, newItem.transform.position.y, newItem.transform.position.z);
			count++;
		}
		// Any nonzero item id is counted. CloneInventary only builds ids 1 to 5 and returns null
		// otherwise, hence the null check before ItemStuck.
		if (allowed.Item != 0 && createItem) {
			var newItem = CloneInventary(allowed.Item);
			if (items_stuck && newItem != null) ItemStuck(newItem); 
			count++;
		}
		// One sound per call, picked by whether the items got stuck.
		if (count > 0) {
			AudioSource audioDestroy;
			if (items_stuck) audioDestroy = GameObject.Find("aud_destroy_2").GetComponent<AudioSource>();
			else audioDestroy = GameObject.Find("aud_fell_down").GetComponent<AudioSource>();
			audioDestroy.Play();
		}
		return count;
	}

	//Клонирование Инвенторя
	public GameObject CloneInventary(int number_item) {
		// Spawns at the player's position with per-item offsets. Names take the form
		// element_W_H_n, where W and H are the grid size; since grid names only use indices below
		// W, these names cannot clash with cell names.
		var pos_x = objPlayer.transform.position.x;
		var pos_y = objPlayer.transform.position.y;
		var dir = objPlayer.transform.localScale.x; /// объект игрока указывается сторона в которую смотрит игрок
		var postfix = "_"+levelData.GetWidth()+"_"+levelData.GetHeight()+"_";
		GameObject new_item=null;
		if (number_item == 1) { 
			new_item = CloneElement(postfix+numberElementsExtra, prfItem1, pos_x, pos_y, 0, -0.4f);
			modelChangeSkin.SetSprBody(new_item);
		} else if (number_item == 2) {
			new_item = CloneElement(postfix+numberElementsExtra, prfItem2, pos_x, pos_y, 0, 0.05f);
			modelChangeSkin.SetSprHands(new_item);
		} else if (number_item == 3) {
			new_item = CloneElement(postfix+numberElementsExtra, prfItem3, pos_x, pos_y, 0.08f*dir, -1f);
			modelChangeSkin.SetSprFoots(new_item);
		} else if (number_item == 4) {
			new_item = CloneElement(postfix+numberElementsExtra, prfItem4, pos_x, pos_y, -0.3f*dir, 0);
			// Items 4 and 5 are pushed upward with a force of 600 when spawned.
			ElementForce(new_item, 0, 600);
		} else if (number_item == 5) {
			new_item = CloneElement(postfix+numberElementsExtra, prfItem5, pos_x, pos_y, -0.3f*dir, 0);
			ElementForce(new_item, 0, 600);
		}
		// The counter rises even when number_item matches no item.
		numberElementsExtra++;
		return new_item;
	}

	public void ItemStuck(GameObject item) {
		// Removes the item's particle children and pickup tag, makes it very heavy and turns off
		// both colliders. It then attaches the stuck overlay as a child.
		var spred = item.GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in spred) {
			Object.Destroy(particle.gameObject);
		}
		item.tag = "Untagged";
		item.GetComponent<Rigidbody2D>().mass = 1000; //увеличиваем его массу, чтобы че нельзя было тянуть дальше стены
		var item_in_clone = item.transform;
		item.GetComponent<BoxCollider2D>().enabled = false; //Эти компоненты больше не нужны, так что мы их отрубаем
		item.GetComponent<PolygonCollider2D>().enabled = false;
		var new_stuck = Object.Instantiate(prfGround8Stuck);

		// The position is set before parenting with worldPositionStays false, so these values
		// become the overlay's local position.
		new_stuck.transform.position = new Vector3(0, 0.3f, item_in_clone.position.z - 0.5f);
		new_stuck.transform.SetParent(item_in_clone, false);
	}

	public int GetPlayerMaxLevel() {
		return levelData.playerMaxLevel;
	}

	private void ElementForce(GameObject item, float force_x, float force_y) {
		// Uses AddForce's default force mode.
		item.GetComponent<Rigidbody2D>().AddForce(new Vector2(force_x, force_y)); //Применение физики к элементу
	}

	public void SetActivePlayerTrain(bool active) { //Анимация "залетания" игрока в уровень, анимация поезда на старте
		fxPlayerTrain.SetActive(active);
	}

    /// <summary>
    /// Scene changes go through the loading scene. sceneLoad is left on the global object to say
    /// where to go next.
    /// </summary>
    public void RestartLevel() {
		objGlobal.sceneLoad = "level";
		SceneManager.LoadScene("loading");
	}

    public void LoadMenu() //Если игрок нажал на кнопку выхода в меню
	{
        objGlobal.sceneLoad = "menu";
        // Returning to the menu also resets unlockLevel to 0.
        objGlobal.unlockLevel = 0;
        SceneManager.LoadScene("loading");
    }

	public void LoadNextLevel() {
        // Uses the same menu target as LoadMenu but leaves unlockLevel unchanged.
        objGlobal.sceneLoad = "menu";
		SceneManager.LoadScene("loading");
    }

	public int GoldkeyAdd(int count, float delay = 0.5f, UnityEngine.UI.Text alienCounter = null) {
		// The gold key model's count is changed and the panel animates the same delta, with an
		// optional external counter. The model's returned value is passed back.
		int resultGoldkeys = modelGoldkey.ChangeCount(count);
		pnlGoldKey.UpdateCountAnimated(count, alienCounter, 0.3f, delay);
		return resultGoldkeys;
	}

	public string TimeFormat(int time) { //Форматирует время в виде минуты:секунды
		// For example, 125 gives "2:05" and 600 gives "10:00". Seconds below 10 get a leading
		// zero, while minutes are left unpadded.
		var min = time/60;
		var sec = time%60;
		var sec_str = sec.ToString();
		if (sec < 10) sec_str = "0"+sec_str;
		return (min+":"+sec_str);
	}
	public void SetObjTutorial(GameObject parent) {
		// Only the first sprTutorialList.Count banners are filled. Later banners keep their prefab
		// look and do not advance tutCount.
		if(tutCount < sprTutorialList.Count) {
			var element = parent.transform.Find("second_banner_icon").gameObject;
			element.GetComponent<SpriteRenderer>().sprite = sprTutorialList[tutCount];
			var txt = parent.transform.Find("txt_second_banner").gameObject.GetComponent<UnityEngine.UI.Text>();
			// The text is moved onto the in-game canvas, out of the banner.
			txt.gameObject.transform.SetParent(GameObject.Find("obj_canvas_ingame").transform);
			// Index 0 shows the left and right keys, index 1 the jump key, and indexes 2 to 6 the
			// use key. Any higher index destroys the text.
			switch (tutCount) {
				case 0:
					txt.text = inputController.GetBtn("Left")+"\n"+inputController.GetBtn("Right");
					break;	
				case 1:
					txt.text = inputController.GetBtn("Jump").ToString();
					break;	
				case 2:
					txt.text = inputController.GetBtn("Use").ToString();
					break;	
				case 3:
					txt.text = inputController.GetBtn("Use").ToString();
					break;
				case 4:
					txt.text = inputController.GetBtn("Use").ToString();
					break;
				case 5:
					txt.text = inputController.GetBtn("Use").ToString();
					break;
				case 6:
					txt.text = inputController.GetBtn("Use").ToString();
					break;
				default:
					Object.Destroy(txt.gameObject);
					break;
			}
			tutCount++;
		}
	}
	public void SetObjBannerArt(GameObject parent) { 
		var element = parent.transform.Find("second_banner_icon").gameObject;
		// The integer Range excludes its upper bound, so every sprite in the list can be chosen.
		var rndNum = Random.Range(0,sprBannerArtList.Count);
		element.GetComponent<SpriteRenderer>().sprite = sprBannerArtList[rndNum];
	}

	public void QuestChangeProgress(string category) {
		// Adds 1 to the category with -1 as the level argument. The overloads below vary only the
		// count or the level passed.
		modelQuest.TryChangeProgress(category, -1, 1);
	}

	public void QuestChangeProgress(string category, int count) {
		modelQuest.TryChangeProgress(category, -1, count);
	}

	public void QuestChangeProgressWithLevel(string category, int level) {
		modelQuest.TryChangeProgress(category, level, 1);
	}
}
