/*
 * Tracks the elapsed time of its Animator's base-layer state and raises "camera" events carrying
 * that value when its trigger methods run.
 */
using UnityEngine;

public class CameraTracker : MonoBehaviour
{
    // private variables
    private Animator anim;
	private int frame;

	// private methods
	void Start ()
    {
		if (anim == null)
		{
			anim = GetComponent<Animator>();
		}
        frame = 0;
    }

    void Update()
    {
        AnimatorStateInfo animatorState = anim.GetCurrentAnimatorStateInfo(0);
		if (animatorState.length != Mathf.Infinity)
        {
			// This is normalizedTime times length, floored: halfway through a state of length 4
			// gives 2. An infinite length keeps the last value.
			frame = Mathf.FloorToInt(animatorState.normalizedTime * animatorState.length);
        }
    }

    void OnTriggerPause()
    {
        EventManager.TriggerEvent("camera", "pause", frame);
    }

    void OnTriggerResume()
    {
        EventManager.TriggerEvent("camera", "play", frame);
    }

    void OnTriggerSkip()
    {
        EventManager.TriggerEvent("camera", "skip", frame);
    }

    void OnTriggerHint()
    {
        // Hint sends a fixed 1 rather than the frame.
        EventManager.TriggerEvent("camera", "hint", 1);
    }
}
