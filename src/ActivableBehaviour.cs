/*
 * Base class for things that can be switched on and off. Subclasses set Active and then call
 * ToggleItem. ToggleItem shows the ObjectWhenActive list and hides the ObjectWhenDisable list when
 * Active is true, and does the reverse when it is false.
 */
using UnityEngine;

public abstract class ActivableBehaviour : MonoBehaviour
{
	public abstract void Activate();

	public abstract void Desactivate();

	protected void ToggleItem()
	{
		foreach (GameObject item in this.ObjectWhenActive)
		{
			item.SetActive(this.Active);
		}
		foreach (GameObject item in this.ObjectWhenDisable)
		{
			item.SetActive(!this.Active);
		}
	}

	[SerializeField]
	private GameObject[] ObjectWhenActive;

	[SerializeField]
	private GameObject[] ObjectWhenDisable;

	[SerializeField]
	protected bool Active;
}
