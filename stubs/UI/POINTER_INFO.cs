// Stand-in for the UI plug-in's pointer event (POINTER_INFO) and its input delegate (EZInputDelegate).
public struct POINTER_INFO {
	public enum INPUT_EVENT { PRESS, TAP, RELEASE, RELEASE_OFF }

	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
