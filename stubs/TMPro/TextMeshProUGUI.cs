// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: a TMP label on a UI canvas. All of its state is
// in TMP_Text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
