/*
 * Abstract message box built on ViewController. Show stores the text, the button set and a result
 * callback, then opens the view, and ActivateView refreshes the content and button visibility once
 * the view object is active. Subclasses render the text and attach click handling to each assigned
 * button on enable, detaching it on disable. OnButtonClick maps the clicked object to a
 * MessageBoxResult, passes it to the callback and by default closes the box. The close button
 * closes without calling the callback.
 */
using UnityEngine;
using System;

public abstract class MessageBoxBase : ViewController {


	#region Singleton

	private static MessageBoxBase _instance;

	/// <summary>
	/// Found with FindObjectOfType on first access and cached. It returns null when none exists. A
	/// destroyed instance compares equal to null under Unity's operator, so the search runs again.
	/// </summary>
	public static MessageBoxBase instance {
		get {
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType<MessageBoxBase>();
			}

			return _instance;
		}
	}

	#endregion

	#region Editor

	public GameObject buttonOk;		
	public GameObject buttonYes;
	public GameObject buttonNo;
	public GameObject buttonCancel;
	public GameObject buttonClose;
	
	public bool closeViewOnButtonSelected = true;

	#endregion

	protected string content;
	protected MessageBoxButtons buttonsType;
	protected Action<MessageBoxResult> resultHandler;

	public object contentTag { get; set; } // for reference only

	
	protected abstract string GetContentDisplayText();
	protected abstract void UpdateContentDisplay();

	protected abstract void AttachButtonEventHandler (GameObject button);
	protected abstract void DetachButtonEventHandler (GameObject button);


	#region Unity lifecycle

	/// <summary>
	/// Null slots are skipped, so any subset of the five buttons may be assigned.
	/// </summary>
	protected virtual void OnEnable () {
		GameObject[] buttons = {
			buttonOk, 
			buttonYes, 
			buttonNo,
			buttonCancel,
			buttonClose
		};

		foreach (var button in buttons) {
			if (button != null)
				AttachButtonEventHandler(button);
		}
	}

	protected virtual void OnDisable () {
		GameObject[] buttons = {
			buttonOk, 
			buttonYes, 
			buttonNo,
			buttonCancel,
			buttonClose
		};
		
		foreach (var button in buttons) {
			if (button != null)
				DetachButtonEventHandler(button);
		}
	}

	#endregion


	public void Show (string content, MessageBoxButtons buttonsType, Action<MessageBoxResult> resultHandler) {
		this.content = content;
		this.buttonsType = buttonsType;
		this.resultHandler = resultHandler;

		Show();
	}

	/// <summary>
	/// Unlike Show, this updates the box in place without a state check or a view transition.
	/// </summary>
	public void ChangeContentAndButtons (string content, MessageBoxButtons buttonsType, Action<MessageBoxResult> resultHandler) {
		this.content = content;
		this.buttonsType = buttonsType;
		this.resultHandler = resultHandler;
		
		UpdateContentDisplay();
		UpdateButtonDisplay();
	}
	
	protected override void ActivateView () {		
		base.ActivateView();
		
		UpdateContentDisplay();
		UpdateButtonDisplay();
	}

	protected void ToggleButton (GameObject button, bool visible) {
		if (button != null)
			button.SetActive(visible);
	}

	protected void UpdateButtonDisplay () {
		// Does nothing while the view is inactive; ActivateView calls it again after activation,
		// so a button set chosen while closed still applies.
		if (view.gameObject.activeInHierarchy) {
			// buttonClose is never toggled here, and a buttonsType not handled below leaves the
			// current visibility unchanged.
			switch (buttonsType) {
				case MessageBoxButtons.None:
					ToggleButton(buttonOk, false);
					ToggleButton(buttonYes, false);
					ToggleButton(buttonNo, false);
					ToggleButton(buttonCancel, false);
					break;
				case MessageBoxButtons.Ok:
					ToggleButton(buttonOk, true);
					ToggleButton(buttonYes, false);
					ToggleButton(buttonNo, false);
					ToggleButton(buttonCancel, false);
					break;
				case MessageBoxButtons.YesNo:
					ToggleButton(buttonOk, false);
					ToggleButton(buttonYes, true);
					ToggleButton(buttonNo, true);
					ToggleButton(buttonCancel, false);
					break;
				case MessageBoxButtons.Cancel:
					ToggleButton(buttonOk, false);
					ToggleButton(buttonYes, false);
					ToggleButton(buttonNo, false);
					ToggleButton(buttonCancel, true);
					break;
			}
		}
	}

	protected void RaiseMessageBoxButtonSelectedEvent (MessageBoxResult result) {
		if (resultHandler != null)
			resultHandler(result);
	}

	public virtual void OnButtonClick (GameObject sender) {
		// ViewController locks during show and close transitions, so clicks made while the box is
		// animating are dropped.
		if (isLocked)
			return;

		if (sender == buttonClose) {
			Close();
			return;
		}

		// A sender that matches none of the buttons reports MessageBoxResult.None to the handler.
		var result = MessageBoxResult.None;

		if (sender == buttonOk) {
			result = MessageBoxResult.Ok;
		} else if (sender == buttonYes) {
			result = MessageBoxResult.Yes;
		} else if (sender == buttonNo) {
			result = MessageBoxResult.No;
		} else if (sender == buttonCancel) {
			result = MessageBoxResult.Cancel;
		}

		RaiseMessageBoxButtonSelectedEvent(result);

		// The handler has already run at this point; Close itself is refused unless the view is
		// Ready and unlocked.
		if (closeViewOnButtonSelected)
			Close();
	}
}
