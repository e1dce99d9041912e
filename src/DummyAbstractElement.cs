/*
 * Track element whose Initialize does nothing.
 */
using UnityEngine;

public class DummyAbstractElement : AbstractTrackElement
{
    public override void Initialize()
    {

    }
}
