/*
 * UI element that logs its own name after the base selection handling.
 */
using UnityEngine;

public class UIButton : UIElement
{

	public override void OnSelect ()
	{
        base.OnSelect();
		Debug.Log (name);
	}
}
