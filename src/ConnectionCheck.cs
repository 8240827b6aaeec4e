using UnityEngine;
using System.Collections;

/// <summary>
/// Checks the internet connection.
/// </summary>
public class ConnectionCheck
{
	public delegate void CheckEvent();
	public delegate void CheckStepEvent(int count);
	public CheckEvent OnAvailable;
	public CheckEvent OnCheck;
	public CheckStepEvent OnCheckStep;
	public CheckEvent OnFailed;

	/// <summary>
	/// Tries to ping the given ip address including a time out, a check time value for each step.
	/// </summary>
	public IEnumerator CheckConnection(string ip, float timeOut, float checkTime)
	{
		Ping ping  = new Ping(ip);
		float start = Time.time;
		int checkCount = 0;

		if (OnCheck != null)
		{
			OnCheck();
		}

		// Stops on ping completion or once the timeout has passed; each step waits checkTime, so
		// the timeout is checked only between waits.
		while (ping.isDone == false && Time.time <= start + timeOut)
		{
			//event on step check
			if(OnCheckStep != null)
			{
				OnCheckStep(checkCount++);
			}

			yield return new WaitForSeconds(checkTime);
		}

		//the end
		if(ping.isDone)
		{
			//succeeded
			if(OnAvailable != null)
			{
				OnAvailable();
			}
		}
		else
		{
			//not reachable = failed
			if(OnFailed != null)
			{
				OnFailed();
			}
		}
	}
}
