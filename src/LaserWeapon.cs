/*
 * The weapon of the robot, the drones, the helicopter and the track lasers: it fires the laser
 * bullet it holds. Loading, readiness, shots and their events are all WeaponAbstract's.
 */
public class LaserWeapon : WeaponAbstract
{
}
