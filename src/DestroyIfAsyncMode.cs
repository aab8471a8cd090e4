/*
 * Destroys this object at Awake outside single-player when the manager's async mode matching
 * AsyncMode equals `equal`, or whenever destroyIfMulti is set.
 */
using UnityEngine;

public class DestroyIfAsyncMode : MonoBehaviour {
    public AsyncMPRaceManager.asyncMode AsyncMode = AsyncMPRaceManager.asyncMode.replay;
    public bool equal = true;
    public bool destroyIfMulti = false;
    void Awake()
    {
        if(RaceModesManager.mode != RaceModesManager.RaceModes.SinglePlayer)
        {
            if((((AsyncMPRaceManager)SceneSingleton<RaceManager>.Instance).AsyncMode == AsyncMode) == equal || destroyIfMulti)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
