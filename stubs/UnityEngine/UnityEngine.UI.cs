// Stand-in for Unity (namespace UnityEngine.UI): the UI components of the scene, holding their values.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// Setting isOn raises no onValueChanged here, unlike Unity.
        /// </summary>
        public bool isOn { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}
