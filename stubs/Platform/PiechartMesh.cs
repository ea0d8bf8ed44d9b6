// Stands in for the pie-chart mesh component: the pie's filled part is kept as plain state, nothing is drawn.
using UnityEngine;

public class PiechartMesh : MonoBehaviour {
	/// <summary>The filled part of the pie, 0 to 1.</summary>
	public float value;

	public void UpdatePieChartValue(float value) {
		this.value = value;
	}
}
