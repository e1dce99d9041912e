/*
 * Base of every object of an Xcode project file: its GUID, the key it is stored under, and the
 * dictionary of its values.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXObject
	{
		public string guid;

		protected PBXDictionary data;

		public PBXObject( string guid, PBXDictionary dictionary )
		{
			this.guid = guid;
			this.data = dictionary;
		}
	}
}
