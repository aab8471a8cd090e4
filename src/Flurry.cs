/*
 * Wraps an Android event-logging agent class as a singleton component through Unity's JNI helpers,
 * and each method returns the instance for chaining. Awake configures the agent and opens a
 * session, then logs the app launch through FlurryEvents. Pauses and quit close the session and
 * resumes reopen it, with the static sessionStarted flag preventing a second start. Event
 * parameters are sent as a java.util.HashMap filled one entry at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flurry : InstantiatedSingleton<Flurry> {

	/// <summary>
	/// Passed to SetSessionContinueSeconds in Awake, where 10 becomes 10000 ms.
	/// </summary>
	private const int sessionDuration = 10;
	static string applicationKey = null;
		
	/// <summary>
	/// Set while a session is open, so StartSession reaches the agent once per session; EndSession
	/// clears it, so a resume after a pause starts a new one.
	/// </summary>
	private static bool sessionStarted;

    private AndroidJavaClass androidFlurryAgent;

    /// <summary>
    /// Created on first use and reused for every static call.
    /// </summary>
    private AndroidJavaClass cls_FlurryAgent
    {
        get {
            if (androidFlurryAgent == null) {
                androidFlurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent");
            }
            return androidFlurryAgent;
        }
    }
			

	/// <summary>
	/// Configuration comes before StartSession, and the launch event comes after it, so the event
	/// is sent once a session is open.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		SetVersion("1.3.1");
		
		if (User.getUserId() > 0) {
			SetUserId(User.getUserId().ToString());
		}
		
		applicationKey = "YOUR_FLURRY_API_KEY";
		
		
		SetSessionContinueSeconds(sessionDuration);
		StartSession(applicationKey);
		
		FlurryEvents.Instance.AppLaunch();
	}

	void OnApplicationPause (bool pause)
	{ 
		// With Client.debug set, pauses and resumes leave the session untouched.
		if (!Client.debug) {
			if (pause) {
				EndSession();
			} else {
				StartSession(applicationKey);
			}
		}
	}
	
	/// <summary>
	/// The closing event is sent before EndSession, while the session is still open.
	/// </summary>
	void OnApplicationQuit() {
		FlurryEvents.Instance.AppClosing();
		EndSession();
	}
	
	public Flurry StartSession(string apiKey) {
		if(!sessionStarted) {
			sessionStarted = true;
			// The agent receives the current activity from UnityPlayer.currentActivity; both Java
			// handles are released when the using blocks end.
			using(AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using(AndroidJavaObject activity = ajc.GetStatic<AndroidJavaObject>("currentActivity")) {
					cls_FlurryAgent.CallStatic("onStartSession", activity, apiKey);
				}
			}
		}
		
		return this;
	}
	
	/// <summary>
	/// Not guarded by sessionStarted, so every pause and quit reaches the agent.
	/// </summary>
	public Flurry EndSession() {
		sessionStarted = false;
		using(AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using(AndroidJavaObject activity = ajc.GetStatic<AndroidJavaObject>("currentActivity")) {
				cls_FlurryAgent.CallStatic("onEndSession", activity);
			}
		}
		
		return this;
	}

	public Flurry SetSessionContinueSeconds(int seconds) {
		// Computed as int, then widened; the long makes the call match a Java long parameter.
		// Values above 2147483 seconds overflow before widening.
		long millis = seconds * 1000;
		cls_FlurryAgent.CallStatic("setContinueSessionMillis", millis);
		
		return this;
	}
	
	public Flurry LogEvent(string eventId) {
		cls_FlurryAgent.CallStatic("logEvent", eventId);
		
		return this;
	}
	
	public Flurry LogEvent(string eventId, bool timed) {
		cls_FlurryAgent.CallStatic("logEvent", eventId, timed);
		
		return this;
	}
	
	public Flurry LogEvent(string eventId, Dictionary<string, string> parameters) {
		// Each pair is wrapped as java.lang.String and added by a raw JNI call to put, reusing
		// args. An empty dictionary sends an empty map; a null one throws at the foreach.
		using (AndroidJavaObject parameterMap = new AndroidJavaObject("java.util.HashMap")) {
			var putMethod = AndroidJNIHelper.GetMethodID(parameterMap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> para in parameters) {
				using(AndroidJavaObject k = new AndroidJavaObject("java.lang.String", para.Key)) {
					using(AndroidJavaObject v = new AndroidJavaObject("java.lang.String", para.Value)) {
						args[0] = k;
						args[1] = v;
						AndroidJNI.CallObjectMethod(parameterMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
					}
				}
			}
			
			cls_FlurryAgent.CallStatic("logEvent", eventId, parameterMap);
		}

		return this;
	}
	
	/// <summary>
	/// Builds the map as the untimed overload does and passes timed along.
	/// </summary>
	public Flurry LogEvent(string eventId, Dictionary<string, string> parameters, bool timed) {
		using (AndroidJavaObject parameterMap = new AndroidJavaObject("java.util.HashMap")) {
			var putMethod = AndroidJNIHelper.GetMethodID(parameterMap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> para in parameters) {
				using(AndroidJavaObject k = new AndroidJavaObject("java.lang.String", para.Key)) {
					using(AndroidJavaObject v = new AndroidJavaObject("java.lang.String", para.Value)) {
						args[0] = k;
						args[1] = v;
						AndroidJNI.CallObjectMethod(parameterMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
					}
				}
			}
			
			cls_FlurryAgent.CallStatic("logEvent", eventId, parameterMap, timed);
		}
		return this;
	}
	
	public Flurry EndTimedEvent(string eventId) {
		cls_FlurryAgent.CallStatic("endTimedEvent", eventId);
		
		return this;
	}
		
	public Flurry EndTimedEvent(string eventId, Dictionary<string, string> parameters) {
		using (AndroidJavaObject parameterMap = new AndroidJavaObject("java.util.HashMap")) {
			var putMethod = AndroidJNIHelper.GetMethodID(parameterMap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> para in parameters) {
				using(AndroidJavaObject k = new AndroidJavaObject("java.lang.String", para.Key)) {
					using(AndroidJavaObject v = new AndroidJavaObject("java.lang.String", para.Value)) {
						args[0] = k;
						args[1] = v;
						AndroidJNI.CallObjectMethod(parameterMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
					}
				}
			}
			
			cls_FlurryAgent.CallStatic("endTimedEvent", eventId, parameterMap);
		}
		return this;
	}
	
	// message — Description of the error.
	// exception — The Exception that was thrown, which will have a stack trace.
	// errorId — Optional. An identifier that is used to de-duplicate reports. If errorId is null, the exception's stack trace will be used instead. Typically, this parameter should always be null unless you have a specific reason to override the default value.
	public Flurry LogError(string message, System.Exception exception, string errorId = null) {
		// Only exception.Message reaches Java, inside a new Throwable, so the C# stack trace is
		// not sent.
		using (AndroidJavaObject jo = new AndroidJavaObject("java.lang.String", exception.Message))
		using (AndroidJavaObject ex = new AndroidJavaObject("java.lang.Throwable", jo)) {
			cls_FlurryAgent.CallStatic("onError", errorId, message, ex);
		}
		
		return this;
	}
	
	public Flurry SetVersion(string versionName) {
		using (AndroidJavaObject jo = new AndroidJavaObject("java.lang.String", versionName)) {
			cls_FlurryAgent.CallStatic("setVersionName", jo);
		}
		
		return this;
	}
	
	public Flurry SetUserId(string userId) {
		using (AndroidJavaObject jo = new AndroidJavaObject("java.lang.String", userId)) {
			cls_FlurryAgent.CallStatic("setUserId", jo);
		}
		
		return this;
	}
}
