/*
 * A copy-files build phase, built entirely by PBXBuildPhase from a GUID and a dictionary.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXCopyFilesBuildPhase : PBXBuildPhase
	{
		public PBXCopyFilesBuildPhase( string guid, PBXDictionary dictionary ) : base( guid, dictionary )
		{
		}
	}
}
