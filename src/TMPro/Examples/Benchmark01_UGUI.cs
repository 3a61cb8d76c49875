/*
 * Holds settings for a text benchmark: a mode number, a target Canvas and two fonts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro.Examples
{
    public class Benchmark01_UGUI : MonoBehaviour
    {
        public int BenchmarkType = 0;
        public Canvas canvas;
        public TMP_FontAsset TMProFont;  // TextMeshPro Font Asset
        public Font TextMeshFont;         // Regular Font
    }
}
