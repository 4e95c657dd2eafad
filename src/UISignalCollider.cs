using UnityEngine;

/// <summary>
/// Pushes the linked signal away from other "Signal" colliders by storing the offset between them.
/// </summary>
public class UISignalCollider : MonoBehaviour
{
    // Target collider
    public Collider signalCollider;

    // Associated signal
    public GameObject signalObject;

    // Signal handler
    private UISignal signal;

    // Start is called before the first frame update
    private void Start()
    {
        if (signalCollider == null)
        {
            signalCollider = GetComponent<Collider>();
        }

        if (signalObject != null)
        {
            signal = signalObject.GetComponent<UISignal>();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag.Equals("Signal") && signal != null)
        {
            // The offset is kept after contact ends; it is only overwritten by later overlaps.
            signal.collisionVector = (other.transform.position - transform.position);
        }
    }
}
