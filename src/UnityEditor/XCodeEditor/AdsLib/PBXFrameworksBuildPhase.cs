/*
 * A frameworks build phase, built entirely by PBXBuildPhase from a GUID and a dictionary.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXFrameworksBuildPhase : PBXBuildPhase
	{
		public PBXFrameworksBuildPhase( string guid, PBXDictionary dictionary ) : base( guid, dictionary )
		{
		}
	}
}
