/*
 * Base of the build phases of an Xcode project file; each kind of phase is built from its GUID and
 * its dictionary.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXBuildPhase : PBXObject
	{
		public PBXBuildPhase( string guid, PBXDictionary dictionary ) : base( guid, dictionary )
		{
		}
	}
}
