/*
 * Defines string constants that name tracker events. Each constant's value is its own name.
 */
using UnityEngine;

public class HummingbirdTrackerEvent {
	public const string FirstAppStart 			= "FirstAppStart";
	public const string AppStart				= "AppStart";
	public const string GameSessionStarted		= "GameSessionStarted";
	public const string GameSessionEnded		= "GameSessionEnded";
	public const string GameSessionAborted		= "GameSessionAborted";
	public const string IAP						= "IAP";
	public const string IGIP					= "IGIP";
}
