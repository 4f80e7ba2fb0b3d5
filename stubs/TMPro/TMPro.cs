// Stand-in for TextMeshPro (TMPro): the text components, holding their text.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        /// <summary>
        /// In this stub text is a plain field. In TextMeshPro it is a property whose setter updates
        /// the rendered text.
        /// </summary>
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
