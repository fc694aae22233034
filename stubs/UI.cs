// Stand-in for Unity UI (Text, Image, Toggle, Slider): plain values, nothing drawn.
namespace UnityEngine.UI {
    public class Text : MonoBehaviour {
        public string text;
        public Color color;
    }

    public class Image : MonoBehaviour {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Toggle : MonoBehaviour {
        public bool isOn;
    }

    public class Slider : MonoBehaviour {
        public float maxValue = 1, value;
    }
}
