/*
 * On-screen trace log that survives scene loads: Awake marks it DontDestroyOnLoad and a later
 * duplicate destroys itself, Trace shifts the 20 lines up and puts the message last, and OnGUI
 * draws them in yellow, 20 pixels apart.
 */
using UnityEngine;

public class DebugBones : MonoBehaviour {

    private string[] textsGUI = new string[20];
    private int interval = 20;

    public void Awake () {
        Object.DontDestroyOnLoad(this);
        if (FindObjectsOfType(GetType()).Length > 1) {
            Destroy(gameObject);
        }
    }

    void Start(){
        for (int i = 0; i < textsGUI.GetLength(0); i++) {
            textsGUI[i] = string.Empty;
        }
    }

	void OnGUI () {
        GUI.color = UnityEngine.Color.yellow;
        for (int i = 0; i < textsGUI.GetLength(0); i++) {
            GUI.Label(new Rect(5, i * interval, Screen.width - 30, 50), textsGUI[i]);
        }
    }

    public void Trace(string message) {
        for (int i = 0; i < textsGUI.GetLength(0) - 1; i++) {
            textsGUI[i] = textsGUI[i + 1];
        }
        textsGUI[textsGUI.GetLength(0) - 1] = message;
    }
}
