// Stand-in for Unity's UI graphics (UnityEngine.UI: Graphic, MaskableGraphic, Text, Image, RawImage): plain holders, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
		public bool preserveAspect;
	}

	public class RawImage : MaskableGraphic
	{
	}
}
