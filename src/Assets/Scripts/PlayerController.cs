/*
 * Drives the level's player from input calls: the move handlers set a direction that Update turns
 * into horizontal speed each frame, and jumps go through the animator, whose clip calls
 * PlayerJumpStartCheck. The allowed value records the parts taken. Each take or loss changes it
 * and then calls UpdateParts, which shows the matching sprites and switches on the one collider
 * and ground-check child whose name spells out those parts. Items come from PlayerCollision's list
 * in a fixed order: body first, then hands or feet, then one tool once hands are there.
 */
using UnityEngine;

// The level's player: walking, jumping, the parts it owns (body, hands, feet, a tool) and their use.
public class PlayerController : MonoBehaviour {
	public struct AllowedData {
		public bool Trunk;
		public bool Hands;
		public bool Foots;
		public int Item;
	}

	private const float speedMove = 3.0f;
	private const float speedJump = 9.0f;
	private const float timeCheckFoot = 0.1f;

	public GameObject prfItem4Hand;
	public GameObject prfItem5Hand;

	/// <summary>
	/// Indexed by item number minus one: item 1 maps to categoryCollectBody, on through item 5 to
	/// categoryCollectPick.
	/// </summary>
	private string[] questTake = new string[] {ModelQuest.categoryCollectBody, ModelQuest.categoryCollectHands, ModelQuest.categoryCollectFoots, ModelQuest.categoryCollectShovel, ModelQuest.categoryCollectPick};

	private AllowedData allowed;
	private GameController gameController;
	private ChangeSkin modelChangeSkin;
	private PanelHint pnlHint;
	private PanelUse pnlUse;

	private GameObject objPlayer;
	private Animator animator;
	private Rigidbody2D rigidbodyPlayer;
	private GameObject objHands;
	private GameObject objFoots;
	private GameObject objBodys;
	private GameObject objItem;
	private GameObject objColliders;
	private GameObject objCheckGround;
	private GameObject objCheckFoot;
	private CheckGround checkGround;

	private bool isMoveLeft;
	private bool isMoveRight;
	private int moveDirection;

	void Start () {
		gameController = GetComponent<GameController>();
		modelChangeSkin = GameObject.Find("obj_global").GetComponent<ChangeSkin>();
		pnlHint = GameObject.Find("int_panel_hint").GetComponent<PanelHint>();
		pnlUse = GameObject.Find("int_panel_use").GetComponent<PanelUse>();

		objPlayer = gameController.objPlayer;
		animator = objPlayer.GetComponent<Animator>();
		rigidbodyPlayer = objPlayer.GetComponent<Rigidbody2D>();
		objHands = objPlayer.transform.Find("player_center/spine/ribs/hands").gameObject;
		objFoots = objPlayer.transform.Find("player_center/spine/ribs/foots").gameObject;
		objBodys = objPlayer.transform.Find("player_center/spine/ribs/bodys").gameObject;
		objItem = objPlayer.transform.Find("player_center/player_item").gameObject;
		objCheckFoot = objPlayer.transform.Find("player_check_not_fit_foot").gameObject;
		objColliders = GameObject.Find("player_colliders");
		objCheckGround = GameObject.Find("player_check_ground");

		PlayerCollision.ClearItemCollisionToList();
		PlayerCollision.ClearDispersalCounter();
		UpdateParts();
		InterfaceUpdateButton();
	}

	void Update () {
		if (moveDirection != 0) {
			// Only a moving player has its x speed set here, and y is kept so falls and jumps go
			// on; stopping is handled once in SetMove.
			rigidbodyPlayer.velocity = new Vector2(moveDirection*speedMove, rigidbodyPlayer.velocity.y);
		}
	}

	public AllowedData GetAllowed() {
		return allowed;
	}

	public void PlayerMoveLeftDown() {
		isMoveLeft = true;
		SetMove(-1);
	}

	public void PlayerMoveRightDown() {
		isMoveRight = true;
		SetMove(1);
	}

	public void PlayerMoveLeftUp() {
		isMoveLeft = false;
		// If right is still held when left is released, the player turns right instead of
		// stopping; PlayerMoveRightUp mirrors this.
		SetMove(isMoveRight ? 1 : 0);
	}

	public void PlayerMoveRightUp() {
		isMoveRight = false;
		SetMove(isMoveLeft ? -1 : 0);
	}

	public void PlayerSetMoveStop() {
		isMoveLeft = false;
		isMoveRight = false;
		SetMove(0);
	}

	private void SetMove(int direction) {
		moveDirection = direction;
		animator.SetBool("walk", direction != 0);
		var scale = objPlayer.transform.localScale;
		// Turning flips the sign of scale.x and keeps its size: direction -1 with scale.x 2 gives
		// -2.
		if (direction != 0) objPlayer.transform.localScale = new Vector3(direction*Mathf.Abs(scale.x), scale.y, scale.z);
		else rigidbodyPlayer.velocity = new Vector2(0, rigidbodyPlayer.velocity.y);
	}

	public void PlayerJump() {
		// Only the clip starts here; the upward speed is set later by PlayerJumpStartCheck.
		if (checkGround.IsGrounded()) animator.SetBool("jump_state", true);
	}

