/*
 * Points a sibling VideoPlayer at the URL in Path on Start and copies its playing state into
 * IsPlaying every frame for inspection. PlayVideo enables audio track 0, then prepares and plays
 * the video.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Video;

public class VideoStreamer : MonoBehaviour
{
    public string Path;

    [ReadOnly]
    public bool IsPlaying;
    
    private VideoPlayer vid;
    void Start()
    {
        vid = GetComponent<VideoPlayer>();
        vid.url = Path;
    }

    private void Update()
    {
        IsPlaying = vid.isPlaying;
    }

    public void PlayVideo()
    {
        vid.SetTargetAudioSource(0, vid.GetTargetAudioSource(0));
        vid.EnableAudioTrack(0, true);
        vid.Prepare();
        vid.Play();
    }
}
