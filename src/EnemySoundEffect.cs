/*
 * Plays the enemy's sight sound through the `SoundEffect` base class.
 */
using UnityEngine;

public class EnemySoundEffect : SoundEffect
{
	public void SeePlayer()
	{
		PlaySound("Enemy_SeePlayer");
	}
}
