/*
 * Holds a vertex AnimationCurve, a curve scale (default 1) and a shear amount (default 0.01).
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro.Examples
{
    public class SkewTextExample : MonoBehaviour
    {
        public AnimationCurve VertexCurve;
        public float CurveScale = 1.0f;
        public float ShearAmount = 0.01f;
    }
}
