using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves from the playing scene to another one behind a fade out.
/// </summary>
public class SceneTransitionHelper : MonoBehaviour
{
    // Reference
    public UIFader fader;

    // Seconds between the fade out and the load
    public float duration = 4.0f;

    // Start is called before the first frame update
    private void Start()
    {
        if (fader == null)
        {
            fader = FindObjectOfType<UIFader>();
        }
    }

    public void FadeToScene(string sceneName)
    {
        StartCoroutine(FadeAndLoad(sceneName));
    }

    IEnumerator FadeAndLoad(string sceneName)
    {
        fader.FadeOut();
        yield return new WaitForSeconds(duration);
        SceneManager.LoadScene(sceneName);
    }
}
