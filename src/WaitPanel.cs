using UnityEngine;
using System;

/// <summary>
/// The waiting modal, with its text and a cancel button that raises onClickCancel once.
/// </summary>
public class WaitPanel : InstantiatedSingleton<WaitPanel> {

	public event Action onClickCancel;

	public bool IsShown;

	private string text;

	public string Text {
		get { return text; }
		set {
			text = value;
			D.L("WaitPanel: " + value);
		}
	}

	public void ShowModal(string text, bool animated) {
		Text = text;
		IsShown = true;
	}

	public void CloseModal() {
		IsShown = false;
	}

	public void ClickCancel() {
		Action cancel = onClickCancel;
		onClickCancel = null;
		CloseModal();
		if (cancel != null) {
			cancel();
		}
	}
}
