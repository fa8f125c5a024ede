// Stand-in for TextMeshPro's 3D text component.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value; }
    }
}
