/*
 * Enumerations that pick a collision group source and a point input.
 */
using UnityEngine;

public enum CollisionGroupDef
{
	None,
	PresetFile,
	Manually
}

public enum FSShapePointInput
{
	Vector2List,
	Transform
}
