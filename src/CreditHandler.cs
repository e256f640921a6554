using UnityEngine;

/// <summary>
/// The player's credits, spent on LockedItems.
/// </summary>
public class CreditHandler : MonoBehaviour
{
	public int credits;

	public int getCredits()
	{
		return credits;
	}

	/// <summary>
	/// A negative n spends credits; the balance never goes below zero.
	/// </summary>
	public void addCredits(int n)
	{
		credits = Mathf.Max(0, credits + n);
	}
}
