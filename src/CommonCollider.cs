/*
 * RecyclableGameObject that also holds a position, an Euler rotation and a scale that defaults to
 * one.
 */
using UnityEngine;

public class CommonCollider : RecyclableGameObject
{
    public Vector3 Position;
    public Vector3 EulerAngle;
    public Vector3 Scale=Vector3.one;
}
