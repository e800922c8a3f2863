// Stand-in for Unity's UI controls (UnityEngine.UI: Selectable, Button, Scrollbar, InputField): plain holders; events only fire from code.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Scrollbar : Selectable
	{
		public float value;
	}

	// The text shows in its textComponent, as typed.
	public class InputField : Selectable
	{
		string value = "";
		public Text textComponent { get; set; }
		public string text
		{
			get { return value; }
			set { this.value = value ?? ""; if (textComponent != null) textComponent.text = this.value; }
		}
	}
}
