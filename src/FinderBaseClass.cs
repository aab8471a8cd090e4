using UnityEngine;

/// <summary>
/// Finds the children of this object by path, such as "player1/Name", and their widgets.
/// </summary>
public class FinderBaseClass : MonoBehaviour {

	protected GameObject getGO(string path) {
		return transform.Find(path).gameObject;
	}

	protected UILabel getLabel(string path) {
		return getGO(path).GetComponent<UILabel>();
	}

	protected UISprite getSprite(string path) {
		return getGO(path).GetComponent<UISprite>();
	}

	protected UITexture getTexture(string path) {
		return getGO(path).GetComponent<UITexture>();
	}
}
