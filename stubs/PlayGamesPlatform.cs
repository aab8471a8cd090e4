// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform) with its Google
// Drive calls: sign-in is a plain local stand-in, and the Drive is a small working replacement
// kept in memory. All callbacks are called synchronously; null callbacks are skipped.
using System;
using System.Collections.Generic;

namespace GooglePlayGames {

	public class PlayGamesPlatform {
		private sealed class DriveFile {
			public string folderId;
			public byte[] data;
			public Dictionary<string, string> meta;
		}

		private static PlayGamesPlatform instance = new PlayGamesPlatform();

		private bool signedIn;
		private bool signedInInteractively;
		// Folders and files in insertion order.
		private readonly List<Dictionary<string, string>> folders = new List<Dictionary<string, string>>();
		private readonly List<DriveFile> files = new List<DriveFile>();

		private PlayGamesPlatform() {
		}

		public static PlayGamesPlatform Instance {
			get { return instance; }
		}

		public bool IsAuthenticated() {
			return signedIn;
		}

		// An interactive sign-in always succeeds; a silent one only after an interactive one has.
		public void Authenticate(Action<bool> callback, bool silent) {
			if (!silent) {
				signedInInteractively = true;
			}
			signedIn = signedInInteractively;
			if (callback != null) {
				callback(signedIn);
			}
		}

		public void SignOut() {
			signedIn = false;
		}

		public string GetUserId() {
			return signedIn ? "local_player" : null;
		}

		public string GetUserEmail() {
			return signedIn ? "player@drive.local" : null;
		}

		public void getDir(string folderName, Action<Dictionary<string, string>> callback, Action errorCallback) {
			if (!signedIn) {
				Fail(errorCallback);
				return;
			}
			Dictionary<string, string> folder = folders.Find(f => f["title"] == folderName);
			if (folder == null) {
				folder = new Dictionary<string, string>();
				folder["title"] = folderName;
				folder["driveId"] = NewId();
				folders.Add(folder);
			}
			if (callback != null) {
				callback(new Dictionary<string, string>(folder));
			}
		}

		// A null mimeType lists every file of the folder.
		public void getFiles(string folderId, string mimeType, Action<List<Dictionary<string, string>>> callback, Action errorCallback) {
			if (!signedIn || !HasFolder(folderId)) {
				Fail(errorCallback);
				return;
			}
			List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
			foreach (DriveFile f in files) {
				if (f.folderId == folderId && (mimeType == null || f.meta["mimeType"] == mimeType)) {
					result.Add(new Dictionary<string, string>(f.meta));
				}
			}
			if (callback != null) {
				callback(result);
			}
		}

		public void uploadFile(string folderId, string filename, string mimeType, byte[] data, Action<Dictionary<string, string>> callback, Action<float> onProgress, Action errorCallback) {
			if (!signedIn || !HasFolder(folderId)) {
				Fail(errorCallback);
				return;
			}
			DriveFile f = new DriveFile();
			f.folderId = folderId;
			f.data = data == null ? new byte[0] : (byte[])data.Clone();
			string id = NewId();
			f.meta = new Dictionary<string, string>();
			f.meta["title"] = filename;
			f.meta["driveId"] = id;
			f.meta["webContentLink"] = "https://drive.local/uc?id=" + id + "&export=download";
			f.meta["mimeType"] = mimeType;
			files.Add(f);
			if (onProgress != null) {
				onProgress(1f);
			}
			if (callback != null) {
				callback(new Dictionary<string, string>(f.meta));
			}
		}

		public void downloadFile(string fileId, Action<byte[]> callback, Action<float> onProgress, Action errorCallback) {
			DriveFile f = Find(fileId);
			if (f == null) {
				Fail(errorCallback);
				return;
			}
			if (onProgress != null) {
				onProgress(1f);
			}
			if (callback != null) {
				callback((byte[])f.data.Clone());
			}
		}

		// Trashed or deleted permanently, the file is gone either way.
		public void deleteFile(string fileId, bool permanently, Action callback, Action errorCallback) {
			DriveFile f = Find(fileId);
			if (f == null) {
				Fail(errorCallback);
				return;
			}
			files.Remove(f);
			if (callback != null) {
				callback();
			}
		}

		public void renameFile(string fileId, string newName, Action<Dictionary<string, string>> callback, Action errorCallback) {
			DriveFile f = Find(fileId);
			if (f == null) {
				Fail(errorCallback);
				return;
			}
			f.meta["title"] = newName;
			if (callback != null) {
				callback(new Dictionary<string, string>(f.meta));
			}
		}

		public void getFileMeta(string fileId, Action<Dictionary<string, string>> callback, Action errorCallback) {
			DriveFile f = Find(fileId);
			if (f == null) {
				Fail(errorCallback);
				return;
			}
			if (callback != null) {
				callback(new Dictionary<string, string>(f.meta));
			}
		}

		// Records "shared" = "True" and "permission" = "type:role" (":value" appended when given);
		// a later share replaces the permission.
		public void shareFile(string fileId, string value, string type, string role, Action callback, Action errorCallback) {
			DriveFile f = Find(fileId);
			if (f == null) {
				Fail(errorCallback);
				return;
			}
			f.meta["shared"] = "True";
			f.meta["permission"] = type + ":" + role + (value == null ? "" : ":" + value);
			if (callback != null) {
				callback();
			}
		}

		public void requestDriveSync(Action callback, Action errorCallback) {
			if (!signedIn) {
				Fail(errorCallback);
				return;
			}
			if (callback != null) {
				callback();
			}
		}

		// The file with that id, or null when it is missing or nobody is signed in.
		private DriveFile Find(string fileId) {
			return signedIn ? files.Find(f => f.meta["driveId"] == fileId) : null;
		}

		private bool HasFolder(string folderId) {
			return folders.Exists(f => f["driveId"] == folderId);
		}

		private static string NewId() {
			return "0B" + Guid.NewGuid().ToString("N");
		}

		private static void Fail(Action errorCallback) {
			if (errorCallback != null) {
				errorCallback();
			}
		}
	}
}
