/*
 * Saves and loads one object of type T as a JSON file through JsonFx, by default under the
 * persistent data path as a name plus the .json extension. Retrieve and the string-based loader
 * both keep their last result in ObjectTray and return it. GetPath builds every default path and
 * creates the folder when it is missing.
 */
using System.IO;
using UnityEngine;
using JsonFx.Json;

public class DataStore<T> {
    private string currentFilePath = Application.persistentDataPath + "/";
    private string extension = ".json";  // It must include DOT 

    /// <summary>
    /// Starts as default(T). Retrieve leaves it unchanged when the file is missing, so it then
    /// returns the previous result, which is null for a class T that was never loaded.
    /// </summary>
    public T ObjectTray { get; private set; }

    public DataStore() {
    }

    public void Store(T objectToStore, string fileName) {
        string filePath = GetPath(fileName);

        // File.CreateText replaces an existing file, so Store overwrites rather than appends.
        using (TextWriter writer = File.CreateText(filePath)) {
            writer.Write(JsonWriter.Serialize(objectToStore));
        }
    }

    /// <summary>
    /// Writes to the exact path given; no extension is added and no folder is created.
    /// </summary>
    public void StoreAtPath(T _objectToStore, string _filenameAndPath) {
        using (TextWriter writer = File.CreateText(_filenameAndPath)) {
            writer.Write(JsonWriter.Serialize(_objectToStore));
        }
    }

    public T Retrieve(string _fileName) {
        string filePath = GetPath(_fileName);
        FileInfo fileInfo = new FileInfo(filePath);

        Debug.Log("DATA PATH: " + Application.dataPath);

        // Only logs the application data path and a Documents folder relative to it; the file that
        // gets loaded does not depend on them.
        FileInfo fileInfoAux = new FileInfo(Application.dataPath + "/../../Documents/");
        Debug.Log("OLD PATH: " + fileInfoAux.Exists + " " + fileInfoAux.FullName + " " + fileInfoAux.Directory);

        Debug.Log("LOADING FILE FROM: " + filePath);
        if (fileInfo.Exists) {
            using (TextReader reader = new StreamReader(filePath)) {
                ObjectTray = JsonReader.Deserialize<T>(reader.ReadToEnd());
            }
        }
        else {
            Debug.LogWarning(filePath + " not found");
        }

        return ObjectTray;
    }

    public T RetrieveDirecltyFormTextFile(string _fileString) {
        ObjectTray = JsonReader.Deserialize<T>(_fileString);
        return ObjectTray;
    }

    /// <summary>
    /// Deletes only an existing file before storing, so Delete never logs its missing-file error
    /// from here.
    /// </summary>
    public void Update(T objectToUpdate, string fileName) {
        string filePath = GetPath(fileName);
        FileInfo fileInfo = new FileInfo(filePath);
        if (fileInfo.Exists) {
            this.Delete(fileName);
        }

        this.Store(objectToUpdate, fileName);
    }

    public void Delete(string fileName) {
        string filePath = GetPath(fileName);
        FileInfo fileInfo = new FileInfo(filePath);
        if (fileInfo.Exists) {
            fileInfo.Delete();
        }
        else {
            Debug.LogError("You can not delete " + filePath + " because it does not exist.");
        }
    }

    private string GetPath(string objectId) {
        // For example, objectId ServerData gives the persistent data path, a slash, then
        // ServerData.json.
        string filePath = currentFilePath + objectId + extension;

        // In case of the directory do not exist, make it!
        DirectoryInfo dir = new DirectoryInfo(currentFilePath);
        if (!dir.Exists) {
            dir.Create();
        }

        return filePath;
    }
}
