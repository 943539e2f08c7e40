/*
 * Black overlay: Start paints the Image black and centres it vertically, Show calls Lock on the
 * sibling Locking component and sets the hide bool, and Stop calls Unlock and deactivates the
 * object; Start must run before either.
 */
using UnityEngine;
                                        
public class BlackoutManager : MonoBehaviour {

    private Locking objLock;

    void Start() {
        this.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.black;
        this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(this.gameObject.GetComponent<RectTransform>().localPosition.x, 0.0f);

        objLock = this.gameObject.GetComponent<Locking>();
    }

    public void Show() {
        objLock.Lock();
        this.gameObject.GetComponent<Animator>().SetBool("hide", true);
    }

    public void Stop() {
        objLock.Unlock();
        this.gameObject.SetActive(false);
    }
}
