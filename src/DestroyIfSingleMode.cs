/*
 * Destroys its game object at Awake when the race runs in single-player mode.
 */
using UnityEngine;

public class DestroyIfSingleMode : MonoBehaviour {
    void Awake()
    {
        if(RaceModesManager.mode == RaceModesManager.RaceModes.SinglePlayer)
        {
            Destroy(this.gameObject);
        }
    }
}
