// Stand-in for the uSequencer cut-scene plug-in: the attributes that name an event in the editor.
using System;

[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
	public USequencerEventAttribute(string _eventPath)
	{
	}
}

[AttributeUsage(AttributeTargets.Class)]
public class USequencerFriendlyNameAttribute : Attribute
{
	public USequencerFriendlyNameAttribute(string _friendlyName)
	{
	}
}
