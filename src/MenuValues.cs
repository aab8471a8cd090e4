/// <summary>
/// The car the shop opens on.
/// </summary>
public static class PanelShopManager {
	public static int startCarId;
}

/// <summary>
/// The menu panel to open, and the side it comes in from.
/// </summary>
public static class TransitionMenu {

	public enum align {
		top,
		bottom,
		left,
		right
	}

	public static int panel;
	public static align panelAlign;

	public static void setPanel(int panelIndex, align from) {
		panel = panelIndex;
		panelAlign = from;
	}
}

/// <summary>
/// Whether the level list button answers.
/// </summary>
public static class LevelListButton {
	public static bool activeBtn = true;
}
