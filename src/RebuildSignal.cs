using System;
using System.Collections;

/// <summary>
/// The signal reconstruction puzzle: one fixed level of the Be a Good Citizen grid, run by
/// RebuildSignalPuzzle and by Reconstruction assets.
/// </summary>
public class RebuildSignal : BeAGoodCitizen
{
	/// <summary>
	/// Plays the level, then waits for onLevelComplete(level) when given, then calls onComplete.
	/// </summary>
	public IEnumerator StartReconstruction(int level, int seed, Func<int, IEnumerator> onLevelComplete, Action onComplete)
	{
		yield return StartCoroutine(base.StartReconstruction(level, seed, null));

		if (onLevelComplete != null)
		{
			yield return StartCoroutine(onLevelComplete.Invoke(level));
		}

		onComplete?.Invoke();
	}
}
