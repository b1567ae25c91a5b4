// Stand-in for the Unity 4.6 engine's UI: the components keep what is set on them and draw nothing.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public enum Type { Simple, Filled }

        public Sprite sprite;
        public Color color = Color.white;
        public Type type;
        public RectTransform rectTransform = new RectTransform();
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}
