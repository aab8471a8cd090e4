using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

/// <summary>
/// The cloud folder of car customizations: each is a thumbnail named '&lt;car&gt;_&lt;time&gt;' plus
/// thumbSuffix and a texture with the same name plus textureSuffix. Instance is CloudFake in debug
/// builds, else CloudGoogle.
/// </summary>
public abstract class Cloud {

	public const string folderName = "CarCustomizations";
	public const string thumbSuffix = "_thumb.png";
	public const string textureSuffix = "_texture.png";

	private static Cloud instance;

	public static Cloud Instance {
		get {
			if (instance == null) {
				instance = Client.debug ? (Cloud) new CloudFake() : new CloudGoogle();
			}
			return instance;
		}
	}

	public event Action onGetCloudFiles;

	/// <summary>
	/// Per car id, its customizations by key.
	/// </summary>
	private Dictionary<int, OrderedDictionary> cars = new Dictionary<int, OrderedDictionary>();

	private Queue<CloudCar> downloads = new Queue<CloudCar>();
	private bool consuming;

	public abstract void logout();
	public abstract void checkLogin(Action<bool> callback, bool forceLogin = true, bool useCache = true);
	public abstract void getUserInfo(Action callback, Action errorCallback = null);
	public abstract void getUserImage(Action<Texture2D> callback, Action errorCallback = null);
	public abstract void getDir(Action callback, Action errorCallback = null);
	public abstract void getFiles(Action callback, Action errorCallback = null);
	public abstract void uploadFile(string filename, byte[] file, Action<string, string> callback, Action<float> onProgress = null, Action errorCallback = null);
	public abstract void deleteFile(string fileid, string filename, Action callback, Action errorCallback = null);
	public abstract void downloadFile(string fileid, string filename, Action<byte[]> callback, Action<float> onProgress = null, Action errorCallback = null);

	public void addCar(CloudCar car, bool local, bool notify) {
		if (!cars.ContainsKey(car.carId)) {
			cars[car.carId] = new OrderedDictionary();
		}
		cars[car.carId][car.key] = car;
	}

	/// <summary>
	/// The car's customizations by key, or null when it has none.
	/// </summary>
	public OrderedDictionary getCars(int carId) {
		OrderedDictionary found;
		return cars.TryGetValue(carId, out found) ? found : null;
	}

	public void clearOnlineCars() {
		cars.Clear();
	}

	public void fireOnGetCloudFiles() {
		if (onGetCloudFiles != null) {
			onGetCloudFiles();
		}
	}

	/// <summary>
	/// Lists the cloud folder again from scratch.
	/// </summary>
	public void refreshCars() {
		clearOnlineCars();
		getFiles(null);
	}

	/// <summary>
	/// Queues the car's texture download; downloads run one at a time.
	/// </summary>
	public void Consume(CloudCar car) {
		downloads.Enqueue(car);
		if (!consuming) {
			consumeNext();
		}
	}

	private void consumeNext() {
		if (downloads.Count == 0) {
			consuming = false;
			return;
		}
		consuming = true;
		CloudCar car = downloads.Dequeue();
		downloadFile(car.textureId, car.textureLocation, delegate(byte[] data) {
			car.texture.LoadImage(data);
			consumeNext();
		}, null, consumeNext);
	}

	/// <summary>
	/// Drops the downloads not yet started.
	/// </summary>
	public void StopConsuming() {
		downloads.Clear();
	}
}

/// <summary>
/// One customization of a car in the cloud folder.
/// </summary>
public class CloudCar {
	public readonly int carId;
	public readonly string time;
	public readonly string thumbId;
	public readonly string thumbLocation;
	public readonly string textureId;
	public readonly string textureLocation;

	internal Texture2D texture;

	public CloudCar(int carId, string time, string thumbId, string thumbLocation, string textureId, string textureLocation) {
		this.carId = carId;
		this.time = time;
		this.thumbId = thumbId;
		this.thumbLocation = thumbLocation;
		this.textureId = textureId;
		this.textureLocation = textureLocation;
	}

	public string key {
		get { return carId + "_" + time; }
	}

	/// <summary>
	/// The texture, filled in when its download is done; downloaded once.
	/// </summary>
	public Texture getTexture() {
		if (texture == null) {
			texture = new Texture2D(2, 2);
			Cloud.Instance.Consume(this);
		}
		return texture;
	}
}
