// Stand-in for Unity's UI text (UnityEngine.UI.Text): it keeps the text that the screen would show.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
