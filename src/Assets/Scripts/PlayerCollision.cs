/*
 * Turns the player's trigger and collision contacts into outcomes by tag: death, scattering of
 * carried items, level win, key or collectible pickup, respawn checkpoint or swamp sticking.
 * Static lists shared by all instances hold the items the player currently overlaps and up to ten
 * recent respawn places, newest first. MeetDeath freezes the player and switches off its collider,
 * center and ground-check objects, and ContinueLevel turns them back on at the newest respawn
 * place.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerCollision : MonoBehaviour {
    /// <summary>
    /// Cap on respawnPlaces; RespawnObjAdd drops the oldest entry once the list grows past it.
    /// </summary>
    const int maxCountRespawnPlaces = 10;

    public GameObject objPlayer;
    public GameObject PrfFxPortalWin;
    public GameObject PrfFxGetkey;
    public GameObject PrfFxRespown;

    // List of collision items
    private static List<ItemsCollision> itemsCollision = new List<ItemsCollision>();

    // Global objects
    private GameController gameController;
    private PlayerController playerController;

    private DialogWin dlgWin;
    private DialogFail dlgFail;
    private DialogCharacter dlgCharacter;
    private PanelHint pnlHint;

    private ModelCollection modelCollection;
    private ModelSteam modelSteam;

    // Player logic objects
    private GameObject objPlayerCenter;
    private GameObject objPlayerAllColliders;
    private GameObject objPlayerAllCheckGround;

    // Special objects
    private AudioSource soundFx;

    // Colliders ignore counter
    private static int notDispersalCounter = 0;

    // List of respawn places
    private static List<GameObject> respawnPlaces = new List<GameObject>();

    // Speed Y of player
    private float speedYPlayer;

    // Use this for initialization
    void Start () {
        gameController = GameObject.Find("obj_common").GetComponent<GameController>();
        playerController = GameObject.Find("obj_common").GetComponent<PlayerController>();

        dlgWin = GameObject.Find("dlg_win").GetComponent<DialogWin>();
        dlgFail = GameObject.Find("dlg_fail").GetComponent<DialogFail>();
        dlgCharacter = GameObject.Find("dlg_character").GetComponent<DialogCharacter>();

        pnlHint = GameObject.Find("int_panel_hint").GetComponent<PanelHint>();

        modelCollection = GameObject.Find("model_collection").GetComponent<ModelCollection>();

        objPlayerCenter = GameObject.Find("player_center");
        objPlayerAllColliders = GameObject.Find("player_colliders");
        objPlayerAllCheckGround = GameObject.Find("player_check_ground");

        soundFx = GameObject.Find("aud_get_key").GetComponent<AudioSource>();

        GameObject obj_model_steam = GameObject.Find("model_steam");
        if(obj_model_steam != null)
        {
            if(obj_model_steam.GetComponent<ModelSteam>())
            {
                modelSteam = obj_model_steam.GetComponent<ModelSteam>();
            }
        }

        // Add start place
        respawnPlaces.RemoveAll(place => place == null);
        respawnPlaces.Add(gameController.GetStartPlace());

    }


    private void LateUpdate()
    {
        // Sampled every frame after physics, so the collision handler judges the speed of the last
        // frame before contact.
        speedYPlayer = objPlayer.GetComponent<Rigidbody2D>().velocity.y;
    }


    void OnTriggerEnter2D(Collider2D col)
    {
        string tag = col.gameObject.tag;
        
        switch (tag)
        {
            case "NotDispersal":
                notDispersalCounter++;
                break;
            case "Die":
                MeetDeath();

                gameController.QuestChangeProgress("die_lava");

                if (modelSteam != null)
                {
                    modelSteam.OnStateAchievementsChange("m_isFirstDiedLava");
                }
                
                break;
            case "DieOnlyPlayer":
                MeetDeath();

                gameController.QuestChangeProgress("catch_swamp_drop");

                break;
            case "EndLevel":
                GameObject portalWinInstance = Instantiate(PrfFxPortalWin, objPlayer.transform.position, objPlayer.transform.rotation);
                // The win effect is removed after 1 s; the player object is switched off while the
                // win dialog shows.
                Destroy(portalWinInstance, 1.0f);
                dlgWin.Show();
                objPlayer.SetActive(false);
                break;
            case "Scatter":
                MeetHazard();

                // The Scatter trigger sits two levels below the thorn object; that grandparent is
                // passed as target, so Done completes only a throw hint registered for this thorn
                // or with no target.
                GameObject thornCollider = col.gameObject.transform.parent.gameObject;

                thornCollider = thornCollider.transform.parent.gameObject;

                pnlHint.Done("HINT_THROW_ITEMS_2", null, thornCollider);

                gameController.QuestChangeProgress("fall_thorns");
                break;
            case "Goldkey":
                gameController.GoldkeyAdd(1);
                GameObject effectGet = Instantiate(PrfFxGetkey, col.gameObject.transform.position, col.gameObject.transform.rotation);
                playerController.UpdateActiveGroundObj();
                Destroy(col.gameObject);
                Destroy(effectGet, 0.5f);

                if (modelSteam != null)
                {
                    modelSteam.OnStateAchievementsChange("m_nFoundKey");
                }

                break;
            case "Collection":
                gameController.SaveRemovedElement(col.name);
                modelCollection.TakeItem(gameController.currentLevel);
                GameObject effectCollection = Instantiate(PrfFxGetkey, col.gameObject.transform.position, col.gameObject.transform.rotation);
                soundFx.Play();
                Destroy(col.gameObject);
                Destroy(effectCollection, 0.5f);
                break;
            case "Almanac":
                gameController.SaveRemovedElement(col.name);

                GameObject effectAlmanac = Instantiate(PrfFxGetkey, col.gameObject.transform.position, col.gameObject.transform.rotation);
                Destroy(col.gameObject);
                Destroy(effectAlmanac, 0.5f);

                List<CharacterData> character = new List<CharacterData>();

                character.Add(new CharacterData(2, "ghost_almanac_1"));
                character.Add(new CharacterData(2, "ghost_almanac_2"));
                character.Add(new CharacterData(2, "ghost_almanac_3"));

                dlgCharacter.Show(character);
                soundFx.Play();
                break;
            case "SpawnPlace":
                RespawnObjAdd(col.gameObject);
                break;
            case "Viscous":
                // ThrowItems' result decides the outcome: 0 means the player dies stuck, any other
                // value becomes the quest progress amount.
                int result = gameController.ThrowItems(true, true);

                playerController.PripertyOnePartRemove(-1);
                playerController.InterfaceUpdateButton();

                if(result == 0)
                {
                    MeetDeath();
                    gameController.QuestChangeProgress("skull_stuck_swamp");
                }
                else
                {
                    gameController.QuestChangeProgress("part_body_stuck_swamp", result);
                }

                if (modelSteam != null)
                {
                    modelSteam.OnStateAchievementsChange("m_isFirstJumpSwamp");
                }

                break;
            default:
                // Item collision
                if (tag.Contains("Item")) {
                    AddItemCollisionToList (col.gameObject.name, col.gameObject.tag);
                    playerController.InterfaceUpdateButton ();
                }
                break;
        }

    }


    void OnTriggerExit2D(Collider2D col)
    {
        switch (col.gameObject.tag)
        {
            case "NotDispersal":
                notDispersalCounter--;
                break;
            default:
                // Item collision
                if (col.gameObject.tag.Contains("Item")) {
                    RemoveItemCollisionToList (col.gameObject.name);
                    playerController.InterfaceUpdateButton ();
                }
                break;
        }

    }

    // Check falling not dispersal
    void OnCollisionEnter2D(Collision2D col)
    {
        // Scatter on a hard landing needs a downward speed of 25 or more, no NotDispersal zone
        // overlapped, and a ground, Box1 or item hit; -30 on ground scatters, -20 does not.
        if (speedYPlayer <= -25)
        {
            if (notDispersalCounter == 0)
            {
                if (col.gameObject.tag == "GroundCollider" || col.gameObject.tag == "Box1" || col.gameObject.tag.Contains("Item"))
                {
                    MeetHazard();

                    gameController.QuestChangeProgress("fall_break_down");

                    if (modelSteam != null)
                    {
                        modelSteam.OnStateAchievementsChange("m_isFirstScattered");
                    }
                }
            }
        }
    }

    public GameObject GetRespawnObj() {
        // With no places stored, falls back to the controller's start place.
        if (respawnPlaces.Count == 0)
        {
            return gameController.GetStartPlace();
        }
        else
        {
            return respawnPlaces[0];
        }
    }


    public void RespawnObjDelete(GameObject obj) {
        if (respawnPlaces.Contains(obj))
        {
            respawnPlaces.Remove(obj);
        }
    }


    private void RespawnObjAdd(GameObject obj) {
        // Touching a known place moves it to the front instead of adding it twice: with A,B,C
        // stored, touching C gives C,A,B.
        if (respawnPlaces.Contains(obj))
        {
            respawnPlaces.Remove(obj);
        }

        respawnPlaces.Insert(0, obj);

        // One removal per call is enough, since each call adds at most one place.
        if (respawnPlaces.Count > maxCountRespawnPlaces)
        {
            respawnPlaces.RemoveAt(respawnPlaces.Count - 1);
        }
    }


    private void MeetHazard()
    {
        // Shared outcome of thorns and hard landings: items are thrown, player properties reset
        // and buttons refreshed.
        gameController.ThrowItems();
        playerController.PripertyReset();
        playerController.InterfaceUpdateButton();
    }


    public void MeetDeath()
    {
        dlgFail.Show();
        // A kinematic body with zero velocity holds the player still while the fail dialog shows;
        // ContinueLevel turns kinematic off again.
        objPlayer.GetComponent<Rigidbody2D>().isKinematic = true;
        objPlayer.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        objPlayerCenter.SetActive(false);
        objPlayerAllColliders.SetActive(false);

        playerController.UpdateActiveGroundObj();

        objPlayerAllCheckGround.SetActive(false);
    }


    public bool ContinueLevel()
    {
        GameObject obj_respawn = GetRespawnObj();

        if (obj_respawn != null)
        {
            // back player to life
            objPlayer.GetComponent<Rigidbody2D>().isKinematic = false;

            Vector3 position_temp = obj_respawn.transform.position;

            // The train is hidden during the move and shown again once the player stands at the
            // new place.
            gameController.SetActivePlayerTrain(false);

            float offset_y = 0.0f;

            // With feet allowed the player is placed 0.8 higher, so a place at y 3 gives y 3.8; z
            // stays the player's own.
            if (playerController.GetAllowed().Foots)
            {
                offset_y = 0.8f;
            }

            objPlayer.transform.position = new Vector3(position_temp.x, position_temp.y + offset_y, objPlayer.transform.position.z);

            // clear dispersal counter
            ClearDispersalCounter();

            objPlayerCenter.SetActive(true);
            objPlayerAllColliders.SetActive(true);
            objPlayerAllCheckGround.SetActive(true);

            // Show train for spawn place
            gameController.SetActivePlayerTrain(true);

            GameObject effectRespawn = Instantiate(PrfFxRespown, objPlayer.transform.position, objPlayer.transform.rotation);
            Destroy(effectRespawn, 1.5f);

            return true;
        }
        // False when GetRespawnObj yields null, which leaves the player frozen.
        return false;
    }
  
    public static void ClearDispersalCounter() {
        notDispersalCounter = 0;
    }


    /// <summary>
    /// Returns the static list itself, not a copy, so callers see later changes.
    /// </summary>
    public static List<ItemsCollision> GetCollisionList() {
        return itemsCollision;
    }


    private void AddItemCollisionToList(string name, string tag) {
        // Players collision list modification

        // Check for dublicaton
        bool name_is_found = false;

        // Name search keeps one entry per object name, so entering the same item twice does not
        // add it twice.
        for (int i = 0; i < itemsCollision.Count; i++)
        {
            if (itemsCollision[i].Name == name)
            {
                name_is_found = true;
                break;
            }
        }

        // Player collision list modification
        if (!name_is_found)
        {
            var itemCollision = new ItemsCollision();

            itemCollision.Name = name;
            itemCollision.Tag = tag;

            itemsCollision.Add(itemCollision);
        }
    }


    // Find item by tag in collision list
    public bool FindItemCollisionByTag(string tag) {
        // True if any overlapped item has exactly this tag.
        for (int i = 0; i < itemsCollision.Count; i++) {
            if (itemsCollision[i].Tag == tag) {
                return true;
            }
        }

        return false;
    }


    public static void RemoveItemCollisionToList(string name) {
        for (int i=0; i<itemsCollision.Count; i++){
            if (itemsCollision[i].Name == name) {
                // Stops after the first match, so the index shift caused by RemoveAt never
                // matters.
                itemsCollision.RemoveAt(i);
                break;
            }
        }
    }

    public static void ClearItemCollisionToList() {
        itemsCollision.Clear();
    }


}
