/*
 * Declares the callbacks an object implements to react to gaze entering, leaving or triggering.
 */
using UnityEngine;
using UnityEngine.EventSystems;



public interface IGvrGazeResponder
{
    void OnGazeEnter();

    void OnGazeExit();

    void OnGazeTrigger();
}
