// Stand-in for Unity's UI components (not Unity's code): plain values that the host prints.
namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Component {
        public float fillAmount = 1;
    }

    public class Button : Component {
        public bool interactable = true;
    }
}
