/*
 * A message box that shows its content in a Text. It ignores button clicks made during a scene
 * transition or coming from a sender that isn't the EventSystem's current selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class MessageBox : global::MessageBoxBase
	{
		public Text textMessage;

		protected override string GetContentDisplayText()
		{
			return textMessage.text;
		}

		protected override void UpdateContentDisplay()
		{
			textMessage.text = content;
		}

		protected override void AttachButtonEventHandler(GameObject button)
		{
		}

		protected override void DetachButtonEventHandler(GameObject button)
		{
		}

		public override void OnButtonClick(GameObject sender)
		{
			if(global::SceneManager.IsTransitioning()) {
				return;
			}
			
			if(EventSystem.current.currentSelectedGameObject != sender)
			{
				return;
			}

			base.OnButtonClick(sender);
		}
	}
}
