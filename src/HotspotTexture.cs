/*
 * Each frame, moves this orthographic camera to an offset from the target along one world axis
 * chosen by projection; the offset, twice the view size, is stored in a static field shared by
 * every instance.
 */
using UnityEngine;

public class HotspotTexture : MonoBehaviour {

	static public float distance = 1;
	public enum CameraProjection  { front, lateral, longitudinal }

	public Transform target;
	public CameraProjection projection;	

	private Camera cam;

	void Start(){
		cam = this.GetComponent<Camera>();
	}
	
	/// <summary>
	/// Runs after Update, so the camera follows target moves made this frame.
	/// </summary>
	void LateUpdate () {
		// For example, an orthographicSize of 5 gives an offset of 10 units.
		distance = cam.orthographicSize * 2;

		if (projection == CameraProjection.front){
			transform.position = new Vector3 (target.position.x, target.position.y,  target.position.z + distance);
		} else if (projection == CameraProjection.lateral){
			transform.position = new Vector3 (target.position.x + distance, target.position.y, target.position.z);
		} else if (projection == CameraProjection.longitudinal) {
			transform.position = new Vector3 (target.position.x, target.position.y + distance, target.position.z);
		}
	}
}
