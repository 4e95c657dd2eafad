using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the scene's buttons: a pointer click runs TriggerEvent and pointer (gaze) enter and exit
/// run TriggerOnEnterEvent and TriggerOnExitEvent.
/// </summary>
public class UIButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    // References
    public Transform cameraReference;
    public AudioSource audioSource;

    // Start is called before the first frame update
    protected void Start()
    {
        // Get references
        if (cameraReference == null)
        {
            cameraReference = GameObject.Find("MainCamera").transform;
        }

        // Audio source
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        TriggerEvent();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TriggerOnEnterEvent();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TriggerOnExitEvent();
    }

    /// <summary>
    /// Raises the "navigation" event named by this button's object, e.g. "pause" or "exit".
    /// </summary>
    public virtual void TriggerEvent()
    {
        PlaySound();
        EventManager.TriggerEvent("navigation", gameObject.name, 0);
    }

    public virtual void TriggerOnEnterEvent()
    {
    }

    public virtual void TriggerOnExitEvent()
    {
    }

    public void PlaySound()
    {
        if (audioSource != null)
        {
            audioSource.Play();
        }
    }
}
