using UnityEngine;

/// <summary>
/// The horizontal strip of costume pages, scrolled so one page fills the view.
/// </summary>
public class ScreenSwipe : MonoBehaviour {
	public RectTransform container;
	public RectTransform[] pages;

	[HideInInspector]
	public int actualPage;

	/// <summary>
	/// Scrolls the strip to that page (clamped to the pages there are), the way GameControl moves
	/// its panels: the container goes to minus the page's position.
	/// </summary>
	public void GoToScreen(int page){
		actualPage = Mathf.Clamp (page, 0, pages.Length - 1);
		container.anchoredPosition = new Vector2 (-pages [actualPage].anchoredPosition.x, container.anchoredPosition.y);
	}
}
