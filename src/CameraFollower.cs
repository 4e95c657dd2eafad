/*
 * Keeps this object trailing a tracker that Awake creates from a prefab and places under the same
 * parent. LateUpdate eases a target point toward the tracker, eases the object toward that point,
 * then blends its up and forward toward the tracker's. Movement, orientation and rotation speeds
 * are recomputed every frame from the gap and angle between the two, and the scene controller's
 * speed scales movement. The disabled flag, or a gap over 10 units, snaps the object onto the
 * tracker.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    public GameObject cameraTrackerPrefab;
    public float movementSpeed = 5.0f;
    public float rotationSpeed = 2.5f;
    public float orientationSpeed = 5.0f;
    public bool disabled = false;

    private Transform cameraTracker;
	private Vector3 towardsTracker;
	private Vector3 target;
	private SceneController sceneController;

    void Awake()
    {
        sceneController = FindObjectOfType<SceneController>();
        cameraTracker = Instantiate(cameraTrackerPrefab).transform;
        cameraTracker.name = "CameraTracker";
        cameraTracker.parent = transform.parent;
    }

	void LateUpdate()
    {
        // When disabled, the camera snaps to the tracker and the smoothing below is skipped.
        if (disabled)
        {
            transform.position = cameraTracker.position;
            transform.forward = cameraTracker.forward;
            // Keeping target on the tracker means smoothing resumes from there once disabled is
            // cleared.
            target = cameraTracker.position;
            return;
        }

		// The target point moves at twice movementSpeed, so the object lags a point that already
		// lags the tracker.
		target = Vector3.Lerp(target, cameraTracker.position, Time.deltaTime * movementSpeed * 2);

		towardsTracker = target - transform.position;
		if (towardsTracker.magnitude > 10f)
		{
			transform.position = cameraTracker.position;
			transform.forward = cameraTracker.forward;
			target = cameraTracker.position;
		}
		UpdateMovementSpeed (towardsTracker);
		transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * movementSpeed);

		UpdateOrientationSpeed ();
        Vector3 orientation = Vector3.Lerp(transform.up, cameraTracker.up, Time.deltaTime * orientationSpeed);

		UpdateRotationSpeed (towardsTracker);
		// Vector3.Lerp clamps t at 1, and rotationSpeed stays between 1 and 5 when it starts in
		// that range, so forward equals the tracker's forward; the easing happens in the
		// Quaternion.Lerp below.
		Vector3 forward = Vector3.Lerp(transform.forward, cameraTracker.forward, rotationSpeed);

		Quaternion newRotation = Quaternion.LookRotation(forward, orientation);
		transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, Time.deltaTime * rotationSpeed);
    }

	void UpdateMovementSpeed(Vector3 towardsTracker)
    {
		float clampedSpeed = Mathf.Clamp (sceneController.speed, 0.5f, 3f);
        float lerpFactor = Mathf.Clamp01(towardsTracker.magnitude/1.5f);
        // Gaps under 1.5 blend from 5 toward twice the speed times the gap, e.g. gap 0.75 at speed
        // 1 gives 3.25; gaps of 1.5 or more give that product outright, e.g. gap 3 gives 6.
        float speed = Mathf.Lerp(5f, 2f * clampedSpeed * towardsTracker.magnitude, lerpFactor);
        movementSpeed = Mathf.Lerp(movementSpeed, speed, Time.deltaTime * clampedSpeed);
    }

	void UpdateOrientationSpeed()
    {
        Debug.DrawLine(cameraTracker.position, cameraTracker.position - cameraTracker.forward * 10, Color.green);
        // Aligned up vectors give 0, perpendicular ones 0.5 and a speed of 95, and opposite ones 1
        // and a speed of 180.
        float lerpFactor = Mathf.Abs(Vector3.Dot(transform.up, cameraTracker.up) - 1) * 0.5f;
        float speed = Mathf.Lerp(10f, 180f, lerpFactor);
        orientationSpeed = Mathf.Lerp(orientationSpeed, speed, Time.deltaTime * 30);
    }

    void UpdateRotationSpeed(Vector3 towardsTracker)
    {
        Debug.DrawLine(cameraTracker.position, cameraTracker.position + cameraTracker.up * 10, Color.red);
        // The factor is 0 when the object faces away from the target point and 1 when it faces it;
        // a zero gap normalizes to a zero vector, giving 0.5 and a speed of 3.
        float lerpFactor = Mathf.Abs(Vector3.Dot(transform.forward, -towardsTracker.normalized) - 1) * 0.5f;
        float speed = Mathf.Lerp(1f, 5f, lerpFactor);
        rotationSpeed = Mathf.Lerp(rotationSpeed, speed, Time.deltaTime);
    }
}
