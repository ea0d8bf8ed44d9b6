using UnityEngine;

public partial class CanvasIAPPlatformManager : IIAPPlatformManager 
{
}
