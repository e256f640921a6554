using UnityEngine;

/// <summary>
/// The spectators below this object: they watch a challenge, gasp at a fall, applaud an attempt
/// and celebrate a won routine.
/// </summary>
public class Crowd : MonoBehaviour
{
	public AudioSource gaspSound;
	bool balancing;

	Spectator[] spectators()
	{
		return GetComponentsInChildren<Spectator>();
	}

	public void init(bool balancing)
	{
		this.balancing = balancing;
		if (gaspSound) gaspSound.Stop();
		foreach (Spectator s in spectators())
			s.init();
	}

	public void gasp()
	{
		if (gaspSound) gaspSound.Play();
	}

	/// <summary>
	/// Applause for the attempt; after a fall from the ball it comes once the gasp is over.
	/// </summary>
	public void fail()
	{
		float wait = balancing ? 1.0f : 0.2f;
		foreach (Spectator s in spectators())
			s.applaud(wait + GameManager.getRandomFloat() * 0.8f, GameManager.getRandomInt() % 2);
	}

	public void celebrate()
	{
		foreach (Spectator s in spectators())
			s.celebrate(GameManager.getRandomFloat() * 0.5f, GameManager.getRandomInt() % 3);
	}
}
