/*
 * Implements the Cloud storage calls against a folder named "Cloud" under
 * Application.persistentDataPath instead of a remote service. getFiles and uploadFile first create
 * that folder through getDir, then listing pairs each thumbnail PNG with its texture PNG and
 * registers the pair with addCar. A file's id is the md5 of its path, and its location is the path
 * itself. Login and user-info calls fill User with fixed values and call back at once.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class CloudFake : Cloud {
	
	public static string cloudPath;
	
	/// <summary>
	/// False until getDir has run in this instance; getFiles and uploadFile test it to decide
	/// whether getDir must run first.
	/// </summary>
	protected bool dirExists;
	
	public CloudFake() {
		cloudPath = Application.persistentDataPath + Utils.separator + "Cloud";
	}
	
	#region implemented abstract members of Cloud
	
	public override void logout () {
		StopConsuming();
		clearOnlineCars();
		User.setLoginId(null);
		User.setPlatformLogin(false);
	}
	
	/// <summary>
	/// A modal is shown only when the platform flag is off and forceLogin is set: Ok sets the flag
	/// and reports true, Cancel clears it and reports false. Otherwise, when a callback is given,
	/// the flag is set and true is reported. useCache is not read.
	/// </summary>
	public override void checkLogin (System.Action<bool> callback, bool forceLogin = true, bool useCache = true) {
		WaitPanel.Instance.Text = "checkLogin";
	
		if (!User.isPlatformLogged() && forceLogin) {
			ModalPanel.Instance.onClickOk += delegate { 
				User.setPlatformLogin(true);
				if (callback != null)
					callback(true);
			};
			ModalPanel.Instance.onClickCancel += delegate {
				User.setPlatformLogin(false);
				if (callback != null)
					callback(false);
			};
			ModalPanel.Instance.ShowModal("Do you want to do a platform login?", "!");
		} else if (callback != null) {
			User.setPlatformLogin(true);
			callback(true);
		}
	}
	
	public override void getUserInfo (Action callback, Action errorCallback = null) {
		WaitPanel.Instance.Text = "getUserInfo";

		User.setPlatformLogin(true);
		User.setLoginId("a1b2c3d4e5f60718");
		User.setLoginType(MUserAccount.AccountType.LIVE);
		User.setEmail("player@mail.example");
		if (callback != null) {
			callback();
		}
	}
	
	public override void getUserImage (Action<Texture2D> callback, Action errorCallback = null) {
		WaitPanel.Instance.Text = "getUserImage";		

		if (callback != null) {
			callback(new Texture2D(0,0));
		}
	}
	
	public override void getDir (Action callback, Action errorCallback = null) {
		WaitPanel.Instance.Text = "get directory";
		
		if (!Directory.Exists(cloudPath)) {
			Directory.CreateDirectory(cloudPath);
		}
		
		dirExists = true;
		
		if (callback != null) {
			callback();
		}
	}
	
	public override void getFiles (Action callback, Action errorCallback = null) {		
		if (!dirExists) {
			getDir(delegate {
				getFilesList(callback, errorCallback);
			}, errorCallback);
		} else {
			getFilesList(callback, errorCallback);
		}
	}
	
	private void getFilesList (Action callback, Action errorCallback = null) {
		WaitPanel.Instance.Text = "get files";	
		
		Dictionary<string, KeyValuePair<string,string>> files = new Dictionary<string, KeyValuePair<string,string>>();
		
		// Each .png maps its bare file name to (md5 of the full path, full path), which become the
		// id and location given to CloudCar.
		string[] fls = Directory.GetFiles(cloudPath,"*.png");
		foreach (string f in fls) {
			files.Add(Path.GetFileName(f), new KeyValuePair<string, string>(Utils.md5(f), f));
		}
		
		// Removing thumbSuffix from a thumbnail name leaves "player_time". For example, "42_9000"
		// gives player 42 and time "9000", and the car is added only if "42_9000" + textureSuffix
		// exists. A first part that isn't an integer makes int.Parse throw.
		foreach (var file in files) {
			if (file.Key.Contains(thumbSuffix)) {
				var filename = file.Key.Replace(thumbSuffix, string.Empty);
				
				string[] info = filename.Split('_');
				var id_player = int.Parse(info[0]);
				var id_time = info[1];
				
				if (files.ContainsKey(filename + textureSuffix)) {
					var textureFile = files[filename + textureSuffix];
					addCar(new CloudCar(id_player, id_time, file.Value.Key, file.Value.Value, textureFile.Key, textureFile.Value), false, false);
				}
			}
		}
		
		if (callback != null) {
			callback();
		}
	}
	
	public override void uploadFile (string filename, byte[] file, Action<string, string> callback, Action<float> onProgress = null, Action errorCallback = null) {
		if (!dirExists) {
			getDir(delegate {
				createFile(filename, file, callback, onProgress, errorCallback);
			}, errorCallback);
		} else {
			 createFile(filename, file, callback, onProgress, errorCallback);
		}
	}
	
	/// <summary>
	/// The write and the callback run inside the delegate passed to Utils.CallDelayCoroutine with
	/// 1f. The callback gets (md5 of the path, path), the same form getFilesList produces.
	/// onProgress and errorCallback are not invoked.
	/// </summary>
	private void createFile (string filename, byte[] file, Action<string, string> callback, Action<float> onProgress = null, Action errorCallback = null) {
		D.L("CloudFake: uploadFile");
		
		Utils.CallDelayCoroutine(delegate {
			var floc = cloudPath + Utils.separator + filename;
			Utils.WriteAllBytes(floc, file);
			
			if (callback != null) {
				callback(Utils.md5(floc), floc);
			}
		}, 1f);
	}
	
	/// <summary>
	/// fileid is ignored; the file is found by joining filename to cloudPath, and a missing file
	/// goes to errorCallback.
	/// </summary>
	public override void deleteFile (string fileid, string filename, Action callback, Action errorCallback = null) {
		D.L("CloudFake: deleteFile");
		
		Utils.CallDelayCoroutine(delegate {
			var floc = cloudPath + Utils.separator + filename;
			if (File.Exists(floc)) {
				File.Delete(floc);
				
				if (callback != null) {
					callback();
				}
			} else {
				if (errorCallback != null) {
					errorCallback();
				}
			}
		}, 1f);
		
	}
	
	/// <summary>
	/// Unlike deleteFile, filename is taken as a full path, matching the location that createFile
	/// returns and getFilesList stores.
	/// </summary>
	public override void downloadFile (string fileid, string filename, Action<byte[]> callback, Action<float> onProgress = null, Action errorCallback = null) {
		D.L("CloudFake: downloadFile");
		
		Utils.CallDelayCoroutine(delegate {
			if (File.Exists(filename) && callback != null) {
				callback(Utils.ReadAllBytes(filename));
			} else if (errorCallback != null) {
				errorCallback();
			}
		}, 1f);
	}
	
	#endregion

}
