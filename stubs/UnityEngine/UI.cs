// Stand-in for UnityEngine.UI.Text (the Unity UI cannot be had here): keeps the text it is given, draws nothing.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField]
        private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
