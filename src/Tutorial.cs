/*
 * Wraps a title VideoPlayer and a tutorial image. PlayVideo and StopVideo do nothing when no
 * player is assigned, and StopVideo stops only a playing video; ShowTutorial and HideTutorial
 * toggle the image's active state.
 */
using UnityEngine;
using UnityEngine.Video;

public class Tutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject tutorialImage;
    public VideoPlayer titleVideo;

    public void PlayVideo ()
    {
        if (titleVideo != null)
            titleVideo.Play();
    }

    public void StopVideo ()
    {
        if (titleVideo != null)
            if (titleVideo.isPlaying)
                titleVideo.Stop();
    }

    public void ShowCallToAction ()
    {
        titleVideo.targetMaterialRenderer = null;
    }

    void ShowTutorial ()
    {
        tutorialImage.SetActive(true);
    }

    void HideTutorial ()
    {
        tutorialImage.SetActive(false);
    }
}
