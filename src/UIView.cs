using UnityEngine;

/// <summary>
/// Menu switcher; each child Animator is a view, and index 0 is the closed state.
/// </summary>
public class UIView : MonoBehaviour
{
    // Opened views counter
    private static int openedViews;

    // Whether any menu view is open
    public static bool menuOpen
    {
        // Static counter shared by all UIView instances.
        get { return openedViews > 0; }
    }

    int OpenedHash = Animator.StringToHash("Opened");
    int currentView = 0;

    Animator[] views;

    void Awake()
    {
        // Get Animator components in children objects
        views = GetComponentsInChildren<Animator>();

        // Reset controller
        currentView = 0;
        // The first call re-opens view 0 and lowers the count, and the clamp below keeps it from
        // going negative.
        OpenView(0);
    }

    public void OpenView(int view)
    {
        // Close last view
        views[currentView].SetBool(OpenedHash, false);
        views[currentView].GetComponent<CanvasGroup>().interactable = false;
        views[currentView].GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Open new view
        int lastView = currentView;
        currentView = view;
        views[currentView].SetBool(OpenedHash, true);
        views[currentView].GetComponent<CanvasGroup>().interactable = true;
        views[currentView].GetComponent<CanvasGroup>().blocksRaycasts = true;

        // Count opened views: a switch between two open views leaves the count as it is
        openedViews += (currentView > 0 ? (lastView > 0 ? 0 : 1) : -1);
        openedViews = openedViews >= 0 ? openedViews : 0;
    }    
}
