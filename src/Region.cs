/*
 * Describes a circular area of the world and its sky gradient. The helpers test whether a point is
 * inside the range, measure distance past the edge and check direction, and MaterialSetSkyColor
 * writes the region's colours, blended toward noMansLandColor by a distance value, into a sky
 * material.
 */
using UnityEngine;

public class Region : MonoBehaviour
{
    public enum Location {ToriGate, BridgeIsland, MoonShackIsland};
    public enum Shape { Circle, Square }

    public Location location = Location.ToriGate;
    public Shape rangeShape = Shape.Circle;
    public float range;
    public bool isNoMansLand = false;

    // References to colors to lerp between
    public Color bottomColor, midColor, topColor, noMansLandColor;
    [Range(0, 1)]
    [Tooltip("Location where the bottom section of the world ends and where the mid secton begins. Remember, Bottom Section End must be <= Mid Section End")]
    public float bottomSectionEnd;

    [Range(0, 1)]
    [Tooltip("Location where the mid section of the world ends and where the top secton begins. Remember, Mid Section End must be >= Bottom Section End")]
    public float midSectionEnd;

    public float dirLeeway = 0.5f;
    // Can be a point or the bird, if we need it to be somethign else
    // we can make a seperate function
    public bool PointInRange(Vector3 point, float buffer=0)
    {
        // Only circles are tested: a point counts as inside within range minus buffer, e.g. range
        // 10 and buffer 2 accept points up to 8 units away; any other shape returns true.
        if (rangeShape == Shape.Circle)
        {
            return Vector3.Distance(transform.position, point) <= range - buffer;
        }
        return true;
    }

    public float DistanceFrom(Vector3 point)
    {
        // Negative inside the circle, zero on its edge, positive outside.
        return Vector3.Distance(transform.position, point) - range;
    }

    public bool ObjectFacingCenter(Vector3 point, Vector3 dir)
    {
        // dirToCenter points from the region centre out to the point, so the dot product is
        // negative when dir heads back toward the centre; values up to dirLeeway count as facing
        // it.
        Vector3 dirToCenter = point - transform.position;
        return Vector3.Dot(dir, dirToCenter) <= dirLeeway;
    }

    public void MaterialSetSkyColor(Material m, float distance)
    {
        m.SetFloat("_DistanceFrom", distance);
        // Color.Lerp clamps distance to 0–1: 0 gives the region's own colours and 1 gives pure
        // noMansLandColor.
        m.SetColor("_BottomColor", Color.Lerp(bottomColor, noMansLandColor, distance));
        m.SetColor("_MidColor", Color.Lerp(midColor, noMansLandColor, distance));
        m.SetColor("_TopColor", Color.Lerp(topColor, noMansLandColor, distance));
        m.SetFloat("_BottomEnd", bottomSectionEnd);
        m.SetFloat("_MidEnd", midSectionEnd);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
