// The Xcode project writer reads its build phases out of the project's object table.
using UnityEditor.XCodeEditor.AdsLib;
using Xunit;

public class ToolsTests
{
	static PBXDictionary Entry(string _isa)
	{
		PBXDictionary d = new PBXDictionary();
		d.Add("isa", _isa);
		return d;
	}

	[Fact]
	public void BuildPhasesAreTakenByKindAndKeyedByTheirGuid()
	{
		PBXDictionary objects = new PBXDictionary();
		objects.Add("A1", Entry("PBXSourcesBuildPhase"));
		objects.Add("B2", Entry("PBXFrameworksBuildPhase"));
		objects.Add("C3", Entry("PBXSourcesBuildPhase"));

		PBXDictionary<PBXSourcesBuildPhase> sources = new PBXDictionary<PBXSourcesBuildPhase>(objects);
		Assert.Equal(new[] { "A1", "C3" }, sources.Keys);
		Assert.Equal("C3", sources["C3"].guid);

		PBXDictionary<PBXSourcesBuildPhase> merged = new PBXDictionary<PBXSourcesBuildPhase>();
		merged.Add(new PBXSourcesBuildPhase("D4", Entry("PBXSourcesBuildPhase")));
		Assert.Throws<System.ArgumentException>(() => merged.Add(new PBXSourcesBuildPhase("D4", Entry("PBXSourcesBuildPhase"))));
	}
}
