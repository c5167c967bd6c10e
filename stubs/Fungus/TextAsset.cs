// Stand-in for UnityEngine.TextAsset (the asset Fungus's Localization reads its CSV from): a text, no file.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string content = "";

        TextAsset() { }

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text { get { return content; } }
    }
}
