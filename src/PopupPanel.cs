/*
 * Slides a panel between the vertical centres of two guide widgets when a toggle button is
 * released, tracks the open state, and nudges a child window along z to match.
 */
using DG.Tweening;
using UnityEngine;

public class PopupPanel: MonoBehaviour
{
	public	GameObject		toggleButton;
	public	bool			open;
	public	GameObject		childWindow;
	public	UIWidget		topGuide;
	public	UIWidget		bottomGuide;
	public	GameObject		baseObject;

	[HideInInspector]
	public 	UIWidget 		widget;

	void Start()
	{
		open = false;
		widget = GetComponent<UIWidget>();
		// Anchors are cleared so that anchor updates do not pull back the tween-driven position.
		widget.SetAnchor(null);
		widget.ResetAnchors();

		InitToggleButton();
	}
	public void InitToggleButton()
	{
		UIEventListener toggleButtonListener = UIEventListener.Get(toggleButton);
		if(toggleButtonListener)
		{
			toggleButtonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				if(open)
					SlideOut();
				else
					SlideIn();
			};
		}
	}

	public void SlideIn()
	{
		if(open)
			return;

		transform.DOMoveY(topGuide.worldCenter.y, 0.1f).OnComplete(delegate()
		{
			// The child is pushed 15 units on z only once the slide finishes; SlideOut undoes this
			// first, and the open guards keep the two offsets paired.
			if(childWindow != null)
				childWindow.transform.position += new Vector3(0, 0, 15f);
		});
		open = true;
	}

	public void SlideOut()
	{
		if(!open)
			return;

		if(childWindow != null)
			childWindow.transform.position += new Vector3(0, 0, -15f);
		transform.DOMoveY(bottomGuide.worldCenter.y, 0.1f);
		open = false;
	}
}
