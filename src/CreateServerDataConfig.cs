/*
 * Holds a source URL and a ServerDataSave with default values, both editable in the inspector.
 */
using UnityEngine;

public class CreateServerDataConfig : MonoBehaviour {

    public string loadDataFromURL;
    public ServerDataSave dataSave = new ServerDataSave();
}
