/*
 * Shows stereo panoramas and skybox videos to the player through two per-eye cameras. Entering
 * either mode hides the m_HiddenInSkybox layers from both cameras, stores the player rotation and
 * registers an exit handler with InputManager's control override. The matching exit blinks to
 * black, restores the layers and the player rotation, and for video also restores the skybox.
 * Panoramas use the per-eye Skybox materials, while video swaps RenderSettings.skybox to
 * videoMaterial and keeps the previous skybox for ExitVideo. Start registers this instance with
 * PlayerManager so SkyboxVideoObject can reach it.
 */
using System;
using Eltalix;
using UnityEngine;

public class SkyboxViewer : MonoBehaviour
{
	[SerializeField]
	private Camera m_LeftEyeCamera;
	[SerializeField]
	private Camera m_RightEyeCamera;

	[SerializeField] private Skybox m_LeftEyeSkybox;
	[SerializeField] private Skybox m_RightEyeSkybox;

	[SerializeField] private LayerMask m_HiddenInSkybox;
    
    [Header("Video Skybox")]
	[SerializeField] private Material videoMaterial;

	private Material defaultSkybox;
	private Quaternion _returnRotation;

	private SkyboxVideoObject _skyboxVideo;

	private Coroutine _loadSkyboxRoutine;
	private Texture _leftTextureBuffer;
	private Texture _rightTextureBuffer;

	private const float transitionFadeDuration = .24f;

	public void ViewPano(Cubemap tex)
	{
		ViewPano(tex, tex);
	}

	/// <summary>
	/// With isPanoHotspot set, only the textures, the enabled skyboxes and the return rotation are
	/// updated. Culling, yaw and the exit override are left as they are.
	/// </summary>
	public void ViewPano(Texture leftTex, Texture rightTex, bool isPanoHotspot = false)
	{
		if(!isPanoHotspot)
		{
			ApplySkyboxCulling();
		}

		m_LeftEyeSkybox.material.SetTexture("_Tex", leftTex);
		m_RightEyeSkybox.material.SetTexture("_Tex", rightTex);

		m_LeftEyeSkybox.enabled = true;
		m_RightEyeSkybox.enabled = true;
		_returnRotation = Eltalix.PlayerManager.instance.transform.rotation;

		if(!isPanoHotspot)
		{
			// Skybox rotation is 315 minus the camera yaw in whole degrees, wrapped into 0 to 360.
			// Yaw 350 gives -35, then 325; yaw 10 gives 305.
			var endRot = -(int)Eltalix.PlayerManager.instance.RoomScaleCamera.transform.eulerAngles.y + 315;

			if(endRot < 0)
			{
				endRot += 360;
			}

			m_LeftEyeSkybox.material.SetFloat("_Rotation", endRot);
			m_RightEyeSkybox.material.SetFloat("_Rotation", endRot);

		}

		
		if(!isPanoHotspot)
		{
			InputManager.BeginControlOverride(ExitPano);
		}
	}

	public void ViewCollectible(CollectibleData data, Action onLoaded = null)
	{
		StartCoroutine(LoadPanoRoutine(data, onLoaded));
	}

	public void ViewCollectible(PanoramaHotspotAsset data, Action onLoaded = null)
	{
		StartCoroutine(LoadPanoRoutine(data, onLoaded));
	}

	private System.Collections.IEnumerator LoadPanoRoutine(CollectibleData data, Action onLoaded = null)
	{
        CameraFader.FadeTo(Color.black, transitionFadeDuration);
		yield return new WaitForSeconds(transitionFadeDuration);

		// Textures load synchronously while the screen is black. ViewPano sets them again and
		// applies culling, yaw and the exit override.
		_leftTextureBuffer = Resources.Load<Texture>(data.LeftPanoTexturePath);
		m_LeftEyeSkybox.material.SetTexture("_Tex", _leftTextureBuffer);

		_rightTextureBuffer = Resources.Load<Texture>(data.RightPanoTexturePath);
		m_RightEyeSkybox.material.SetTexture("_Tex", _rightTextureBuffer);

		ViewPano(_leftTextureBuffer, _rightTextureBuffer);

		onLoaded?.Invoke();
		
		CameraFader.FadeTo(Color.clear, transitionFadeDuration);
		yield return new WaitForSeconds(transitionFadeDuration);
		
		yield break;
	}

