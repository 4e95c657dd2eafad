/*
 * Drives Animator parameters and mesh shapes every frame, in the editor too through
 * ExecuteInEditMode. The door, valve and vocals components measure their distance from a
 * GameObject named "VRCamera" and feed it to their Animator, next to aperture-driven rotations or
 * blend shapes. The opacity component instead sets a fade flag when EventManager raises
 * "animation-opacity". Lookups are cached in Start, so the named objects must exist by then.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DoorAnimation : UnityEngine.MonoBehaviour {
	
	[Range(0.0f,1.0f)]
	public float aperture = 0;
	public float angle = 90.0f;
	private Animator anim;
	private Vector3 heading;
	private float distance;
	private Transform ldoor;
	private Transform rdoor;
	private GameObject cam;
	
	void Start(){
		// Both child doors and the camera must be found here, or Update throws on every frame.
		ldoor = transform.Find("co-interface-door-left");
		rdoor = transform.Find("co-interface-door-right");
		cam = GameObject.Find("VRCamera");
		anim = GetComponent<Animator>();
	}
	
	void Update(){
		heading = gameObject.transform.position - cam.transform.position;
		distance = heading.magnitude;
		anim.SetFloat("distance", distance);
		anim.SetFloat("aperture", aperture);
		// The halves turn in opposite directions about Z by angle times aperture, e.g. aperture
		// 0.5 and angle 90 give -45 and +45 degrees.
		ldoor.localRotation = Quaternion.Euler(0,0,-angle*aperture);
		rdoor.localRotation = Quaternion.Euler(0,0,angle*aperture);
	}
}

[ExecuteInEditMode]
public class OpacityAnimation : UnityEngine.MonoBehaviour {
    public float ratio = 0.001f;
    public float opacity = 1.0f;

    private Animator anim;
    private Bounds bounds;
    private float distance;
    private GameObject cam;
	
	void Start(){
        anim = GetComponent<Animator>();
		EventManager.StartListening("animation-opacity",HandleAnimationOpacity);
	}

	void Update(){
		
	}

	/// <summary>
	/// Names ending in "inside" fade outer parts, and names ending in "outside" fade inner parts.
	/// For example, "outer-inside" sets fade true and "inner-inside" sets it false. A name ending
	/// in neither leaves fade unchanged.
	/// </summary>
	private void HandleAnimationOpacity(string name, int val){
		if (name.EndsWith("inside")){
			if (name.Contains("outer")){
				anim.SetBool("fade",true);
			} else {
				anim.SetBool("fade",false);
			}
		} else if (name.EndsWith("outside")){
			if (name.Contains("inner")){
				anim.SetBool("fade",true);
			} else {
				anim.SetBool("fade",false);
			}
		}
	}
}


[ExecuteInEditMode]
public class ValveAnimation : UnityEngine.MonoBehaviour {
	
	[Range(0.0f,100.0f)]
	public float aperture = 0;
	private SkinnedMeshRenderer[] valves;
	private Animator anim;
	private Vector3 heading;
	public float distance;
	private GameObject cam;
    private float scale;
	
	void Start(){
		anim = GetComponent<Animator>();
		cam = GameObject.Find("VRCamera");
		valves = GetComponentsInChildren<SkinnedMeshRenderer>();
        // Needs an object named SceneController; the measured distance is divided by its scale, so
        // a scale of 0 gives an infinite distance.
        SceneController sc = GameObject.Find("SceneController").GetComponent("SceneController") as SceneController;
        scale = sc.scale;
	}
	
	void Update(){
		heading = gameObject.transform.position - cam.transform.position;
        distance = heading.magnitude/scale;
		anim.SetFloat("distance", distance);
		anim.SetFloat("aperture", aperture);
		foreach (SkinnedMeshRenderer valve in valves){
			valve.SetBlendShapeWeight(0,aperture);
		}
	}
}


[ExecuteInEditMode]
public class VocalsAnimation : UnityEngine.MonoBehaviour {
	
	[Range(0.0f,100.0f)]
	public float aperture = 0;
	private SkinnedMeshRenderer[] valves;
	private Animator anim;
	private Vector3 heading;
	private float distance;
	private GameObject cam;
	
	void Start(){
		anim = GetComponent<Animator>();
		cam = GameObject.Find("VRCamera");
		valves = GetComponentsInChildren<SkinnedMeshRenderer>();
	}
	
	void Update(){
		// Distance is measured from the first renderer's bounds centre, so at least one
		// SkinnedMeshRenderer child is required. It is not divided by a scene scale, and aperture
		// goes only to the blend shapes.
		heading = valves[0].bounds.center - cam.transform.position;
		distance = heading.magnitude;
		anim.SetFloat("distance", distance);
		foreach (SkinnedMeshRenderer valve in valves){
			valve.SetBlendShapeWeight(0,aperture);
		}
	}
}
