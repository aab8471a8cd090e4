/*
 * Suggestion panel kept across scene loads. Show stores the two answer actions, marks the panel
 * shown and adds one to a count kept through PPCache. Confirm or Decline closes the panel and runs
 * one of those actions.
 */
using UnityEngine;
using System;

/// <summary>
/// Suggests a page to the player; counts how many times it was shown.
/// </summary>
public class SuggestionPanel : InstantiatedSingleton<SuggestionPanel> {

	private const string ppShowCount = "suggestionShowCount";

	public enum SuggestionType {
		SHOP
	}

	public SuggestionType Type;
	public bool IsShown;

	private Action onConfirm;
	private Action onDecline;

	public static int GetShowCount() {
		return PPCache.GetInt(ppShowCount, 0);
	}

	public void Show(SuggestionType type, Action confirm, Action decline) {
		Type = type;
		onConfirm = confirm;
		onDecline = decline;
		IsShown = true;
		PPCache.SetInt(ppShowCount, GetShowCount() + 1);
		D.L("SuggestionPanel: " + type);
	}

	public void Confirm() {
		Close(onConfirm);
	}

	public void Decline() {
		Close(onDecline);
	}

	/// <summary>
	/// Both actions are cleared before the chosen one runs, so a repeated click runs nothing, and a
	/// Show made from inside the action keeps its new actions.
	/// </summary>
	private void Close(Action clicked) {
		IsShown = false;
		onConfirm = null;
		onDecline = null;
		if (clicked != null) {
			clicked();
		}
	}
}
