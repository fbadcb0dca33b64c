using UnityEngine;

/// <summary>
/// A drop-down list made of buttons: the button shows buttonContent, a click on it opens or closes
/// the list of listContent under it, and a click on an item selects it and closes the list.
/// </summary>
public class ComboBox {

	public GUIContent buttonContent;
	public GUIContent[] listContent;
	public int SelectedItemIndex;

	private Rect rect;
	private Rect listRect;
	private GUIStyle style;
	private bool isClickedComboButton = false;

	public ComboBox(Rect rect, GUIContent buttonContent, GUIContent[] listContent) {
		this.rect = rect;
		this.buttonContent = buttonContent;
		this.listContent = listContent;
		Reset();
		}

	public bool isClicked() {
		return isClickedComboButton;
		}

	public float getListHeight() {
		return listRect.height;
		}

	public void SetStyle(GUIStyle style) {
		this.style = style;
		}

	public void SetRect(Rect rect) {
		this.rect = rect;
		}

	/// <summary>
	/// Lays the list out under the rect last set, one item as tall as the button.
	/// </summary>
	public void Reset() {
		listRect = new Rect(rect.x, rect.yMax, rect.width, rect.height * listContent.Length);
		}

	public void Show() {
		if (GUI.Button(rect, buttonContent, style))
			isClickedComboButton = !isClickedComboButton;

		if (!isClickedComboButton)
			return;

		for (int i = 0; i < listContent.Length; ++i) {
			if (GUI.Button(new Rect(listRect.x, listRect.y + rect.height * i, listRect.width, rect.height), listContent[i], style)) {
				SelectedItemIndex = i;
				buttonContent = listContent[i];
				isClickedComboButton = false;
				}
			}
		}
	}