	private System.Collections.IEnumerator LoadPanoRoutine(PanoramaHotspotAsset data, Action onLoaded = null)
	{        
		var newLeftTexture = Resources.Load<Texture>(data.LeftPanoTexturePath);
		// If the left texture is already shown, the swap happens without fading.
		var skipFade = m_LeftEyeSkybox.material.GetTexture("_Tex") == newLeftTexture;

		if(!skipFade)
		{
			CameraFader.FadeTo(Color.black, transitionFadeDuration);
			yield return new WaitForSeconds(transitionFadeDuration);
		}

		_leftTextureBuffer = newLeftTexture;
		m_LeftEyeSkybox.material.SetTexture("_Tex", _leftTextureBuffer);

		_rightTextureBuffer = Resources.Load<Texture>(data.RightPanoTexturePath);
		m_RightEyeSkybox.material.SetTexture("_Tex", _rightTextureBuffer);

		ViewPano(_leftTextureBuffer, _rightTextureBuffer, true);

		onLoaded?.Invoke();
		
		if(!skipFade)
		{
			CameraFader.FadeTo(Color.clear, transitionFadeDuration);
			yield return new WaitForSeconds(transitionFadeDuration);
		}
		
		yield break;
	}

	public void ViewVideo(SkyboxVideoObject skyboxVideo)
	{
		_skyboxVideo = skyboxVideo;

		_returnRotation = Eltalix.PlayerManager.instance.transform.rotation;

		ApplySkyboxCulling();
		InputManager.BeginControlOverride(ExitVideo);

		// The current skybox is kept so ExitVideo can put it back.
		defaultSkybox = RenderSettings.skybox;

		RenderSettings.skybox = videoMaterial;

		RenderSettings.skybox.SetFloat("_Exposure", 1f);

		// Uses the same wrap as ViewPano, but from the player's local yaw plus 90. Yaw 200 gives
		// -110, then 250.
		var negRot = -(int)Eltalix.PlayerManager.instance.transform.localEulerAngles.y + 90;

		if(negRot < 0)
		{
			negRot += 360;
		}

		RenderSettings.skybox.SetFloat("_Rotation", negRot);
	}

	public void Apply3DLayoutMode(Video3DLayoutType mode)
	{
		videoMaterial.SetInt("_Layout", (int)mode);
	}

	public void ExitVideo()
	{
		InputManager.EndControlOverride();
		// The volume fade runs alongside the blink. The video is stopped only inside the blink's
		// completion callback.
		_skyboxVideo.FadeOutVolume();
		
		Action onFadeComplete = () =>
		{
			RenderSettings.skybox = defaultSkybox;
			RevertSkyboxCulling();

			Eltalix.PlayerManager.instance.transform.rotation = _returnRotation;
			_skyboxVideo.Stop();
			GC.Collect();
		};

		CameraFader.Blink(Color.black, transitionFadeDuration, transitionFadeDuration, onFadeComplete);
	}

	private void ExitPano()
	{
		Action onFadeComplete = () =>
		{
			m_LeftEyeSkybox.enabled = false;
			m_RightEyeSkybox.enabled = false;

			RevertSkyboxCulling();

			Eltalix.PlayerManager.instance.transform.rotation = _returnRotation;
			Eltalix.AudioManager.instance.PanoExited();
			GalleryManager.instance.OnAddedToGallery.Invoke();
		};
		Eltalix.CollectibleManager.instance.inPodiumZone = false;
		Eltalix.InputManager.ActionButton.Status = Eltalix.ButtonStatus.None;


		CameraFader.Blink(Color.black, transitionFadeDuration, transitionFadeDuration, onFadeComplete);
	}

	private void ApplySkyboxCulling()
	{
		// Clears the hidden layers' bits from each eye's mask.
		m_LeftEyeCamera.cullingMask &= ~m_HiddenInSkybox;
		m_RightEyeCamera.cullingMask &= ~m_HiddenInSkybox;
	}

	private void RevertSkyboxCulling()
	{
		// Sets those bits again, so the layers are shown afterwards whatever their state was
		// before entering.
		m_LeftEyeCamera.cullingMask |= m_HiddenInSkybox;
		m_RightEyeCamera.cullingMask |= m_HiddenInSkybox;
	}

	private void Start()
	{
		if(Eltalix.PlayerManager.instance)
		{
			Eltalix.PlayerManager.instance.SkyboxViewer = this;
		}
	}
	private void Update()
	{
	}

}
