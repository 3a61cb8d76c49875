/*
 * Exposes one Vector3 field, RotationSpeeds, editable in the Inspector; no behavior.
 */
using UnityEngine;

public class EnvMapAnimator : MonoBehaviour
{
    public Vector3 RotationSpeeds;
}
