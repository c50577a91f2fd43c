// Stands in for Unity's TextMeshPro package API: a plain text holder.
using UnityEngine;

namespace TMPro {
    public class TextMeshProUGUI : Behaviour {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36;
    }
}
