/*
 * Adds a stored local position, rotation and scale to a recyclable object; Scale starts at one.
 */
using UnityEngine;

public class CommonEffect : RecyclableGameObject
{
    public Vector3 Position;

    public Vector3 EulerAngle;

    public Vector3 Scale = Vector3.one;
}
