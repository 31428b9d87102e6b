/*
 * Stand-in for the Unity engine's UI components (UnityEngine.UI): the values that the scene
 * script sets and reads, nothing drawn.
 */
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
        public bool raycastTarget = true;
        float fill = 1f;

        /// <summary>Kept between 0 and 1, as the engine does.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = System.Math.Clamp(value, 0f, 1f);
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}
