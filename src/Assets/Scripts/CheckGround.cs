/*
 * Ground probe: Start stores half the BoxCollider2D size and disables the collider so it only
 * outlines a box, and IsGrounded reports whether any non-trigger collider not tagged Player
 * overlaps that box.
 */
using UnityEngine;

public class CheckGround : MonoBehaviour {

    private float offset_x;
    private float offset_y;

	// Use this for initialization
	void Start () {
        offset_x = this.gameObject.GetComponent<BoxCollider2D>().size.x / 2;
        offset_y = this.gameObject.GetComponent<BoxCollider2D>().size.y / 2;
        this.gameObject.GetComponent<BoxCollider2D>().enabled = false;
    }
	
	public bool IsGrounded() {
        // The box is centred on the transform position, so collider offset and transform scale are
        // not applied.
        Collider2D[] col = Physics2D.OverlapAreaAll(new Vector2(this.gameObject.transform.position.x - offset_x, this.gameObject.transform.position.y - offset_y), new Vector2(this.gameObject.transform.position.x + offset_x, this.gameObject.transform.position.y + offset_y));
        for (int i = 0; i < col.Length; i++) {
            if ((!col[i].isTrigger) && (col[i].tag != "Player")) {
				return true;
            }
        }
        return false;
    }
}
