/*
 * Pauses game input when the loading overlay starts and resumes it whenever the overlay is
 * disabled.
 */
using UnityEngine;

public class LyLoad : MonoBehaviour
{
    private void Start()
    {
        XMonoSingleton<Game>.Instance.OnPause();
    }

    private void OnDisable()
    {
        XMonoSingleton<Game>.Instance.OnResume();
    }

    public void DisableSelf()
    {
        gameObject.SetActive(false);
    }
}
