/*
 * When player one's input configuration is not keyboard and mouse, it scrolls the ScrollRect
 * content so that a newly selected direct child of the content comes into view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TeamUtility.IO;

public class EnsureScrollRectVisible : MonoBehaviour {

	private RectTransform contentPanel;
	private RectTransform selectedRectTransform;
	private GameObject lastSelected;

	void Update()
	{
		if(InputManager.GetInputConfiguration(PlayerID.One).name != "KeyboardAndMouse") {
			if (contentPanel == null)
			{
				contentPanel = GetComponent<ScrollRect>().content;
			}

			GameObject selected = EventSystem.current.currentSelectedGameObject;
			if(selected == null) {
				return;
			}
			if(selected.transform.parent != contentPanel.transform) {
				return;
			}
			// The position is set only once per new selection, not on every frame.
			if(selected == lastSelected) {
				return;
			}
			
			selectedRectTransform = selected.GetComponent<RectTransform>();
			// A child at local y of -300 with a height of 40 gives an anchored y of 300 - 20 =
			// 280.
			contentPanel.anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, -selectedRectTransform.localPosition.y - selectedRectTransform.rect.height / 2);
			lastSelected = selected;
		}
	}
}
