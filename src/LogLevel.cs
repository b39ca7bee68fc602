using UnityEngine;

/// <summary>
/// Verbosity rises with value, so each level shows what lower levels show.
/// </summary>
public enum LogLevel {
	None,						//Turns off all logs
	ErrorsAndInitialisation,	//Show error logs and initialisation only
	Warnings,					//Show errors and warnings
	All,						//Show all logs
}
