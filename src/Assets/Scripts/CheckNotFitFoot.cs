/*
 * Runs a stored callback once when this trigger touches an object tagged GroundCollider, then
 * clears it and deactivates this GameObject; SetFunc must be called again to arm it.
 */
using UnityEngine;

public class CheckNotFitFoot : MonoBehaviour {

    private System.Action funcRun;
    
    public void SetFunc(System.Action func) {
        funcRun = func;
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject.tag == "GroundCollider") {
            if (funcRun != null) {
                funcRun();
                funcRun = null;
                Disable();
            }
        }
    }

    void Disable() {
        if (this.gameObject.activeSelf) {
            this.gameObject.SetActive(false);
        }
    }
}
