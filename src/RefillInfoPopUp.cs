/*
 * Popup that shows a title and description when SetInfo is called and hides itself on a
 * close-button touch. The handler is attached only while the popup is active.
 */
using UnityEngine;

public class RefillInfoPopUp : MonoBehaviour {

	public SpriteBorderButton closeButton;
	public BravoText title;
	public BravoText description;

	void OnEnable() {
		closeButton.onTouch += CloseButtonClick;
	}

	void OnDisable() {
		closeButton.onTouch -= CloseButtonClick;
	}

	public void SetInfo(string _titleText, string _description) {
		title.SetText(_titleText);
		description.SetText(_description);
		
		gameObject.SetActive(true);
	}

	private void CloseButtonClick(InputManager.TouchCollision _touchCollision) {
		gameObject.SetActive(false);
	}
}
