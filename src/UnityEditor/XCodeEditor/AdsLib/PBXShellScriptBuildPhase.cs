/*
 * A shell-script build phase, built entirely by PBXBuildPhase from a GUID and a dictionary.
 */
namespace UnityEditor.XCodeEditor.AdsLib
{
	public class PBXShellScriptBuildPhase : PBXBuildPhase
	{
		public PBXShellScriptBuildPhase( string guid, PBXDictionary dictionary ) : base( guid, dictionary )
		{
		}
	}
}
