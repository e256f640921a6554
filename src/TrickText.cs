using UnityEngine;

/// <summary>
/// A text on the spot naming one trick (the number's type is None); the spot shows one at a time.
/// </summary>
public class TrickText : MonoBehaviour
{
	public TrickHandler.TrickType type;
	bool shown;

	void Start()
	{
		// Hidden only after every Awake, so the spot has found it while it was active.
		gameObject.SetActive(shown);
	}

	public void show(bool enable)
	{
		shown = enable;
		gameObject.SetActive(enable);
	}

	public bool isEnabled()
	{
		return gameObject.activeSelf;
	}
}
