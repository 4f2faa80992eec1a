/*
 * Marks a spherical zone, sized by the object's x scale, that carries its own three sky colors and
 * band limits. PositionInRange tests a point and also gives its distance divided by the range,
 * while DistanceFrom is negative inside the zone. MaterialSetSkyColor blends the given colors
 * toward this zone's by percent.
 */
using UnityEngine;

public class SkyColorCenterPoint : MonoBehaviour {
	public Color bottomColor;
	public Color midColor;
	public Color topColor;

	[Range(0,1),Tooltip("Location where the bottom section of the world ends and where the mid secton begins. Remember, Bottom Section End must be <= Mid Section End")]
	public float bottomSectionEnd;
	[Range(0,1), Tooltip("Location where the mid section of the world ends and where the top secton begins. Remember, Mid Section End must be >= Bottom Section End")]
	public float midSectionEnd;


	float range;

	public void Start() {
		range = transform.localScale.x;
	}

	public bool PositionInRange(Vector3 point, out float normalizedDistance) {
		// Start must run first to set range. With range 50, a point 25 away gives 0.5 and true.
		normalizedDistance = Vector3.Distance(transform.position, point) / range;
		return normalizedDistance < 1;
	}

	public float DistanceFrom(Vector3 point) {
		return Vector3.Distance(transform.position, point) - range;
	}

	public void MaterialSetSkyColor(Material m, Color bottom, Color mid, Color top, float percent) {
		m.SetColor("_BottomColor", Color.Lerp(bottom, bottomColor, percent));
		m.SetColor("_MidColor", Color.Lerp(mid, midColor, percent));
		m.SetColor("_TopColor", Color.Lerp(top, topColor, percent));
		m.SetFloat("_BottomEnd", bottomSectionEnd);
    m.SetFloat("_MidEnd", midSectionEnd);
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.black;
		Gizmos.DrawWireSphere(transform.position, range);
	}

	void OnDestroy() {
		// Refreshes the selector's cached list, unless the selector is already gone.
		SkyColorSelector selector = FindObjectOfType<SkyColorSelector>();
		if (selector != null) {
			selector.UpdateSkyColorPoints();
		}
	}
}
