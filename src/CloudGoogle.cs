/*
 * Implements the Cloud storage calls on Google Drive through the Google Play Games plugin.
 * Construction starts a silent sign-in, then a Drive sync that ends in refreshCars. Sign-in and
 * the app-folder lookup each coalesce overlapping requests: callers are queued, one plugin call is
 * made, and each queued callback gets that call's result. Listing and uploading first resolve the
 * folder's driveId into appFolder. They then turn the plugin's metadata dictionaries into CloudCar
 * entries or (id, link) pairs, with the export-download text removed from links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;
using GooglePlayGames;

public class CloudGoogle : Cloud {
	/// <summary>
	/// Keys read from the plugin's metadata: driveId is the Drive id, webContentLink the download
	/// link; replaceUrl is cut out of every link passed on.
	/// </summary>
	private const string fieldId = "driveId";
	private const string fieldUrl = "webContentLink";
	private const string replaceUrl = "&export=download";
	
	
	private GooglePlayGames.PlayGamesPlatform gPlay {
		get { return GooglePlayGames.PlayGamesPlatform.Instance; }
	}
	
	public CloudGoogle () {
		// success is not checked, so the Drive sync is requested whether or not silent sign-in
		// worked.
		Authenticate(delegate(bool success) {
			requestDriveSync(
				delegate {
					D.L("Google Drive Sync done!");
					refreshCars();
				},
				delegate {
					D.L("Google Drive Sync failed.");
				}
			);
		}, true); // Silent authentication
	}
	
	#region implemented abstract members of Cloud

	
	/// <summary>
	/// While a sign-in is in flight, later calls only enqueue and receive that attempt's outcome,
	/// including its silent setting. For example, if getUserInfo asks for an interactive sign-in
	/// while the constructor's silent one is pending, it gets the silent result and no prompt is
	/// shown.
	/// </summary>
	private bool isAuthenticating;
	private Queue<Action<bool>> AuthenticatingQueue;
	private void Authenticate(Action<bool> callback, bool silent = false) {
		if (AuthenticatingQueue == null) {
			AuthenticatingQueue = new Queue<Action<bool>>();
		}
		AuthenticatingQueue.Enqueue(callback);
		
		if(!isAuthenticating) {
			isAuthenticating = true;
			
			var isAuth = gPlay.IsAuthenticated();
			if (isAuth) {
			  	while(AuthenticatingQueue.Count > 0) {
					var action = AuthenticatingQueue.Dequeue();
					if (action != null) {
						action(isAuth);
					}
				}
				isAuthenticating = false;
			} else {
				gPlay.Authenticate(delegate(bool status) {
					// Cleared before draining, so a callback that calls Authenticate again starts
					// a new attempt.
					isAuthenticating = false;
					while(AuthenticatingQueue.Count > 0) {
						var action = AuthenticatingQueue.Dequeue();
						if (action != null) {
							action(status);
						}
					}
				}, silent);
			}
		}
	}
	
	public override void logout() {
		gPlay.SignOut();
		StopConsuming();
		clearOnlineCars();
		User.setLoginId(null);
		User.setPlatformLogin(false);
	}	
	
	/// <summary>
	/// Signed in: reports true. Signed out with forceLogin: User.Login decides true or false.
	/// Signed out without forceLogin: the callback is not invoked. useCache is not read.
	/// </summary>
	public override void checkLogin(System.Action<bool> callback, bool forceLogin = true, bool useCache = true) {
        D.E("checkLogin");

		var loginChecked = gPlay.IsAuthenticated();
            D.E("loginChecked " + loginChecked + " forcedLogin? " + forceLogin);

            User.setPlatformLogin(loginChecked);

           
		
		if (loginChecked) {
            User.setPlatformLogin(loginChecked);
			if (callback != null)
				callback(loginChecked);
		} else if (forceLogin) {
            User.Login(() => { 
				if (callback != null) callback(true); 
			}, () => { 
				if (callback != null) callback(false); 
			});
			
		}
	}
	
	/// <summary>
	/// Non-silent, so the user may be prompted; on success User gets the plugin's id and email with
	/// the GPLUS type.
	/// </summary>
	public override void getUserInfo (Action callback, Action errorCallback = null) {
		Authenticate(delegate(bool success) {
			if (success) {
				User.setPlatformLogin(true);
				User.setLoginId(gPlay.GetUserId());
				User.setLoginType(MUserAccount.AccountType.GPLUS);
				User.setEmail(gPlay.GetUserEmail());
					
				if (callback != null) {
					callback();
				}
			} else {
				if (errorCallback != null) {
					errorCallback();
				}
			}
		}, false);
	}
	
	public override void getUserImage (Action<Texture2D> callback, Action errorCallback = null) {
	}
	
	/// <summary>
	/// Empty means the folder is not resolved yet, which getFiles and uploadFile test before
	/// calling getDir.
	/// </summary>
	private string appFolder = string.Empty;
	
	private bool gettingAppFolder = false;
	/// <summary>
	/// Success and error callbacks are enqueued in pairs, nulls included; only the queue matching
	/// the outcome runs, and the other is cleared.
	/// </summary>
	private Queue<Action> appFolderQueue; 
	private Queue<Action> appFolderErrorQueue;
	public override void getDir (Action callback, Action errorCallback = null) {
		if (appFolderQueue == null) {
			appFolderQueue = new Queue<Action>();
		}
		appFolderQueue.Enqueue(callback);
		
		if (appFolderErrorQueue == null) {
			appFolderErrorQueue = new Queue<Action>();
		}
		appFolderErrorQueue.Enqueue(errorCallback);
		
		if(!gettingAppFolder) {
			gettingAppFolder = true;
			
			Action<Dictionary<string, string>> onFolder = delegate(Dictionary<string, string> folder) {
				gettingAppFolder = false; // resetto variabile utilizzata x non chiamare il metodo piu volte
				// The folder counts as found only with a non-empty driveId; a null result, a
				// missing key or an empty value all run the error queue.
				if (folder != null && folder.ContainsKey(fieldId) && !string.IsNullOrEmpty(folder[fieldId])) {
					appFolder = folder[fieldId];
					
					appFolderErrorQueue.Clear();
					
					while(appFolderQueue.Count > 0) {
						var action = appFolderQueue.Dequeue();
						if (action != null) {
							action();
						}
					}
				} else {
					appFolderQueue.Clear();
					
					while(appFolderErrorQueue.Count > 0) {
						var action = appFolderErrorQueue.Dequeue();
						if (action != null) {
							action();
						}
					}
				}
			};
			// The plugin's error path ends the lookup as a failed result does.
			gPlay.getDir(folderName, onFolder, delegate { onFolder(null); });
		}
	}
	
	public override void getFiles (Action callback, Action errorCallback = null) {
		// fireOnGetCloudFiles runs after each successful listing, before the caller's callback.
		var internalCallback = new Action(delegate {
			fireOnGetCloudFiles();
			
			if (callback != null) {
				callback();
			}
		});
		if (string.IsNullOrEmpty(appFolder)) {
			getDir(delegate {
				getFilesList(internalCallback, errorCallback);
			}, errorCallback);
		} else {
			getFilesList(internalCallback, errorCallback);
		}
	}
	
	private void getFilesList(Action callback, Action errorCallback = null) {
		if (string.IsNullOrEmpty(appFolder)) {
			if (errorCallback != null) {
				errorCallback();
			}
			return;
		}
		
		gPlay.getFiles(appFolder, "image/png", delegate(List<Dictionary<string, string>> data) {
			Dictionary<string, Dictionary<string, string>> files = new Dictionary<string, Dictionary<string, string>>();
			foreach (var d in data) {
				var file = d;
				
				// Titles ending in .del are deleted without waiting, with the result only logged,
				// and are left out of the listing. For duplicate titles the first entry wins.
				if (Path.GetExtension(file["title"]).Equals(".del")) {
					D.L("File cancellato (rinominazione)! " + file["title"]);
					// non faccio il rename ma cancello direttamente il file
					realDeleteFile(file[fieldId], delegate {
						D.L("File cancellato davvero! " + file["title"]);
					}, delegate {
						D.L("File ancora non cancellato davvero! "	+ file["title"]);
					});
				} else {
					if (!files.ContainsKey(file["title"])) {
						files.Add(file["title"], file);
					}
				}
			}
			
			// Pairing follows the local backend: the title minus thumbSuffix gives "player_time",
			// and the texture title adds textureSuffix.
			foreach (var file in files) {
				if (file.Key.Contains(thumbSuffix)) {
					var filename = file.Key.Replace(thumbSuffix, string.Empty);
					
					string[] info = filename.Split('_');
					var id_player = int.Parse(info[0]);
					var id_time = info[1];
					
					if (files.ContainsKey(filename + textureSuffix)) {
						var textureFile = files[filename + textureSuffix];
						
						// Null or empty values become string.Empty so the Replace calls below
						// never run on null; a key missing from the dictionary still throws.
						if (string.IsNullOrEmpty(file.Value[fieldId])) {
							file.Value[fieldId] = string.Empty;
						}
						
						if (string.IsNullOrEmpty(file.Value[fieldUrl])) {
							file.Value[fieldUrl] = string.Empty;
						}
						
						if (string.IsNullOrEmpty(textureFile[fieldId])) {
							textureFile[fieldId] = string.Empty;
						}
						
						if (string.IsNullOrEmpty(textureFile[fieldUrl])) {
							textureFile[fieldUrl] = string.Empty;
						}
						
						addCar(new CloudCar(id_player, id_time, file.Value[fieldId], file.Value[fieldUrl].Replace(replaceUrl, string.Empty), textureFile[fieldId], textureFile[fieldUrl].Replace(replaceUrl, string.Empty)), false, false);
					}
				}
			}
			
			if (callback != null) {
				callback();
			}
		}, errorCallback);
	}
	
	public override void uploadFile (string filename, byte[] file, Action<string, string> callback, Action<float> onProgress = null, Action errorCallback = null) {
		if (string.IsNullOrEmpty(appFolder)) {
			getDir(delegate {
				// appFolder is read when this delegate runs, after getDir has stored it.
				createFile(appFolder, filename, file, callback, onProgress, errorCallback);
			}, errorCallback);
		} else {
			createFile(appFolder, filename, file, callback, onProgress, errorCallback);
		}
	}
	
	/// <summary>
	/// The parameter hides the field. An empty result dictionary calls neither callback nor
	/// errorCallback.
	/// </summary>
	private void createFile (string appFolder, string filename, byte[] file, Action<string, string> callback, Action<float> onProgress = null, Action errorCallback = null) {
		if (string.IsNullOrEmpty(appFolder)) {
			if (errorCallback != null) {
				errorCallback();
			}
			return;
		}
		
		gPlay.uploadFile(appFolder, filename, "image/png", file, delegate(Dictionary<string, string> data) {
			if (data.Count > 0 && callback != null) {
				if (string.IsNullOrEmpty(data[fieldId])) {
					data[fieldId] = string.Empty;
				}
				
				if (string.IsNullOrEmpty(data[fieldUrl])) {
					data[fieldUrl] = string.Empty;
				}
				
				callback(data[fieldId], data[fieldUrl].Replace(replaceUrl, string.Empty));
			}
		}, onProgress, errorCallback);
	}
	
	public override void deleteFile (string fileId, string filename, Action callback, Action errorCallback = null) {
		gPlay.deleteFile(fileId, true, callback, errorCallback);
	}
	
	private void realDeleteFile (string fileId, Action callback, Action errorCallback = null) {
		gPlay.deleteFile(fileId, true, callback, errorCallback);
	}
	
	/// <summary>
	/// Only the Drive id is used; filename is ignored here, as it is in deleteFile.
	/// </summary>
	public override void downloadFile (string fileid, string filename, Action<byte[]> callback, Action<float> onProgress = null, Action errorCallback = null) {
		gPlay.downloadFile(fileid, callback, onProgress, errorCallback);
	}
	
	#endregion
	
	#region Extended functions
	
	public void shareFile (string fileId, string filename, Action callback, Action errorCallback = null) {
		// The permission strings grant read access to anyone.
		gPlay.shareFile(fileId, null, "anyone", "reader", callback, errorCallback);
	}
	
	public void requestDriveSync (Action callback, Action errorCallback = null) {
		gPlay.requestDriveSync(callback, errorCallback);
	}
	
	public void renameFile(string fileId, string newName, Action<Dictionary<string, string>> callback, Action errorCallback = null) {
		gPlay.renameFile(fileId, newName, callback, errorCallback);
	}
	
	public void getFileMeta(string fileId, Action<Dictionary<string, string>> callback, Action errorCallback = null) {
		gPlay.getFileMeta(fileId, callback, errorCallback);
	}
	
	#endregion
}