	// the jump clip's event: the push up, if the player still stands
	public void PlayerJumpStartCheck() {
		if (checkGround.IsGrounded()) rigidbodyPlayer.velocity = new Vector2(rigidbodyPlayer.velocity.x, speedJump);
	}

	public void PlayerUse() {
		var item = GetItemTake();
		// Taking a fitting item wins over using the tool, whose clip is use_item_4 or use_item_5,
		// chosen by its number.
		if (item != null) TakeItem(item);
		else if (allowed.Item != 0) animator.SetBool("use_item_"+allowed.Item, true);
	}

	public void InterfaceUpdateButton() {
		pnlUse.SetActive(GetItemTake() != null || allowed.Item != 0);
	}

	public void PripertyReset() {
		allowed = new AllowedData();
		UpdateParts();
	}

	// -1: the part the swamp takes, the feet if there are feet, else everything
	public void PripertyOnePartRemove(int number_part) {
		if (number_part == -1 && allowed.Foots) allowed.Foots = false;
		else allowed = new AllowedData();
		UpdateParts();
	}

	public void UpdateActiveGroundObj() {
		// The child name adds _body and then _foot, for example
		// player_check_ground_head_body_foot. If no such child exists, SetActiveChild returns null
		// and GetComponent throws.
		checkGround = SetActiveChild(objCheckGround, "player_check_ground_head"+(allowed.Trunk ? "_body" : "")+(allowed.Foots ? "_foot" : "")).GetComponent<CheckGround>();
	}

	private int GetItemNumber(ItemsCollision item) {
		// The tag holds the item number after "Item": Item3 gives 3, and a tag without a number
		// makes int.Parse throw.
		return int.Parse(item.Tag.Replace("Item", string.Empty));
	}

	private ItemsCollision GetItemTake() {
		// Hands and feet need the body, and tools (4 and up) need hands and no tool held; the
		// first fitting entry in list order wins.
		foreach (var item in PlayerCollision.GetCollisionList()) {
			switch (GetItemNumber(item)) {
				case 1: if (!allowed.Trunk) return item; break;
				case 2: if (allowed.Trunk && !allowed.Hands) return item; break;
				case 3: if (allowed.Trunk && !allowed.Foots) return item; break;
				default: if (allowed.Hands && allowed.Item == 0) return item; break;
			}
		}
		return null;
	}

	private void TakeItem(ItemsCollision item) {
		var number = GetItemNumber(item);
		// The object is found and its name dropped from the list before Destroy. Destroy takes
		// effect at the end of the frame, so objTaken can still be passed to pnlHint below.
		var objTaken = GameObject.Find(item.Name);
		PlayerCollision.RemoveItemCollisionToList(item.Name);
		Destroy(objTaken);
		switch (number) {
			case 1:
				allowed.Trunk = true;
				modelChangeSkin.SetSprBody(objBodys);
				break;
			case 2:
				allowed.Hands = true;
				modelChangeSkin.SetSprHands(objHands);
				break;
			case 3:
				allowed.Foots = true;
				modelChangeSkin.SetSprFoots(objFoots);
				// The foot check stays on for timeCheckFoot (0.1 s): if CheckNotFitFoot calls
				// FootNotFit in that time, the feet come off again, and CheckFootEnd then turns
				// the check off.
				objCheckFoot.SetActive(true);
				objCheckFoot.GetComponent<CheckNotFitFoot>().SetFunc(FootNotFit);
				Invoke("CheckFootEnd", timeCheckFoot);
				break;
			default:
				allowed.Item = number;
				// Only item 4 takes prfItem4Hand; any other tool number gets prfItem5Hand.
				var tool = Instantiate(number == 4 ? prfItem4Hand : prfItem5Hand);
				tool.name = "item_"+number+"_hand";
				tool.transform.SetParent(objItem.transform, false);
				break;
		}
		UpdateParts();
		gameController.QuestChangeProgress(questTake[number-1]);
		pnlHint.Done("HINT_GET_ITEM_"+number, null, objTaken);
		InterfaceUpdateButton();
	}

	// the feet taken under a low ceiling fall off again
	private void FootNotFit() {
		gameController.CloneInventary(3);
		allowed.Foots = false;
		UpdateParts();
		InterfaceUpdateButton();
	}

	private void CheckFootEnd() {
		objCheckFoot.SetActive(false);
	}

	private void UpdateParts() {
		objBodys.SetActive(allowed.Trunk);
		objHands.SetActive(allowed.Hands);
		objFoots.SetActive(allowed.Foots);
		// The collider name adds _body, _hand and _foot in that order: body and hands give
		// player_collider_head_body_hand.
		SetActiveChild(objColliders, "player_collider_head"+(allowed.Trunk ? "_body" : "")+(allowed.Hands ? "_hand" : "")+(allowed.Foots ? "_foot" : ""));
		if (allowed.Item == 0) {
			// With no tool held, as after a reset, every child under player_item is destroyed.
			foreach (Transform tool in objItem.transform) Destroy(tool.gameObject);
		}
		UpdateActiveGroundObj();
	}

	private Transform SetActiveChild(GameObject parent, string child_name) {
		Transform result = null;
		foreach (Transform child in parent.transform) {
			// Every other child is switched off, so only the named one stays active.
			child.gameObject.SetActive(child.name == child_name);
			if (child.name == child_name) result = child;
		}
		return result;
	}
}
