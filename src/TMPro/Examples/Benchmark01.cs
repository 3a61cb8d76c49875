using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark01 : MonoBehaviour
    {
        /// <summary>
        /// This is a plain int, so any value is accepted; it defaults to 0.
        /// </summary>
        public int BenchmarkType = 0; // Text Mesh vs TMP
        public TMP_FontAsset TMProFont;  // TextMeshPro Font Asset
        public Font TextMeshFont;         // Regular Font
    }
}
