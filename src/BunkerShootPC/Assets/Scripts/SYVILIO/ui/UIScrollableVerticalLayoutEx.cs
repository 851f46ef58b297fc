using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop's list layout: its children can be read and cleared, and it can be scrolled to an offset.
/// </summary>
public class UIScrollableVerticalLayoutEx : UIScrollableVerticalLayout {
	public bool allowScroll = true;

	public UIScrollableVerticalLayoutEx(int spacing) : base(spacing) {
	}

	public IList<UIObject> Children {
		get { return _children.AsReadOnly(); }
	}

	/// <summary>Removes every child, from the toolkit too when asked.</summary>
	public void Clear(bool removeFromManager) {
		foreach (UIObject child in _children.ToArray()) {
			removeChild(child, removeFromManager);
		}
	}

	/// <summary>Scrolls the list down by offset pixels.</summary>
	public void scrollTo(int offset) {
		_scrollPosition = offset;
		layoutChildren();
	}
}
