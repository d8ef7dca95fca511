// Stand-in for the outside vector-shape renderer RageSpline: a component that keeps its outline
// colour and draws nothing.
using UnityEngine;

public class RageSpline : MonoBehaviour {
	public Color outlineColor1;

	/// <summary>Rebuilds nothing: there is no shape to draw.</summary>
	public void RefreshMesh() {
	}
}
