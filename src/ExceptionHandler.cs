/*
 * Once Awake subscribes to Unity's log callback, each logged error or exception is passed with its
 * stack trace to MenuController.ShowError.
 */
using UnityEngine;

public class ExceptionHandler : MonoBehaviour
{
	void Awake()
	{
		Application.logMessageReceived += Handle;     
	}
	
	void Handle(string condition, string stackTrace, LogType type) 
	{ 
		if(type == LogType.Exception || type == LogType.Error)
			MenuController.Instance.ShowError(condition + "\n" + stackTrace);      
	}
}
