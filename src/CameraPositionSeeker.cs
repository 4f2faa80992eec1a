using UnityEngine;

/// <summary>
/// Eases the flight camera toward the bird's camera holder, sitting further back the faster the
/// bird flies between flightSpeed and maxSpeed.
/// </summary>
public class CameraPositionSeeker : MonoBehaviour
{
    public Transform target;
    public float followSpeed = 5;
    public float maxPullBack = 5;

    float speedPercent;

    public void SetBirdSpeed(float currentSpeed, float flightSpeed, float maxSpeed)
    {
        speedPercent = Mathf.Clamp01((currentSpeed - flightSpeed) / (maxSpeed - flightSpeed));
    }

    void LateUpdate()
    {
        Vector3 goal = target.position - target.forward * (maxPullBack * speedPercent);
        transform.position = Vector3.Lerp(transform.position, goal, followSpeed * Time.deltaTime);
        transform.rotation = target.rotation;
    }
}
