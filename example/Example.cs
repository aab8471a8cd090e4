// The start: plays the engine's part for one single-player race at world 1, level 3, which the
// player loses. It builds what the race scene would hold, drives the car at full speed, ends the
// race through the race manager and waits for the lose panel to slide in, then quits.
using System;
using System.IO;
using UnityEngine;

public static class Example
{
    public static void Main()
    {
        // A new player: the saved state starts empty.
        string data = Path.Combine(Path.GetTempPath(), "program-example");
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
        Client.serverUrl = GameServer.Start();
        Debug.Log("Game server stand-in at " + Client.serverUrl);

        RaceModesManager.mode = RaceModesManager.RaceModes.SinglePlayer;
        RaceManager.world = 1;
        RaceManager.level = 3;

        // The scene, built inactive as a scene file would hold it, then woken.
        var scene = new GameObject("RaceScene");
        scene.SetActive(false);
        scene.AddComponent<EventDispatcher>();
        RaceManager race = Child(scene, "RaceManager").AddComponent<RaceManager>();

        GameObject carGO = Child(scene, "Harley");
        Car car = carGO.AddComponent<Car>();
        car.maxSpeed = 40f;
        Harley harley = carGO.AddComponent<Harley>();
        harley.car = car;
        harley.totalBody = Child(carGO, "body").transform;
        harley.wheelA = Child(carGO, "body/wheelA").transform;
        harley.wheelB = Child(carGO, "body/wheelB").transform;
        PoliceCar police = carGO.AddComponent<PoliceCar>();
        police.lightsUpdateRatio = 0.5f;
        police.lights = new[] { Child(carGO, "lightRed").AddComponent<Light>(), Child(carGO, "lightBlue").AddComponent<Light>() };
        CarExternalObjectCollider front = Child(carGO, "frontTrigger").AddComponent<CarExternalObjectCollider>();
        front.car = car;
        front.frontCollider = true;

        GameObject crate = Child(scene, "crate");
        Collider crateCollider = crate.AddComponent<Collider>();

        GameObject panel = Child(scene, "EndedPanel");
        panel.SetActive(false);
        EndedPanelManager ended = panel.AddComponent<EndedPanelManager>();
        Child(panel, "background").AddComponent<UIWidget>();
        ended.winLabel = Child(panel, "winLabel");
        ended.loseLabel = Child(panel, "loseLabel");
        ended.winPanel = Child(panel, "winPanel");
        ended.losePanel = Child(panel, "losePanel");
        foreach (GameObject part in new[] { ended.winLabel, ended.loseLabel, ended.winPanel, ended.losePanel }) part.SetActive(false);
        race.endedPanel = panel;

        scene.SetActive(true);

        // The driver holds full speed; every half second the car's scripts show their work.
        car.currentSpeed = car.maxSpeed;
        for (int frame = 1; frame <= 60; frame++) {
            Loop.Frame();
            if (frame == 30) front.SendMessage("OnTriggerEnter", crateCollider);
            if (frame % 15 == 0) {
                int lit = Array.FindIndex(police.lights, l => l.enabled);
                Debug.Log(string.Format("t={0:F1}s speed={1} body tilt={2:F1} wheel={3} light lit={4}",
                    Time.time, car.currentSpeed, Vector3.Angle(harley.totalBody.up, Vector3.up),
                    harley.wheelA.localRotation.eulerAngles, police.lights[lit].name));
            }
        }

        race.EndRace(false);
        // The lose panel's sequence, every quarter of a second until the panel has slid in.
        for (int frame = 1; frame <= 300 && !SuggestionPanel.Instance.IsShown; frame++) {
            Loop.Frame();
            if (frame % 8 == 0) {
                Debug.Log(string.Format("time scale {0} | lose label {1} at {2} | lose panel {3} at {4} | music volume {5:F2}",
                    Time.timeScale, ended.loseLabel.activeSelf ? "on" : "off", ended.loseLabel.transform.localPosition,
                    ended.losePanel.activeSelf ? "on" : "off", ended.losePanel.transform.localPosition,
                    SoundManager.Instance.music.volume));
            }
        }
        Loop.RunUntil(() => !Loop.RequestsPending, 5f);
        Loop.Frames(2);

        Application.Quit();
        GameServer.Stop();
    }

    static GameObject Child(GameObject parent, string path)
    {
        GameObject at = parent;
        foreach (string name in path.Split('/')) {
            Transform found = at.transform.Find(name);
            if (found == null) {
                var go = new GameObject(name);
                go.transform.parent = at.transform;
                found = go.transform;
            }
            at = found.gameObject;
        }
        return at;
    }
}
