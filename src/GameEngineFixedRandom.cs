/*
 * A deterministic generator shared through the lazily created Instance. Seed sets the state, and
 * every draw advances it one step, so a given seed replays the same sequence for all callers.
 */
using System;

// a fixed sequence pseudo-random number implementation

/// @ingroup GameEngine
///
public class GameEngineFixedRandom
{
	private long holdrand;
   	private GameEngineFixedRandom()
    {
        holdrand = 0;
    }
	
    private static GameEngineFixedRandom instance;

    public static GameEngineFixedRandom Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameEngineFixedRandom ();
            }

			return instance;
		}
    }

	public void Seed(int seed)
	{
		holdrand = seed;
	}
	
	public int Random()
	{
		// Returns bits 16-30 of the new state, so the value is 0..32767. After Seed(0), the first
		// call gives 2531011 >> 16 = 38.
		long result = ((holdrand = (holdrand * 214013) + 2531011) >> 16) & 32767;
		return (int)result;
	}

	public int Random(int from, int to)
	{
		// Both bounds are inclusive. An empty range still consumes a draw, so later values stay in
		// step.
		if (to <= from)
		{
			Random();
			return from;
		}
		else
		{
			return from + Random() % (to - from + 1);
		}
	}

	public float Random(float from, float to)
	{
		// The bounds are truncated to four decimals. Random(0.5f, 1.5f) draws an int from
		// 5000..15000 and scales it back by 0.0001.
		from *= 10000;
		to *= 10000;

		var _from = (int)from;
		var _to = (int)to;

		var result = Random(_from, _to);

		return result * 0.0001f;
	}

	public bool RandomBool()
	{
		var rand = Random();

		return (rand % 2 == 1);
	}

	// probability 0-100%
	public bool RandomBool(int chance)
	{
		var rand = Random(0, 99);

		return (rand < chance);
	}
}
