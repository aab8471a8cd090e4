/*
 * Tints the "smokeEffect1" and "smokeEffect2" particle systems under graphic from StartColor
 * toward EndColor as the parent car nears its max speed, only while a race is running.
 */
using UnityEngine;

public class Hotroad : MonoBehaviour {

    Car currentCar;

    public Transform graphic;
    public Color StartColor;
    public Color EndColor;

    void Awake()
    {
        currentCar = Utils.GetComponentInParent<Car>(this.transform);
    }

	void Update () {

        if(SceneSingleton<RaceManager>.IsInstanced()) {
            // E.g. at half of max speed the smoke gets the midpoint color.
            Color colorSmoke = Color.Lerp(StartColor, EndColor, currentCar.currentSpeed / currentCar.maxSpeed);
            for (int i = 1; i < 3; i++)
            {
                graphic.Find("smokeEffect" + i).particleSystem.startColor = colorSmoke;
            }
        }
        
    }
}
