// Stand-in for Unity's UI event system types (UnityEngine.EventSystems): no pointer device, so events only come from code.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 delta;
	}
}
