/*
 * Presents an on/off state by showing one of two buttons. The visible onButton calls TurnOff and
 * offButton calls TurnOn, and each may forward to a named method on another script. A release over
 * or off either button shows the current state again through the input delegate; UpdateVisibleButton
 * swaps which button and which label text are shown.
 */
using UnityEngine;

public class OnOffButton : MonoBehaviour
{
	public SpriteText onOffLabel;
	public UIButton onButton;
	public string onText;
	public UIButton offButton;
	public string offText;
	public bool turnedOn;
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvokeWhenOn = string.Empty;
    public string methodToInvokeWhenOff = string.Empty;
    /// <summary>
    /// When true, TurnOff leaves the state and the callbacks untouched.
    /// </summary>
    public bool oneWay = false;

	// Use this for initialization
	void Start ()
	{
		onButton.scriptWithMethodToInvoke = this;
		offButton.scriptWithMethodToInvoke = this;
		
		onButton.methodToInvoke = "TurnOff";
		offButton.methodToInvoke = "TurnOn";
		
		onButton.SetInputDelegate (InputDelegate);
		offButton.SetInputDelegate (InputDelegate);
		
		// Applies the Inspector value of turnedOn before any input arrives.
		UpdateVisibleButton ();
	}
	
	// Hide
	public void Hide(bool tf)
	{
		onButton.Hide(tf);
		offButton.Hide(tf);
		onOffLabel.Hide(tf);
	}

	// Touches
	void InputDelegate (ref POINTER_INFO ptr)
	{
		switch (ptr.evt) 
        {
        	// Both release events only show the current state again; a tap changes it through
        	// TurnOn or TurnOff.
        	case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
				UpdateVisibleButton ();
				break;
			default:
				break;
		}
	}

	public void SetButtonState(bool onState)
	{
		turnedOn = onState;
		UpdateVisibleButton ();
	}
	
	public void TurnOn()
	{
		SetButtonState(true);
        if( scriptWithMethodToInvoke != null )
        	scriptWithMethodToInvoke.Invoke(methodToInvokeWhenOn, 0);
	}
	
	public void TurnOff()
	{
		if( !oneWay )
		{
			SetButtonState(false);
        	if( scriptWithMethodToInvoke != null )
        		scriptWithMethodToInvoke.Invoke(methodToInvokeWhenOff, 0);
		}
	}
	
	void UpdateVisibleButton()
	{
		if( turnedOn )
		{
			onButton.Hide(false);
			offButton.Hide(true);
			if( onOffLabel != null )
			  onOffLabel.Text = onText;
		}
		else
		{
			onButton.Hide(true);
			offButton.Hide(false);
			if( onOffLabel != null )
			  onOffLabel.Text = offText;
		}
	}
}
