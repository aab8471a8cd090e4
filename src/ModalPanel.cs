using UnityEngine;
using System;

/// <summary>
/// A message with OK and Cancel; a click raises its event once, then both are cleared.
/// </summary>
public class ModalPanel : InstantiatedSingleton<ModalPanel> {

	public event Action onClickOk;
	public event Action onClickCancel;

	public string Text;
	public string Title;
	public bool IsShown;

	public void ShowModal(string text, string title) {
		Text = text;
		Title = title;
		IsShown = true;
		D.L("ModalPanel: " + title + " " + text);
	}

	public void ClickOk() {
		Close(onClickOk);
	}

	public void ClickCancel() {
		Close(onClickCancel);
	}

	private void Close(Action clicked) {
		IsShown = false;
		onClickOk = null;
		onClickCancel = null;
		if (clicked != null) {
			clicked();
		}
	}
}
