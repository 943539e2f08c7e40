/*
 * Public hooks with no parameters: they clear the item-use and jump bools on animatorCurrent, ask
 * the PlayerController found on obj_common for its jump start check, and switch ItemCollision's
 * use place on or off.
 */
using UnityEngine;

public class AnimationsEvent : MonoBehaviour {

    public Animator animatorCurrent;

    public void Start () {
    }

    public void UseAnimEnd() {
        animatorCurrent.SetBool("use_item_4", false);
        animatorCurrent.SetBool("use_item_5", false);
    }

    public void JumpEnd() {
        animatorCurrent.SetBool("jump_state", false);
	}

	public void CheckGroundedToJump() { 
        GameObject.Find("obj_common").GetComponent<PlayerController>().PlayerJumpStartCheck();
    }

    public void SetUsePlaseEnabled() { 
        ItemCollision.SetUsePlaceEnabled(true);
    }

    public void SetUsePlaseDisabled() { 
        ItemCollision.SetUsePlaceEnabled(false);
    }

}
