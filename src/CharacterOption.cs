using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One choice of a juggler's costume; the value is what the save keeps. Listeners hear when a
/// state is shown or hidden.
/// </summary>
public abstract class CharacterOption : MonoBehaviour
{
	public interface Listener
	{
		void onStateChanged(int state, bool enable);
	}

	List<Listener> listeners = new List<Listener>();

	public abstract int getValue();
	public abstract void setValue(int value);
	public abstract void next();
	public abstract void previous();

	public void addListener(Listener listener)
	{
		if (!listeners.Contains(listener))
			listeners.Add(listener);
	}

	protected void onStateChanged(int state, bool enable)
	{
		foreach (Listener listener in listeners.ToArray())
			listener.onStateChanged(state, enable);
	}
}
