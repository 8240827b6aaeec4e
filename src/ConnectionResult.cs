using System.Collections;
using UnityEngine;

/// <summary>
/// Gets connection results.
/// </summary>
public class ConnectionResult
{
	public delegate void ResultEvent(string content);
	public delegate void ResultStepEvent(int iteration);
	public ResultStepEvent OnStep;
	public ResultEvent OnSucceeded;
	public ResultEvent OnFailed;

	/// <summary>
	/// Gets the content of the given site.
	/// </summary>
	public IEnumerator GetContent(string url, float timeOut = 10f, float checkTime = 0.1f)
	{
		WWW site = new WWW(url);
		float start = Time.time;
		int iteration = 0;

		// Same polling as the ping check: the timeout is only tested after each checkTime wait.
		while (site.isDone == false && Time.time <= start + timeOut)
		{
			//on step
			if(OnStep != null)
			{
				OnStep(iteration++);
			}

			yield return new WaitForSeconds(checkTime);
		}

		//the end
		if(site.isDone && string.IsNullOrEmpty(site.error))
		{
			//succeeded
			if(OnSucceeded != null)
			{
				OnSucceeded(site.text);
			}
		}
		else
		{
			//not reachable = failed
			if(OnFailed != null)
			{
				OnFailed("<none>");
			}
		}
	}
}
