/*
 * Keeps downloadable content in step with a content server. It records what is stored locally in a
 * JSON control file under persistentDataPath, whose fileType and fileVersion objects are keyed by
 * "section:id". On Start the control file is loaded, and it is created or purged first when it is
 * missing or the app version has changed; then a version request is posted. Each listed item newer
 * than its local version is fetched by its own coroutine. The shared expectedDownloads and
 * completedDownloads counters decide when the blocking panel closes and the UI reloads.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using SimpleJSON;

namespace Remote
{
	public class RemoteContentController : Singleton<RemoteContentController>
	{
		public const string serverURL = "https://app.content-server.example";

		// State variables and auxiliary methods
		private int expectedDownloads = 0;
		private int completedDownloads = 0;

		private static Action cancelAction;
		private static Action confirmAction;

		private static JSONNode _controlFile = null;
		/// <summary>
		/// Loaded lazily, so the static getters work even before Start runs.
		/// </summary>
		private static JSONNode controlFile
		{
			get
			{
				if( _controlFile == null )
					RemoteContentController.LoadControlFile();

				return RemoteContentController._controlFile;
			}
		}

		// Common methods
		void Start ()
		{
			if (_controlFile == null)
				RemoteContentController.LoadControlFile();

			UpdateContentVersion();
		}

		private static void LoadControlFile()
		{
			string path = Application.persistentDataPath + "/control.json";
			RemoteContentController.CreateControlFileIfNotExists(path);

			string controlFileContent = File.ReadAllText( path );

			RemoteContentController._controlFile = JSON.Parse( controlFileContent );
		}

		// The control file is placed in the persistentDataPath in order to maintain the
		// latest data locally, in case the player loses internet access.
		private static void CreateControlFileIfNotExists( string path )
		{
			// A missing file means a first run: the app version is recorded and an empty control
			// file is written, with no folders to delete.
			if (!File.Exists(path))
			{
				PlayerPrefs.SetString("ControlVersion", Application.version);
				PurgeControlFile(path);
			}
			else 
			{
				string currentVersion = PlayerPrefs.GetString("ControlVersion");
				// After an app version change, the cached section folders are deleted and the maps
				// are emptied, so content is fetched again.
				if( !currentVersion.Equals(Application.version) )
				{
					PlayerPrefs.SetString("ControlVersion", Application.version);
					PurgeControlFile(path, true);
				}
			}
		}

		private static void PurgeControlFile( string path, bool purgeAll = false )
		{
			File.WriteAllText(path, "{fileType: {}, fileVersion: {}}");
			if( purgeAll )
			{
				string[] dirs = new string[]{
					"Hotspots", "Labels", "Targets", "Indications", "Locations", "UI"
				};
				foreach( string dir in dirs )
				{
					string p = Application.persistentDataPath + "/" + dir;
					if(Directory.Exists(p))
					{
						Directory.Delete(p, true);
					}
				}
			}
		}

		private void SaveControlFile()
		{
			string path = Application.persistentDataPath + "/control.json";
			File.WriteAllText( path, controlFile.ToString() );
		}

		private void SetFileType( string section, string id, string type )
		{
			string key = section + ":" + id;
			controlFile["fileType"][key] = type;
		}
		public static string GetFileType( string section, string id )
		{
			string key = section + ":" + id;
			return controlFile["fileType"][key].Value;
		}

		private void SetFileVersion( string section, string id, int version )
		{
			string key = section + ":" + id;
			controlFile["fileVersion"][key].AsInt = version;
		}
		public static int GetFileVersion( string section, string id )
		{
			string key = section + ":" + id;
			// A key absent from fileVersion gives -1, which IsAvailable treats as not stored;
			// section "Labels" with id "a" looks up "Labels:a".
			return controlFile["fileVersion"][key] != null ? controlFile["fileVersion"][key].AsInt : -1;
		}

		public static bool IsAvailable( string section, string id )
		{
			int version = GetFileVersion(section, id);
			return version != -1;
		}

		public static string GetFilePath( string section, string id )
		{
			string basePath = Application.persistentDataPath + "/" + section + "/";
			// The extension is the lowercased stored type, so id "a" in "Labels" with type "JSON"
			// gives persistentDataPath/Labels/a.json.
			return basePath + id + "." + GetFileType(section, id).ToLower();
		}

		private void UpdateContentVersion()
		{
			// The request carries version 1 and GET_CONTENT_VERSION, goes through Cipher.Encrypt,
			// and Cipher.iv is sent as a separate field.
			SimpleJSON.JSONObject node = JSON.Parse("{}").AsObject;
			node["version"].AsInt = 1;
			node["msg"] = "GET_CONTENT_VERSION";
			string data = Cipher.Encrypt( node.ToString() );

			WWWForm postData = new WWWForm();
			postData.AddField("data", data);
			postData.AddField("iv", Cipher.iv);

			string uri = serverURL + "/api/contentManager/update";
			WWW www = new WWW(uri, postData);

			Action<string> downloadCallback = delegate(string textResponse) {
				JSONNode obj = JSON.Parse(textResponse);

				bool updateData = obj["status"].Value == "OK";
				if( updateData )
				{
					// The counters are reset so that each update round starts from zero.
					completedDownloads = 0;
					expectedDownloads = 0;

					JSONNode content = obj["data"];
					foreach( string section in content.Keys )
					{
						JSONArray arr = content[section].AsArray;
						for( int i = 0, count = arr.Count; i < count; i++ )
							DownloadNewContent(arr[i], section);
					}

					// If any file must be downloaded, freeze the UI until completed
					if( expectedDownloads > 0 )
						UIModalController.Instance.DisplayBlockingPanel(LanguageManager.GetValue("pleaseWait"), LanguageManager.GetValue("updatingData"));
					else
						UIController.Instance.SendMessage("ReloadUI");
				}
			};

			Action errorCallback = delegate() {
				UIModalController.Instance.CancelModal();
			};

			StartCoroutine(WWW_GET( www, downloadCallback, errorCallback ));
		}

		private void DownloadNewContent( JSONNode content, string section )
		{
			string id = content["id"].Value;
			int contentVersion = content["version"].AsInt;
			int localVersion = GetFileVersion( section, id );

			string type = content["type"].Value;

			// Only items newer than the local copy are fetched; a missing entry reads as -1, so an
			// item with version 0 or above downloads.
			if( localVersion < contentVersion )
			{
				string url = content["url"].Value;
				WWW www = new WWW(serverURL + "/api" + url);

				// Define callback after successful download
				Action<string> downloadCallback = delegate(string textResponse) {
					// The control data changes and is saved only after a successful download, so
					// after a failure the old version stays and the item is still out of date on
					// the next check.
					SetFileType( section, id, type );
					SetFileVersion( section, id, contentVersion );

					string path = GetFilePath( section, id );
					Directory.CreateDirectory( Path.GetDirectoryName(path) );
					
					File.WriteAllText( path, textResponse );

					SaveControlFile();
					completedDownloads++;

					// When the count reaches expectedDownloads, the panel opened in
					// UpdateContentVersion is closed and the UI reloads.
					if( completedDownloads == expectedDownloads )
					{
						UIModalController.Instance.CancelModal();
						ContentManager.ReloadUI();
					}
				};

				// Define fallback after failed download
				Action errorCallback = delegate() {
					UIModalController.Instance.CancelModal();
				};

				expectedDownloads++;
				StartCoroutine(WWW_GET( www, downloadCallback, errorCallback ));
			}
		}

		private IEnumerator WWW_GET( WWW www, Action<string> successCallback, Action failCallback )
		{
			// Handle timeout
			float timeOut = 10f;
			float elapsedTime = 0f;
			// Polls once per frame and gives up after 10 seconds of accumulated frame time, which
			// is about 600 frames at 60 fps.
			while( elapsedTime < timeOut && !www.isDone )
			{
				elapsedTime += Time.deltaTime;
				yield return 0;
			}

			// A finished request with an error and a timed-out one both end in failCallback.
			if( www.isDone )
			{
				if( www.error == null )
				{
					// Process the result, usually JSON
					successCallback( www.text );
				} 
				else 
				{
					Debug.LogWarning("Error connecting server");
					Debug.LogWarning(www.error);
					failCallback();
				}
			}
			else
			{
				Debug.LogWarning("Server timeout");
				failCallback();
			}
		}

		public static string LoadFile( string path )
		{
			return File.ReadAllText( path );
		}
	}
}
