// Stands in for the pie-chart mesh component: nothing is drawn, so the pie's filled part is not kept.
using UnityEngine;

public class PiechartMesh : MonoBehaviour {
	public void UpdatePieChartValue(float value) {
	}
}
