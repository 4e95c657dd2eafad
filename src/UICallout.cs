/*
 * Toggles between an add and a restore child button and, while the add button shows, cycles its
 * Animator's "bounce" flag: Waiting clears it and waits timeout seconds, then Bounce sets it for
 * two seconds and calls Animate to restart Waiting.
 */
using UnityEngine;
using System.Collections;

public class UICallout : MonoBehaviour {
    
    public GameObject buttonAdd, buttonRestore;
    public Animator anim;

    public float timeout;
    public bool animate = true;

    public UICallout() {
    }

    // Use this for initialization
    void Start () {
        if (buttonAdd == null) {
            buttonAdd = transform.Find("ButtonAdd").gameObject;
        }
        if (buttonRestore == null) {
            buttonRestore = transform.Find("ButtonRestore").gameObject;
        }
        // This sets animate to true, so the check below always starts the loop whatever value was
        // assigned beforehand.
        SetActiveButton("add");
        if (anim == null)
            anim = buttonAdd.GetComponent<Animator>();
        // A zero or negative timeout becomes 10 seconds.
        if (timeout <= 0)
            timeout = 10;
        
        if (animate)
            Animate();                       
    }

    // Update is called once per frame
    void Update () {

    }


    public void SetActiveButton(string id) {
        // Case-insensitive; any other id shows the restore button.
        if (id.ToLower().Equals("add")) {
            this.animate = true;
            this.buttonAdd.SetActive(true);
            this.buttonRestore.SetActive(false);
        } else {
            this.animate = false;
            this.buttonAdd.SetActive(false);
            this.buttonRestore.SetActive(true);
        }
    }

    public void Animate() {
        // Each call starts its own endless cycle, so repeated calls run parallel loops.
        StartCoroutine(Waiting());
    }

    //*** Coroutines

    IEnumerator Bounce() {
        if (buttonAdd.activeInHierarchy)
            anim.SetBool("bounce", true);
        yield return new WaitForSeconds(2f);
        Animate();           
    }

    IEnumerator Waiting() {
        if (buttonAdd.activeInHierarchy)
            anim.SetBool("bounce", false);
        yield return new WaitForSeconds(timeout);
        StartCoroutine(Bounce());         
    }

    public override string ToString() {
        return base.ToString() + "\n";
    }
}
