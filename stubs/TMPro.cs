// Stands in for TextMesh Pro: text components that only hold their text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text { get; set; }
    }

    public class TextMeshPro : Component
    {
        public string text { get; set; }
    }
}
