using UnityEngine;

public class CameraController2 : MonoBehaviour {

    private const float offsetY = 0.3f;
    private const float maximumDistance = 2.0f;
    private const float playerVelocity = 16.0f;
    private const float paralaxCount1 = 0.8f;

    public GameController gameController;
    public GameObject player;
    public Transform objPlane1;

    private float movementX;
    private float movementY;
    private float newPosX;
    private float newPosY;
    private float levelBeginX;
    private float levelWidth;
    private float levelHeight;
    private float minPosX;
    private float minPosY;
    private float maxPosX;
    private float maxPosY;
    private float sizeCameraX = 7.12f;
    private float sizeCameraY = 4.0f;


    // Use this for initialization
    void Start () {
        levelWidth = gameController.GetLevelWidth();
        levelHeight = gameController.GetLevelHeight();

        //Для телефонов размер поля не 16х10 поэтому не берем из префаба
        sizeCameraX = (float)Screen.width / Screen.height * GetComponent<Camera>().orthographicSize;
        sizeCameraY = GetComponent<Camera>().orthographicSize;

        minPosX = sizeCameraX - (0.5f * 1.28f); //Минимальное значение x - сдвиг на 50 %
        minPosY = -sizeCameraY + (0.5f * 1.28f) + 3.0f; //Минимальное значение y - сдвиг на 50 %  3 деления содержат go мыши и фона
        maxPosX = levelWidth*1.28f - sizeCameraX - (0.5f* 1.28f); //Максимальное значение x - сдвиг на 50 %
        maxPosY = -levelHeight* 1.28f + sizeCameraY + (0.5f* 1.28f); //Минимальное значение y - сдвиг на 50 %
        
    }
	
	// Update is called once per frame
	void Update () {
        // Moves 16*dt/2 = 8*dt of the gap each frame, about 13% at 60 fps, so the camera eases
        // toward the player.
        movementX = playerVelocity * Time.deltaTime * (player.transform.position.x - this.transform.position.x) / 2.0f;
        movementY = playerVelocity * Time.deltaTime * ((player.transform.position.y + offsetY) - this.transform.position.y) / 2.0f;

        newPosX = this.transform.position.x + movementX;
        newPosY = this.transform.position.y + movementY;

        // If the level is narrower than the view, maxPosX falls below minPosX and the second check
        // wins.
        if (newPosX < minPosX) {
            newPosX = minPosX;
        }
        if (newPosX > maxPosX) {
            newPosX = maxPosX;
        }
        // Y runs downward into the level, so minPosY is the upper limit and maxPosY the lower one.
        // The comparisons are reversed to match.
        if (newPosY > minPosY) {
            newPosY = minPosY;
        }
        if (newPosY < maxPosY) {
            newPosY = maxPosY;
        }

        this.transform.position = new Vector3(newPosX, newPosY, this.transform.position.z);
        // The plane follows at 0.8 of the camera position, so it drifts at 20% of camera speed for
        // parallax.
        objPlane1.position = new Vector3(newPosX * paralaxCount1, newPosY * paralaxCount1, objPlane1.position.z);
    }
}
