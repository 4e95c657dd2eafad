/*
 * Keeps a local cache of content sheets published through Google Sheets, tracked by a JSON control
 * file in persistent data. Awake loads or creates that file, and a new app version clears it along
 * with every cached content folder. Start requests the public list of sheets. Each listed sheet
 * whose version is not above the app's and whose status is update is downloaded by a coroutine to
 * Drive/<type>/<name>.json, with its version and timestamp saved to the control file. Other code
 * reads the cache through GetFilePath, IsAvailable and LoadFile.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using System;
using System.IO;

namespace Remote {
    public class GoogleDriveContentController : Singleton<GoogleDriveContentController>
    {
        // <summary>
        // Types of content that can be downloaded from the Drive.
        // </summary>
        public enum ContentType
        {
            Hotspot,
            Label,
            Target,
            Indication,
            Location
        }

        public const string baseURL = "https://spreadsheets.google.com/feeds/list/";
        public const string parametersURL = "/od6/public/values?alt=json";
        public const string controlFileName = "/google-drive-control.json";
        public const string controlFileId = "YOUR_CONTROL_SPREADSHEET_ID";
        public const string rootFolder = "/Drive/";
        /// <summary>
        /// One folder name per ContentType. PurgeControlFile deletes each of these under Drive/.
        /// </summary>
        static string[] folders = { ContentType.Hotspot.ToString(), ContentType.Label.ToString(), ContentType.Target.ToString(), ContentType.Indication.ToString(), ContentType.Location.ToString() };

        /// <summary>
        /// Counts of downloads started and finished in the current UpdateContent pass. Both reset
        /// when the list response arrives.
        /// </summary>
        int expectedDownloads;
        int completedDownloads;
        static JSONNode _controlFile;

        /// <summary>
        /// Loads lazily so that static callers get the control file even before Awake has run.
        /// </summary>
        static JSONNode controlFile
        {
            get
            {
                if (_controlFile == null)
                {
                    LoadControlFile();
                }
                return _controlFile;
            }
        }

        void Awake()
        {
            if (_controlFile == null)
            {
                LoadControlFile();
            }
        }

        // Use this for initialization
        void Start ()
        {
            UpdateContent();
        }
        
        /// <summary>
        /// The file is created or purged before it is read, so the parse always sees at least the
        /// empty skeleton.
        /// </summary>
        static void LoadControlFile()
        {
            string path = Application.persistentDataPath + controlFileName;
            CreateControlFileIfNotExists(path);
            _controlFile = JSON.Parse(File.ReadAllText(path));
        }

        /// <summary>
        /// A missing file stores the current version and writes an empty control file, leaving
        /// cached folders alone. An existing one is purged together with its folders only when the
        /// stored version differs.
        /// </summary>
        static void CreateControlFileIfNotExists(string path)
        {
            if (!File.Exists(path))
            {
                PlayerPrefs.SetString("DriveControlVersion", Application.version);
                PurgeControlFile(path);
            } else
            {
                // The version is stored when the file is made, and under its own key, so only a
                // new app version purges, here and in RemoteContentController alike.
                string previousAppVersion = PlayerPrefs.GetString("DriveControlVersion");
                // Check if application version differs from control file version
                if (!previousAppVersion.Equals(Application.version))
                {
                    PlayerPrefs.SetString("DriveControlVersion", Application.version);
                    // if it is, a new app version was installed and should purge the control file
                    PurgeControlFile(path, true);
                }
            }
        }

        /// <summary>
        /// Emptying fileVersion and timestamp makes every sheet look new. purgeAll also deletes
        /// each content folder recursively.
        /// </summary>
        static void PurgeControlFile(string path, bool purgeAll = false)
        {
            File.WriteAllText(path, "{fileVersion: {}, timestamp:{}}");
            if (purgeAll)
            {
                // When purging the control file all directories should be deleted
                foreach(string folder in folders)
                {
                    string folderPath = Application.persistentDataPath + rootFolder + folder;
                    if (Directory.Exists(folderPath))
                    {
                        Debug.Log("Purging: " + Application.persistentDataPath + "/" + folder);
                        Directory.Delete(folderPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the whole in-memory control file back. SetFileVersion changes nothing on disk
        /// until this runs.
        /// </summary>
        void SaveControlFile()
        {
            // Save JSON in path in json format
            string path = Application.persistentDataPath + controlFileName;
            File.WriteAllText(path, controlFile.ToString());
        }

        /// <summary>
        /// Entries are keyed "type:id", for example "Label:Hall". The timestamp uses the device's
        /// current culture format.
        /// </summary>
        void SetFileVersion(string type, string id, string version)
        {
            string key = type + ":" + id;
            JSONNode fileVersion = controlFile["fileVersion"];
            fileVersion[key] = version;
            JSONNode fileTimestamp = controlFile["timestamp"];
            fileTimestamp[key] = DateTime.Now.ToString();
        }

        string GetFileVersion(string type, string id)
        {
            string key = type + ":" + id;
            JSONNode fileVersion = controlFile["fileVersion"];
            return fileVersion[key];
        }

        /// <summary>
        /// For example, "Label" and "Hall" give &lt;persistentDataPath&gt;/Drive/Label/Hall.json.
        /// No normalising happens here, so ".." in a part is checked by DownloadNewContent.
        /// </summary>
        public static string GetFilePath(string type, string id)
        {
            string folder = Application.persistentDataPath + rootFolder + type + "/";
            return folder + id + ".json";
        }

        public static bool IsAvailable(string type, string id)
        {
            string filePath = GetFilePath(type, id);
            return File.Exists(filePath);
        }

        /*
         * Goes over a list of the remote stored objects, checking basic data like type, version and status
         */
        public void UpdateContent()
        {
            string controlDataPath = baseURL + controlFileId + parametersURL;
            WWW www = new WWW(controlDataPath);
            System.Action<string> successCallback = (textResponse) => {
                JSONNode jsonConf = JSON.Parse(textResponse);
                // Each entry is one row of the list sheet, and each cell sits under gsx$<column>
                // with its text in $t.
                JSONArray content = jsonConf["feed"]["entry"].AsArray;
                completedDownloads = 0;
                expectedDownloads = 0;
                for (int i = 0; i < content.Count; i++)
                {
                    // Blank versions are skipped. System.Version needs two to four numeric parts,
                    // so a value such as "1.2b" throws and ends the loop for the remaining
                    // entries.
                    string versionString = content[i]["gsx$version"]["$t"].Value;
                    if (!versionString.Equals(""))
                    {
                        // For example, with app 1.4.0 a sheet at 1.3 is fetched now, while one at
                        // 2.0 waits until the app reaches 2.0.
                        Version latestDataVersion = new Version(versionString);
                        Version appVersion = new Version(Application.version);

                        // Continue only if app version is greater than target version
                        if (appVersion.CompareTo(latestDataVersion) >= 0) {
                            DownloadNewContent(content[i]);
                        }
                    }
                }
            };
            // A failed list request only leaves the existing cache as it is.
            System.Action failCallback = () => { };
            StartCoroutine(WWW_GET(www, successCallback, failCallback));
        }

        /// <summary>
        /// Only rows whose status reads "update" in any letter case are fetched. The name column
        /// becomes the local file name, and the id column only builds the request.
        /// </summary>
        void DownloadNewContent(JSONNode content)
        {
            string fileName = content["gsx$name"]["$t"].Value;
            string fileId = content["gsx$id"]["$t"].Value;
            string fileVersion = content["gsx$version"]["$t"].Value;
            string fileType = content["gsx$type"]["$t"].Value;
            string fileStatus = content["gsx$status"]["$t"].Value;
            if (fileStatus.ToLower().Equals("update"))
            {
                string dataFile = GetFilePath(fileType, fileName);
                // GetFullPath resolves "..", so a name such as "../../x" lands outside Drive/ and
                // is skipped before any request is made.
                if (!IsInsideRootFolder(dataFile))
                {
                    Debug.LogWarning("Skipping content outside the Drive folder: " + fileType + "/" + fileName);
                    return;
                }

                string fileURL = baseURL + fileId + parametersURL;
                WWW www = new WWW(fileURL);
                System.Action<string> successCallback = (textResponse) => {
                    // The version is recorded and saved before the data file is written.
                    SetFileVersion(fileType, fileName, fileVersion);

                    SaveControlFile();

                    // Creates Drive/<type>/ on first use, and again after a purge has deleted it.
                    Directory.CreateDirectory(Path.GetDirectoryName(dataFile));

                    // If it already exists on app persistent folder, delete it.
                    if (File.Exists(dataFile))
                    {
                        File.Delete(dataFile);
                    }
                    File.WriteAllText(dataFile, textResponse);

                    completedDownloads++;
                };
                System.Action failCallback = () => { };
                
                // Counted when the request starts. completedDownloads rises only on success, so a
                // failure leaves the two counts unequal.
                expectedDownloads++;
                StartCoroutine(WWW_GET(www, successCallback, failCallback));
            }
        }

        /// <summary>
        /// Ordinal prefix test on normalised paths. The root keeps the trailing separator from
        /// "/Drive/", so a sibling folder such as "DriveX" does not match.
        /// </summary>
        static bool IsInsideRootFolder(string filePath)
        {
            string root = Path.GetFullPath(Application.persistentDataPath + rootFolder);
            string full = Path.GetFullPath(filePath);
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Polls once per frame for up to 10 seconds of scaled time. A finished request with no
        /// error passes its body text to successCallback, while an error or a timeout calls
        /// failCallback.
        /// </summary>
        IEnumerator WWW_GET (WWW www, System.Action<string> successCallback, System.Action failCallback)
        {
            float timeOut = 10f;
            float elapsedTime = 0f;
            while ((elapsedTime < timeOut) && !www.isDone)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            if (www.isDone)
            {
                if (www.error == null)
                {
                    // Server successfully returns
                    successCallback(www.text);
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

        /// <summary>
        /// Reads without checking that the file exists. IsAvailable tells whether the path from
        /// GetFilePath exists beforehand.
        /// </summary>
        public static string LoadFile(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
