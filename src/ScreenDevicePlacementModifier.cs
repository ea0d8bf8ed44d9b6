/*
 * In Awake, shifts a transform by the x and y offsets of the first DeviceModifier whose family
 * matches the current device type; z is kept, and nothing moves if none matches. Matching compares
 * the device type's name, stripped of its resolution tags, with the family enum's name.
 */
using System;
using UnityEngine;

[Serializable]
public class DeviceModifier
{
	public DeviceFamily deviceFamily;

	public float xOffset;

	public float yOffset;
}
public class ScreenDevicePlacementModifier : MonoBehaviour
{
	public DeviceModifier[] deviceModifiers;

	private Transform _transform;

	private void OnEnable()
	{
	}

	private void Awake()
	{
		_transform = base.transform;
		DeviceType usedDeviceType = IglooAppManager.GetUsedDeviceType();
		foreach (DeviceModifier deviceModifier in deviceModifiers)
		{
			if (GetDeviceFamilyNameFromDeviceType(usedDeviceType) == deviceModifier.deviceFamily.ToString())
			{
				_transform.position = new Vector3(_transform.position.x + deviceModifier.xOffset, _transform.position.y + deviceModifier.yOffset, _transform.position.z);
				break;
			}
		}
	}

	private string GetDeviceFamilyNameFromDeviceType(DeviceType deviceType)
	{
		return deviceType.ToString().Replace("MediumRes", string.Empty).Replace("HighRes", string.Empty)
			.Replace("LowRes", string.Empty);
	}
}
