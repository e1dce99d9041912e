/*
 * A resources build phase, built entirely by PBXBuildPhase from a GUID and a dictionary.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXResourcesBuildPhase : PBXBuildPhase
	{
		public PBXResourcesBuildPhase( string guid, PBXDictionary dictionary ) : base( guid, dictionary )
		{
		}
	}
}
