using System;

/// <summary>
/// Seeds for the battle's random generators; each seed is recorded in the replay so a replay plays the same.
/// </summary>
public static class BattleRandom
{
	private static readonly Random seedSource = new Random();

	public static int NewRandomSeed()
	{
		lock (seedSource)
		{
			return seedSource.Next();
		}
	}
}
