/*
 * Base for components that lay themselves out again after AppDirector sees the screen size change.
 */
using UnityEngine;

public abstract class BasicUI : MonoBehaviour
{
	public abstract void UpdateSize();
}
