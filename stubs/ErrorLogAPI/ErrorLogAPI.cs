// Stands in for the crash report model of the error-log web service client (MyCivAPIClient.Model.ErrorLogAPI).
using System;

/// <summary>
/// A crash report: the exception, where it happened, the selection at that time and the saved
/// game. It is sent as JSON by Global.CallMyCivAPIErrorLog.
/// </summary>
[Serializable]
public class ErrorLogAPI
{
	public string message;
	public string stackTrace;
	public string platform;
	public string method;
	public string className;
	public string version;
	public int unitSelected;
	public int citySelected;
	public int lastUnitSelected;
	public int lastCitySelected;
	public int lastTargetUnitSelected;
	public int lastTargetCitySelected;
	/// <summary>The content of the game saved when the crash happened.</summary>
	public string savedGame;
}
