/*
 * Manages a car prefab's race-only objects and its customizable texture. The texture of one
 * material slot on the first customizable mesh is saved as default in Awake. At Start the player's
 * saved customization is applied if found in the cloud cache, unless setDefaultTexture ran first.
 * Outside a race scene the race-only objects are hidden.
 */
using UnityEngine;
using System.Collections.Specialized;

public class RaceSpecificAssets : MonoBehaviour {

    public GameObject[] raceSpecificAssets = new GameObject[3];
    public MeshRenderer[] customizableMesh;
    public int customizableMeshIndex;
    public Texture defaultTexture;
    private bool originalTexture = false;
    private int _carName = 0;

    /// <summary>
    /// Filled lazily from the Car's PrefabId while it is still zero; a nonzero set value is kept.
    /// </summary>
    public int CarName {
        get {
            if (_carName == 0) {
                Car c = this.GetComponent<Car>();
                if (c != null) {
                    _carName = c.PrefabId;
                }
            }
            return _carName;
        }

        set {
            _carName = value;
        }
    }

    /// <summary>
    /// Reads and writes only the material at customizableMeshIndex on customizableMesh[0].
    /// </summary>
    public Texture MainTexture {
        get {
            return customizableMesh[0].renderer.materials[customizableMeshIndex].mainTexture;
        }
        set {
            customizableMesh[0].renderer.materials[customizableMeshIndex].mainTexture = value;
        }
    }

    void Awake() {
        // Captured in Awake, before Start applies any customization, so it holds the prefab's
        // authored texture.
        defaultTexture = customizableMesh[0].renderer.materials[customizableMeshIndex].mainTexture;
    }
    void Start()
    {
        if(!SceneSingleton<RaceManager>.IsInstanced()) {
            DisableAll();
        }
        // Calling setDefaultTexture between Awake and Start, as AsyncGameUsers does right after
        // instantiating, keeps the saved customization from overriding it.
        if (!originalTexture) {
            loadSettedTexture();
        }
    }

    public void DisableAll() {
        foreach (GameObject g in this.raceSpecificAssets) {
            g.SetActive(false);
        }
    }

    public Texture getDefaultTexture() {
        return this.defaultTexture;
    }

    public RaceSpecificAssets setDefaultTexture() {
        originalTexture = true;
        this.MainTexture = getDefaultTexture();
        return this;
    }

    public bool isDefaultTexture() {
        return originalTexture;
    }

    /// <summary>
    /// Load the texture setted by the player, if it is on memory.
    /// </summary>
    private void loadSettedTexture() {
        // Looks up the customization key saved for this car, then the matching cloud car; any
        // missing step leaves the current texture unchanged.
        string customization = User.getCarCustomization(CarName);
        if (!string.IsNullOrEmpty(customization)) {
            OrderedDictionary carsCustomized = Cloud.Instance.getCars(CarName);
            if (carsCustomized != null && carsCustomized.Contains(customization)) {
                originalTexture = false;
                this.MainTexture = ((CloudCar)carsCustomized [customization]).getTexture();
            }
        }
    }
}
