/*
 * Cycles a police car's lights during races, with one light on at a time, moving to the next about
 * every lightsUpdateRatio seconds.
 */
using UnityEngine;

public class PoliceCar : MonoBehaviour {

    public Light[] lights;
    private float lastTimeLightsUpdate;
    private int index;
    public float lightsUpdateRatio = 1f;

    void Awake()
    {
        if(!SceneSingleton<RaceManager>.IsInstanced()) {
            this.enabled = false;
        }
    }
	void Update () {

        // The timer starts at zero, so the first frame switches at once; later it restarts from
        // that frame's delta time.
        if (lastTimeLightsUpdate == 0f || lastTimeLightsUpdate > lightsUpdateRatio)
        {
            lastTimeLightsUpdate = Time.deltaTime;
            // Wraps past the last light; with three lights the lit index runs 1, 2, 0, 1.
            int newState = (index + 1) % lights.Length;

            lights[index].enabled = false;
            lights[newState].enabled = true;

            index = newState;
        }
        else
        {
            lastTimeLightsUpdate += Time.deltaTime;
        }        
	}
}
