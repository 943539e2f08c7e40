/*
 * Keeps the player's skin and effect choices and applies them to sprites. Start reads per-skin
 * prices from the skins_params logic section of the LevelXmlParser on obj_global, then calls
 * LoadSave, which rebuilds the unlock flags and restores the saved skin name and effect index.
 * SetCurrentSkin points currentSprList at one of the public sprite lists, and SetSprPlayer with
 * its helpers copies sprites from that list onto named SpriteRenderers by fixed index. The Save
 * methods write changes back through the same parser, separately from the Set methods that change
 * what is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChangeSkin : MonoBehaviour {

    /// <summary>
    /// Returned as is by GetAllSkinsName; every name here except default has its own case in
    /// SetCurrentSkin, and default reaches allSprDefault through the switch's default branch.
    /// </summary>
    private string[] allSkinsName = new string [] {"default","avatar", "bomberman", "captain_america", "deadpool", "dr_manhattan", "flash", "gordon_freeman",
        "greenlantern", "ironman", "marty", "megaman", "metroid", "naruto", "predator", "rafael", "reptile", "robocop", "rocky", "ruy", "sailormoon", "scorpion",
        "spok", "stormtrooper", "subzero", "terminator", "tommy_versetti", "tracer", "walter_white", "witcher", "suit", "papyrus" };

    /// <summary>
    /// Sizes both allUnlock and allUnlockFx in LoadSave, so fxCount must not be larger than it.
    /// </summary>
    public int skinsCount;
    /// <summary>
    /// Indexed directly by SetImageIcon.
    /// </summary>
    public List<Sprite> allReviewIcons; 
    /// <summary>
    /// Each sprite list is read by fixed index in the SetSpr methods, so it needs indexes 0 to 11;
    /// the metroid and tracer lists are also read at 12.
    /// </summary>
    public List<Sprite> allSprDefault;
    public List<Sprite> allSprDeadPool;
    public List<Sprite> allSprAvatar;
    public List<Sprite> allSprBomberman;
    public List<Sprite> allSprCaptainAmerica;
    public List<Sprite> allSprDrManhattan;
    public List<Sprite> allSprFlash;
    public List<Sprite> allSprGordonFreeman;
    public List<Sprite> allSprGreenlantern;
    public List<Sprite> allSprIronman;
    public List<Sprite> allSprMarty;
    public List<Sprite> allSprMegaman;
    public List<Sprite> allSprMetroid;
    public List<Sprite> allSprNaruto;
    public List<Sprite> allSprPredator;
    public List<Sprite> allSprRafael;
    public List<Sprite> allSprReptile;
    public List<Sprite> allSprRobocop;
    public List<Sprite> allSprRocky;
    public List<Sprite> allSprRuy;
    public List<Sprite> allSprSailormoon;
    public List<Sprite> allSprScorpion;
    public List<Sprite> allSprSpok;
    public List<Sprite> allSprStormtrooper;
    public List<Sprite> allSprSubzero;
    public List<Sprite> allSprTerminator;
    public List<Sprite> allSprTommyVersetti;
    public List<Sprite> allSprTracer;
    public List<Sprite> allSprWalterWhite;
    public List<Sprite> allSprWitcher;
    public List<Sprite> allSprSuit;
    public List<Sprite> allSprPapyrus;
    public int fxCount;
    /// <summary>
    /// Its mainTexture is replaced by SetFX with an entry of allTexturesFx.
    /// </summary>
    public Material matFx;
    public List<Texture> allTexturesFx;

    /// <summary>
    /// Refers to one of the public lists, not a copy; set to allSprDefault in Start before the save
    /// is read.
    /// </summary>
    private List<Sprite> currentSprList;
    private int currentFxIndex;
    private string currentSkinName = "default";
    private LevelXmlParser levelData;
    /// <summary>
    /// Price arrays are filled from keys skin_1, skin_2 and so on, so key skin_1 lands at index 0;
    /// the unlock arrays follow the same offset with skin_unlock_N keys.
    /// </summary>
    private int[] allPrice;
    private bool[] allUnlock;
    private int[] allPriceFx;
    private bool[] allUnlockFx;
    
    // Use this for initialization
    void Start() {
        currentSprList = allSprDefault;

        levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
        var couple = levelData.GetCoupleFromLogic("skins_params");
        // Both price arrays are sized by the section's entry count, not skinsCount, and a skin_N
        // key absent from the section leaves that price at 0.
        allPrice = new int[couple.Count];
        allPriceFx = new int[couple.Count];
        string value = string.Empty;

        for (int i = 0; i < couple.Count; i++) {
            if (couple.TryGetValue("skin_" + (i + 1), out value)) {
                // Removing spaces first lets "price = 100, price_fx = 50" split into the pairs
                // price=100 and price_fx=50, which set allPrice[i] to 100 and allPriceFx[i] to 50.
                value = value.Replace(" ", string.Empty);
                string[] arr = value.Split(new char[] { ',' });
                for (int j = 0; j < arr.Length; j++) {
                    string[] val = arr[j].Split(new char[] { '=' });
                    // Keys other than price and price_fx are ignored; a pair without '=' or a
                    // value that is not an integer throws here.
                    switch (val[0]) {
                        case "price":
                            allPrice[i] = int.Parse(val[1]);
                            break;
                        case "price_fx":
                            allPriceFx[i] = int.Parse(val[1]);
                            break;
                    }
                }
            }
        }
        LoadSave();
	}
	
    /// <summary>
    /// Can run more than once; it allocates fresh unlock arrays each time, so arrays handed out
    /// earlier by the getters stop reflecting the current flags.
    /// </summary>
    public void LoadSave() {
        var value = string.Empty;
        // Missing keys leave a flag false, and bool.Parse accepts the True text that SaveUnlock
        // and SaveUnlockFx write.
        var couple = levelData.GetCoupleFromSave("skins_progress");
        var coupleFx = levelData.GetCoupleFromSave("skins_progress_fx");
        allUnlock = new bool[skinsCount];
        allUnlockFx = new bool[skinsCount];


        for (int i = 0; i < skinsCount; i++) {
            if (couple.TryGetValue("skin_unlock_" + (i + 1), out value)) {
                allUnlock[i] = bool.Parse(value);
            }
        }

        for (int i = 0; i < fxCount; i++) {
            if (coupleFx.TryGetValue("skin_unlock_" + (i + 1), out value)) {
                allUnlockFx[i] = bool.Parse(value);
            }
        }

        // The first skin and first effect are forced unlocked whatever the save holds.
        allUnlock[0] = true;// default
        allUnlockFx[0] = true;// default

        //Get Skin
        currentSkinName = levelData.GetValueFromSave("player_info", "current_skin_name");
        // An empty saved name falls back to default; a name with no case in SetCurrentSkin also
        // shows allSprDefault but stays stored in currentSkinName.
        if (currentSkinName == string.Empty) {
            currentSkinName = "default";
        }
        SetCurrentSkin(currentSkinName);

        //Get Fx
        value = levelData.GetValueFromSave("player_info", "current_fx_index");
        // Empty means no effect saved yet; a saved number must be a valid allTexturesFx index or
        // SetFX throws.
        if (value == string.Empty) {
            currentFxIndex = 0;
        }
        else {
            currentFxIndex = int.Parse(value);
        }
        SetFX(currentFxIndex);
    }

    /// <summary>
    /// Only repoints currentSprList and records the name; sprites change once a SetSpr method runs
    /// on the player object, and the choice persists only through SaveCurSkinName.
    /// </summary>
    public void SetCurrentSkin(string name) {
        currentSkinName = name;
        switch (name) {
            case ("avatar"):
                currentSprList = allSprAvatar;
                break;
            case ("bomberman"):
                currentSprList = allSprBomberman;
                break;
            case ("captain_america"):
                currentSprList = allSprCaptainAmerica;
                break;
            case ("deadpool"):
                currentSprList = allSprDeadPool;
                break;
            case ("dr_manhattan"):
                currentSprList = allSprDrManhattan;
                break;
            case ("flash"):
                currentSprList = allSprFlash;
                break;
            case ("gordon_freeman"):
                currentSprList = allSprGordonFreeman;
                break;
            case ("greenlantern"):
                currentSprList = allSprGreenlantern;
                break;
            case ("ironman"):
                currentSprList = allSprIronman;
                break;
            case ("marty"):
                currentSprList = allSprMarty;
                break;
            case ("megaman"):
                currentSprList = allSprMegaman;
                break;
            case ("metroid"):
                currentSprList = allSprMetroid;
                break;
            case ("naruto"):
                currentSprList = allSprNaruto;
                break;
            case ("predator"):
                currentSprList = allSprPredator;
                break;
            case ("rafael"):
                currentSprList = allSprRafael;
                break;
            case ("reptile"):
                currentSprList = allSprReptile;
                break;
            case ("robocop"):
                currentSprList = allSprRobocop;
                break;
            case ("rocky"):
                currentSprList = allSprRocky;
                break;
            case ("ruy"):
                currentSprList = allSprRuy;
                break;
            case ("sailormoon"):
                currentSprList = allSprSailormoon;
                break;
            case ("scorpion"):
                currentSprList = allSprScorpion;
                break;
            case ("spok"):
                currentSprList = allSprSpok;
                break;
            case ("stormtrooper"):
                currentSprList = allSprStormtrooper;
                break;
            case ("subzero"):
                currentSprList = allSprSubzero;
                break;
            case ("terminator"):
                currentSprList = allSprTerminator;
                break;
            case ("tommy_versetti"):
                currentSprList = allSprTommyVersetti;
                break;
            case ("tracer"):
                currentSprList = allSprTracer;
                break;
            case ("walter_white"):
                currentSprList = allSprWalterWhite;
                break;
            case ("witcher"):
                currentSprList = allSprWitcher;
                break;
            case ("suit"):
                currentSprList = allSprSuit;
                break;
            case ("papyrus"):
                currentSprList = allSprPapyrus;
                break;
            // Reached by default and by any unrecognised name.
            default:
                currentSprList = allSprDefault;
                break;
        }
        return;
    }

    /// <summary>
    /// Applies at once to the material and remembers the index; persisting is done by
    /// SaveCurFxNumber.
    /// </summary>
    public void SetFX(int index) {
        matFx.mainTexture = allTexturesFx[index];
        currentFxIndex = index;
    }
    //----------------------------- Save Values ---------------
    public void SaveUnlock(int index) {
        allUnlock[index] = true;
        levelData.UpdateValueSave("skin_unlock_" + (index + 1), "skins_progress", true.ToString());
    }

    public void SaveUnlockFx(int index) {
        allUnlockFx[index] = true;
        levelData.UpdateValueSave("skin_unlock_" + (index + 1), "skins_progress_fx", true.ToString());
    }

    /// <summary>
    /// Writes only to the save; call SetCurrentSkin as well for the skin to show now.
    /// </summary>
    public void SaveCurSkinName(string name) {
        levelData.UpdateValueSave("player_info", "current_skin_name", name);
    }

    public void SaveCurFxNumber(int index) {
        levelData.UpdateValueSave("player_info", "current_fx_index", index.ToString());
    }

    public string GetCurSkinName() {
        return currentSkinName;
    }

    public int GetCurFxIndex() {
        return currentFxIndex;
    }

    public int GetPrice(int index) {
        return allPrice[index];
    }
    public int GetPriceFx(int index) {
        return allPriceFx[index];
    }

    /// <summary>
    /// Returns the live array, so a caller writing into it changes this object's flags without
    /// saving.
    /// </summary>
    public bool[] GetAllUnlocked() {
        return allUnlock;
    }

    public bool[] GetAllUnlockedFx() {
        return allUnlockFx;
    }

    public List<Texture> GetFxList() {
        return allTexturesFx;
    }

    public string[] GetAllSkinsName() {
        return allSkinsName;
    }

    /// <summary>
    /// Walks every SpriteRenderer under root, inactive ones included, and picks a sprite by
    /// GameObject name; unlisted names keep their sprite. Both hands use index 4 for the _2 segment
    /// and 5 for _3, except the metroid hand_1_3, which takes 12.
    /// </summary>
    public void SetSprHands(GameObject root) {
        SpriteRenderer[] parts = root.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < parts.Length; i++) {
            switch (parts[i].gameObject.name) {
                case ("hand_1_2"):
                    parts[i].sprite = currentSprList[4];
                    break;
                case ("hand_1_3"):
                    if (currentSkinName == "metroid") {
                        parts[i].sprite = currentSprList[12];
                    }
                    else {
                        parts[i].sprite = currentSprList[5];
                    }
                    break;
                case ("hand_1_4"):
                    parts[i].sprite = currentSprList[1];
                    break;
                case ("hand_2_2"):
                    parts[i].sprite = currentSprList[4];
                    break;
                case ("hand_2_3"):
                    parts[i].sprite = currentSprList[5];
                    break;
                case ("hand_2"):
                    parts[i].sprite = currentSprList[0];
                    break;
            }
        }
    }

    /// <summary>
    /// Same matching by name as SetSprHands: segments _1 and _2 take 2 and 3, foot_1_3 takes 10 and
    /// foot_2_3 takes 9, and tracer's foot_2_1 takes 12 in place of 2.
    /// </summary>
    public void SetSprFoots(GameObject root) {
        SpriteRenderer[] parts = root.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < parts.Length; i++) {
            switch (parts[i].gameObject.name) {
                case ("foot_1_1"):
                    parts[i].sprite = currentSprList[2];
                    break;
                case ("foot_1_2"):
                    parts[i].sprite = currentSprList[3];
                    break;
                case ("foot_1_3"):
                    parts[i].sprite = currentSprList[10];
                    break;
                case ("foot_2_1"):
                    if (currentSkinName == "tracer") {
                        parts[i].sprite = currentSprList[12];
                    }
                    else {
                        parts[i].sprite = currentSprList[2];
                    }
                    break;
                case ("foot_2_2"):
                    parts[i].sprite = currentSprList[3];
                    break;
                case ("foot_2_3"):
                    parts[i].sprite = currentSprList[9];
                    break;
            }
        }
    }

    /// <summary>
    /// body_1, body_2 and body_3 take indexes 7, 11 and 6 of the current list.
    /// </summary>
    public void SetSprBody(GameObject root) {
        SpriteRenderer[] parts = root.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < parts.Length; i++) {
            switch (parts[i].gameObject.name) {
                case ("body_1"):
                    parts[i].sprite = currentSprList[7];
                    break;
                case ("body_2"):
                    parts[i].sprite = currentSprList[11];
                    break;
                case ("body_3"):
                    parts[i].sprite = currentSprList[6];
                    break;
            }
        }
    }

    /// <summary>
    /// Applies the whole current skin to a player root: the head gets index 8, then the hands,
    /// foots and bodys groups under ribs go through the helpers; each path used here must exist
    /// under root or the lookup fails.
    /// </summary>
    public void SetSprPlayer(GameObject root) {
        SpriteRenderer head = root.transform.Find("player_center/skull/head").GetComponent<SpriteRenderer>();
        head.sprite = currentSprList[8];

        GameObject hands = root.transform.Find("player_center/spine/ribs/hands").gameObject;
        GameObject foots = root.transform.Find("player_center/spine/ribs/foots").gameObject;
        GameObject bodys = root.transform.Find("player_center/spine/ribs/bodys").gameObject;

        SetSprHands(hands);
        SetSprFoots(foots);
        SetSprBody(bodys);
    }

    /// <summary>
    /// SetNativeSize resizes the Image to each icon's own pixel size after the swap.
    /// </summary>
    public void SetImageIcon(int index, GameObject root) {
        Image img = root.GetComponent<Image>();
        img.sprite = allReviewIcons[index];
        img.SetNativeSize();
    }
}
