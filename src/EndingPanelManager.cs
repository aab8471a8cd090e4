/*
 * Logs a marker message when onEndingRace is called; Start and Update do nothing.
 */
using UnityEngine;
using P31RestKit;

public class EndingPanelManager : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void onEndingRace() {
        D.L("ENDING");
    }

}
