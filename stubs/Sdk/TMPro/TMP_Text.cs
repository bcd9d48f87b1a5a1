// SDK stand-in: TextMeshPro's TMP_Text (holds its text, colour and font material; draws nothing).
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Material fontSharedMaterial { get; set; }
	}
}
