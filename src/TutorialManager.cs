/*
 * Plays the intro video in the init scene and moves on to the nexus when the video ends or the
 * skip button is pressed. Start launches a coroutine that prepares the video, waits two seconds,
 * then plays it. The video's loopPointReached event is subscribed only while this component is
 * enabled and leads to the same SkipIntro as the button.
 */
using Eltalix;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    private Tutorial tutorial;
    [SerializeField]
    private Image refTutorial;
    [SerializeField]
    private TutorialImages tutorialImages;

    IEnumerator WaitForPreparedVideo()
    {
        tutorial.titleVideo.Prepare();
        // Waiting also ends if an overlay transition begins, so playback can start without
        // preparation having finished.
        while (!tutorial.titleVideo.isPrepared && !NexusManager.IsTransitioningWithOverlay)
        {
            yield return null;
        }
        yield return new WaitForSeconds(2);

        tutorial.PlayVideo();
        yield break;
    }

    void LoopPointReached(VideoPlayer source)
    {
        SkipIntro();
    }

    private void SkipIntro()
    {
        NexusManager.instance.LoadNexus();
    }

    private void OnEnable()
    {
        if (tutorial != null)
            this.tutorial.titleVideo.loopPointReached += LoopPointReached;
    }

    private void OnDisable()
    {
        if (tutorial != null)
            this.tutorial.titleVideo.loopPointReached -= LoopPointReached;
    }

    void Start()
    {
        if(SceneIndices.IsInit(PlayerManager.CurrentSceneIndex))
        {
            StartCoroutine(WaitForPreparedVideo());
        }
    }

    void Update()
    {
        if (InputManager.SkipIntroButton.Status == ButtonStatus.Down)
            SkipIntro();
    }
}
