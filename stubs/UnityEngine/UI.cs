// Plain stand-in for Unity's UI components (UnityEngine.UI Image, Text, RawImage): not the library.
// Nothing is drawn; the components only hold what the game sets.

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
        public Color color = Color.white;
    }
}
