/*
 * A base component whose OnSelect hook does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class UIElement : MonoBehaviour
{

	public virtual void OnSelect ()
	{
	}
}
