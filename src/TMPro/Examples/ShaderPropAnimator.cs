/*
 * Stores a glow AnimationCurve and a frame value; no behavior.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class ShaderPropAnimator : MonoBehaviour
    {
        public AnimationCurve GlowCurve;
        public float m_frame;
    }
}
