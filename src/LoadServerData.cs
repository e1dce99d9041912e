/*
 * Keeps the server-driven settings in sync between a local JSON file and a copy downloaded from
 * serverURL. Awake starts the download coroutine and then loads the local file, raising
 * onLoadedServerData if the file exists. When the download arrives, it replaces the local copy if
 * its version is the same or newer, is written back to the file, and raises the event again. Other
 * code reads the result through the static Instance.
 */
using System;
using UnityEngine;
using System.Collections;

public class LoadServerData : MonoBehaviour {
    private const string SAVE_NAME = "ServerData";
    private const int NUMBER_OF_RETRYS_FOR_FUSE_CONFIG = 100;

    public string serverURL;
    [HideInInspector] public ServerDataSave serverDataSave;

    private ServerDataSave previousSavedData;

    private DataStore<ServerDataSave> dataStore;
    /// <summary>
    /// Set by the most recent Awake and cleared in OnDestroy; Awake does not check for duplicates.
    /// </summary>
    private static LoadServerData instance;
    public static LoadServerData Instance { get { return instance; } }

    public delegate void HasLoadedServerData();
    public event HasLoadedServerData onLoadedServerData;

    void Awake() {
        Debug.Log("LoadServerData Awake");
        instance = this;

        dataStore = new DataStore<ServerDataSave>();
        // The coroutine runs until its first yield here, so the request is sent before the local
        // file is read. The version comparison happens after the download, when serverDataSave
        // already holds the local copy.
        StartCoroutine(LoadServerFile());
        serverDataSave = dataStore.Retrieve(SAVE_NAME);
        if (serverDataSave != null) {
            if (onLoadedServerData != null) {
                onLoadedServerData();
            }
            Debug.Log("-------- Loaded config file from local -----  version " + serverDataSave.VersionNumberProperty);
        }

        DontDestroyOnLoad(gameObject);
    }

    //*********** PRIVATE METHODS

    private void LoadLocalData() {
        Debug.Log("SERVER LoadLocalData");

        DataStore<ServerDataSave> dataStore = new DataStore<ServerDataSave>();
        serverDataSave = dataStore.Retrieve(SAVE_NAME);

        // A missing file yields a fresh default object, and storing it back means the file exists
        // afterwards.
        if (serverDataSave == null) {
            Debug.LogWarning("NO SAVED DATA FOUND, CREATING A NEW ONE");
            serverDataSave = new ServerDataSave();
        }

        dataStore.Store(serverDataSave, SAVE_NAME);
    }

    private void SaveToLocalData() {
        Debug.Log("SERVER SaveToLocalData");

        // Nothing is written while no data has been loaded or created.
        if (serverDataSave == null) {
            Debug.LogError("You must call LoadGame first before saving data");
        }
        else {
            DataStore<ServerDataSave> dataStore = new DataStore<ServerDataSave>();
            dataStore.Store(serverDataSave, SAVE_NAME);
        }
    }

    private IEnumerator LoadServerFile() {
        // Seconds elapsed since this fixed UTC instant change on every call, so no two requests
        // share the same URL.
        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
        string url = this.serverURL + "?p=" + timestamp;

        WWW www = new WWW(url);

        yield return www;

        string downloadedData = www.text;
        www.Dispose();
        var savedDataAux = dataStore.RetrieveDirecltyFormTextFile(downloadedData);
        bool saveNewFile = false;
        // A null result from deserializing the downloaded text leaves the local data untouched.
        if (savedDataAux != null) {
            if (serverDataSave != null) {
                // Equal versions also count as new: local 3 and server 3 replace the local copy
                // and raise the event, while local 4 and server 3 keep the local one.
                if (serverDataSave.VersionNumberProperty <= savedDataAux.VersionNumberProperty) {
                    //app data version number is lower than the server data version number so we should load the new one.	
                    saveNewFile = true;
                }
                else {
                    Debug.Log("Current server saved version is newer than server");
                }
            }
            else {
                Debug.Log("There is no local server save file");
                saveNewFile = true;
            }

            if (saveNewFile) {
                this.serverDataSave = savedDataAux;
                dataStore.Store(this.serverDataSave, SAVE_NAME);
                if (onLoadedServerData != null) {
                    onLoadedServerData();
                }
                Debug.Log("---------------" +
                          "\tConfig file downloaded " +
                          "---------------- version " + serverDataSave.VersionNumberProperty);
            }
        }
        else {
            Debug.Log("Server file not loaded");
        }
    }

    private void OnDestroy() {
        instance = null;
    }
}
