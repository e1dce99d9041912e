/*
 * Abstract Unity component whose subclasses give a reward for a given mission.
 */
using UnityEngine;

public abstract class BravoAbstractReward : MonoBehaviour
{
    public abstract void GiveReward(BravoMission _mission);
}
