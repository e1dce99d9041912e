/*
 * Declares an empty class in a file that imports the UnityEditor namespace.
 */
using UnityEditor;
using UnityEngine;

public class ExportAssetBundles
{
}
