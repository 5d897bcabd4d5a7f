/*
 * Plays a video on the skybox viewer and manages its audio. PlayVideo fades the screen to black
 * and routes the video's sound through the narration audio source, fading it up from silence. It
 * then prepares and plays the clip and hands itself to the viewer. When the clip ends, the
 * viewer's ExitVideo fades the volume down and calls Stop. Start subscribes to the end-of-clip
 * event and OnDestroy unsubscribes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class SkyboxVideoObject : MonoBehaviour
{
	[SerializeField]
	private VideoPlayer _videoPlayer;
	private float _defaultVolume;

	[SerializeField]
	private Video3DLayoutType _video3DLayout = Video3DLayoutType.OVER_UNDER;

	private void Start()
	{
		if(_videoPlayer)
		{
			_videoPlayer.loopPointReached += LoopPointReached;
		}

		// Volume is read from the player's first audio track target; 0.5 is used when there is no
		// player or no target.
		_defaultVolume = _videoPlayer && _videoPlayer.GetTargetAudioSource(0)
			? _videoPlayer.GetTargetAudioSource(0).volume
			: 0.5f;
	}

    private void OnDestroy()
    {
        if (_videoPlayer)
            _videoPlayer.loopPointReached -= LoopPointReached;
    }

    private void LoopPointReached(VideoPlayer source)
	{
		if(_videoPlayer.targetTexture)
		{
			RenderTextureHelper.ClearRenderTexture(_videoPlayer.targetTexture);
		}

		Eltalix.PlayerManager.instance.SkyboxViewer.ExitVideo();
	}

	public void PlayVideo()
	{
		Eltalix.PlayerManager.instance.SkyboxViewer.Apply3DLayoutMode(_video3DLayout);

		// Cancels any fade or play routine still running, so a new fade does not run against an
		// old one on the same source.
		StopAllCoroutines();
		StartCoroutine(FadeVolumeRoutine(_defaultVolume, .3f, 0f));
		StartCoroutine(PlayVideoRoutine());
	}

	public void Stop()
	{
		StopAllCoroutines();
		_videoPlayer.Stop();

		Eltalix.AudioManager.TransitionToSnapshot("Default", 0.7f);
	}

	public void FadeOutVolume()
	{
		StartCoroutine(FadeVolumeRoutine(0f, .3f));
	}

	private IEnumerator FadeVolumeRoutine(float to, float duration, float? from = null)
	{
		var audioPlayer = Eltalix.AudioManager.instance.NarrationAudioPlayer;
		
		audioPlayer.Set3D(false);

		// The video's first audio track plays through the narration source, forced to 2D.
		_videoPlayer.SetTargetAudioSource(0, audioPlayer.AudioSource);
		var audio = _videoPlayer.GetTargetAudioSource(0);

		if(!audio)
		{
			Debug.LogError("Could not assign an AudioSource for the VideoPlayer", this);
			yield break;
		}

		if(from.HasValue)
		{
			audio.volume = from.Value;
		}
		
		var t = 0f;
		var startVol = audio.volume;

		// MoveTowards lands exactly on duration, so the equality test ends the loop. With duration
		// 0.3 at 60 fps the fade takes about 18 frames.
		while(t != duration)
		{
			t = Mathf.MoveTowards(t, duration, Time.deltaTime);
			audio.volume = Mathf.Lerp(startVol, to, t / duration);
			yield return null;
		}
	}

	private IEnumerator PlayVideoRoutine()
	{
		CameraFader.FadeTo(Color.black, .3f);
		Eltalix.AudioManager.TransitionToSnapshot("Video", 0.7f);

		yield return new WaitForSeconds(.3f);

		if(_videoPlayer.targetTexture)
		{
			RenderTextureHelper.ClearRenderTexture(_videoPlayer.targetTexture);
		}

		Tutorial tutorial = FindObjectOfType<Tutorial>();

		if(tutorial)
		{
			tutorial.StopVideo();
		}

		_videoPlayer.Prepare();

		// Play waits until preparation finishes, while the screen is still black.
		yield return new WaitUntil(() => _videoPlayer.isPrepared);

		_videoPlayer.Play();
		Eltalix.PlayerManager.instance.SkyboxViewer.ViewVideo(this);
		CameraFader.Clear(.2f);
	}
}
