/*
 * Empty component that serves only as a scene-wide singleton reached through Instance.
 */
using UnityEngine;

public class ApeRageCamera : Singleton<ApeRageCamera>
{
}
