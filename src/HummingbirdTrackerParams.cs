/*
 * Defines string constants for tracker parameter names. Each value equals its name.
 */
using UnityEngine;

public class HummingbirdTrackerParams {
	public const string AppInstallId			= "AppInstallId";
	public const string GameSessionId			= "GameSessionId";
	public const string SelectedBoosters		= "SelectedBoosters";
	public const string IAPItem					= "IAPItem";
	public const string IGIPItem				= "IGIPItem";
}
