/*
 * Tracks a power value and shows it one of three ways, in this order of preference: a pie-chart
 * mesh, a truncated bar sprite with an edge sprite that follows the fill, or a text line. Every
 * method that changes power or the maximum calls UpdateBar, so the display follows each change.
 * Start sets the starting power and records the edge base point that UpdateBar offsets from. When
 * decreasePowerPerSecond is positive, Start also runs a coroutine that drains that amount once a
 * second for the life of the object.
 */
using UnityEngine;
using System.Collections;

public class PowerBar : MonoBehaviour 
{
	public bool truncateRight = true;
	public float decreasePowerPerSecond = 0.0f;
	public float maxPower = 1000.0f;
	public SpriteText outputText = null;
	public string 	barName 		= "Bar";
	
	private float 	_currentPower = 0.0f;
	public float 	startPower	  = 0.0f;
	
	private int _fillCount = 0;
	public PackedSprite		barEdgeSprite;
	public PackedSprite		barSprite;
	
	public bool usePieChartInsteadOfSprite = false;
	public PiechartMesh pieChartMesh;
	
	private Vector3 _edgeSpriteStartPosition;
	
	void Start()
	{
		_currentPower = startPower;
		
		if(barEdgeSprite != null)
		{	
			if(truncateRight)
				barEdgeSprite.transform.localPosition = new Vector3
				(
					barEdgeSprite.transform.localPosition.x,
					0.0f,
					0.01f
				);
			else
				barEdgeSprite.transform.localPosition = new Vector3
				(
					barEdgeSprite.transform.localPosition.y,
					0.0f,
					0.01f
				);
		}
		
		// The edge base point is half the bar height below the bar's local position. This line
		// reads barSprite, so barSprite must be assigned even when the pie chart or the text
		// display is used.
		_edgeSpriteStartPosition = barSprite.transform.localPosition + Vector3.down * (barSprite.height / 2.0f);
	

		if(decreasePowerPerSecond > 0.0f)
		{
			StartCoroutine( "DecreasePowerPerSecondCR" );
		}
		
		UpdateBar();
	}
	
	public void Clear()
	{
		_currentPower = 0.0f;
		UpdateBar();
	}
	
	public bool IsFilled
	{
		get {return _currentPower >= maxPower;}
	}
	
	public void ConsumePower()
	{
		// Removes one full bar and keeps any overflow: with maxPower 1000 and power 1300, 300
		// remains. A result below zero becomes zero.
		_currentPower -= maxPower;
		if(_currentPower < 0.0f)
			_currentPower = 0.0f;
		UpdateBar();
	}
	
	void OnDestroy()
	{
		
	}
	
	IEnumerator DecreasePowerPerSecondCR()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			AddPower(-decreasePowerPerSecond);
		}
	}
	
	public void SetMaximum(float max)
	{
		maxPower = max;
		UpdateBar();
	}
	
	public void AddPower(float amount)
	{
		float newVal = _currentPower + amount;
		// A change that would go below zero is ignored rather than clamped: at power 5,
		// AddPower(-10) leaves 5. There is no upper cap, so power can pass maxPower.
		if(newVal >= 0)
			_currentPower = newVal;
		UpdateBar();
	}
	
	public float CurrentPower
	{
		get { return _currentPower; }
	}
	
	public void SetPower(float amount)
	{
		if(_currentPower != amount)
		{
			float newVal = amount;
			if(newVal >= 0)
				_currentPower = newVal;
			UpdateBar();
		}
	}
	
	float GetProgressPercent()
	{
		// Not clamped, so power above maxPower gives a fraction over 1, and a maxPower of zero
		// divides by zero.
		return _currentPower / maxPower;
	}
	
	void UpdateBar()
	{
		if(usePieChartInsteadOfSprite && pieChartMesh != null)
		{
			// The pie chart gets the empty fraction: 250 of 1000 passes 0.75.
			pieChartMesh.UpdatePieChartValue(1.0f - GetProgressPercent());	
		}
		else if(barSprite != null)
		{
			float progressPercent = GetProgressPercent();
			if(truncateRight)
				barSprite.TruncateRight(progressPercent);
			else
				barSprite.TruncateTop(progressPercent);
			
			if(barEdgeSprite != null)
			{
				Vector3 barEdgeOffset;
				
				if(truncateRight)
					barEdgeOffset = (Vector3.right * (progressPercent * barSprite.width));
				else
					barEdgeOffset = (Vector3.up * (progressPercent * barSprite.height));
	
				barEdgeSprite.transform.localPosition = _edgeSpriteStartPosition  + barEdgeOffset;
			}
		}
		else
		{
			outputText.Text = barName + ": " + _currentPower.ToString() + "/" + maxPower.ToString();
		}
	}
	
}
