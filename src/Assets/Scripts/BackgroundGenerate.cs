/*
 * Scatters star sprites and one randomly chosen moon as children of this object when the scene
 * starts. SkyStarsInit clones each of the two star prefabs skyStarsCount times, then one entry of
 * moonList, and CloneElement instantiates each clone and gives it a random local x and y within
 * the given bounds while keeping the prefab's own z.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundGenerate : MonoBehaviour {

    private const int skyStarsCount = 40;
    private const float skyStarsDeltaX = 20.0f;
    private const float skyStarsDeltaY = 9.0f;

    public List<GameObject> moonList = new List<GameObject>();
    
    public GameObject prfSkyStar;
    public GameObject prfSkyStar2;

	void Start () {
        SkyStarsInit();
    }

    void SkyStarsInit() {
        for (int i = 0; i < skyStarsCount; i++) {
            CloneElement(prfSkyStar, -4.0f, -9.0f, skyStarsDeltaX, skyStarsDeltaY);
            CloneElement(prfSkyStar2, -4.0f, -9.0f, skyStarsDeltaX, skyStarsDeltaY);
        }

        // Integer Random.Range excludes the upper bound, so the index is always valid as long as
        // moonList is not empty.
        int moon_index = Random.Range(0, moonList.Count);
        CloneElement(moonList[moon_index], 0.0f, -2.25f, 5.0f, 2.25f);
    }

    void CloneElement(GameObject obj_sample, float min_x = -4, float min_y = -4, float max_x = 4, float max_y = 4) {
        var star = Instantiate(obj_sample);
        star.transform.SetParent(this.gameObject.transform, false);
        star.transform.localPosition = new Vector3(Random.Range(min_x, max_x), Random.Range(min_y, max_y), obj_sample.transform.localPosition.z);
    }
}
