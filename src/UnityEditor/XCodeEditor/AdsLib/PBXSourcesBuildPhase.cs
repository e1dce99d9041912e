/*
 * A sources build phase, built entirely by PBXBuildPhase from a GUID and a dictionary.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXSourcesBuildPhase : PBXBuildPhase
	{
		public PBXSourcesBuildPhase( string guid, PBXDictionary dictionary ) : base( guid, dictionary )
		{
		}
	}
}
