/*
 * Shows a progress panel of listened interviews and collected artifacts when the gallery reports a
 * new item or a site completion change. Start subscribes to GalleryManager events and hides the
 * panel; each event refreshes the counts and may call Flash, which restarts FlashRoutine. The
 * routine places the panel at the camera, fades it in, holds it, and fades it out, while
 * LateUpdate eases it after the camera only as long as _isActive is set.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Eltalix;

public class CollectionProgressUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private GameObject _viewObject;

    [SerializeField]
    private TMP_Text _narrationText;

    [SerializeField]
    private TMP_Text _collectibleText;

    private bool _isActive;

    [SerializeField]
    private float _rotationLerpSpeed = 8f;

    //Helps from Showing the text repeatedly every time the player enters GAME MODE
    private float _lastFlashTime = Mathf.NegativeInfinity;
    /// <summary>
    /// Seconds that must pass after a flash before AddedToGallery flashes again; the
    /// negative-infinity start lets the first one through.
    /// </summary>
    private const float _minRestDuration = 15f;

    public void Flash()
    {
        _lastFlashTime = Time.time;
        // Stopping any running routine lets a new flash restart from the current alpha instead of
        // overlapping the old fade.
        StopAllCoroutines();
        StartCoroutine(FlashRoutine());
    }

    private void Start()
    {
        if (GalleryManager.instance)
        {
            GalleryManager.instance.OnAddedToGallery += AddedToGallery;
            GalleryManager.instance.OnSiteCompletionChanged += GalleryCompletionChanged;
        }

        _canvasGroup.alpha = 0f;
        _viewObject.SetActive(false);
        _isActive = false;
    }

    private void LateUpdate()
    {
        if (!_isActive)
        {
            return;
        }

        var idealRotation = GetIdealRotation();
        transform.rotation = Quaternion.Lerp(transform.rotation, idealRotation, _rotationLerpSpeed * Time.deltaTime);

        var idealPosition = GetIdealPosition();
        transform.position = Vector3.Lerp(transform.position, idealPosition, _rotationLerpSpeed * Time.deltaTime);

    }

    private void AddedToGallery()
    {
        RefreshText();

        // Only AddedToGallery is throttled; GalleryCompletionChanged flashes regardless of the
        // rest period.
        if (Time.time - _lastFlashTime > _minRestDuration)
        {
            Flash();
        }
    }

    private void GalleryCompletionChanged()
    {
        //Don't Flash if we're in a scene that doesn't have sites (i.e., if this component is in a scene where the SiteManager doesn't exist)
        if (!SiteManager.instance)
        {
            return;
        }

        //Don't Flash if we're in the NexusScene, as all the collectibles checks aren't necessary here.
        if( PlayerManager.CurrentSceneIndex == SceneIndices.NEX )
        {
            return;
        }

        RefreshText();

        Flash();
    }

    private void RefreshText()
    {
        var IntCollected = GalleryManager.instance.NumInterviewsListened.ToString();
        var IntTotalCount = CollectibleManager.instance.NumberOfInterviews().ToString();
        var ArtCollected = GalleryManager.instance.NumCollectiblesCollected.ToString();
        var ArtTotalCount = CollectibleManager.instance.NumberOfArtifacts().ToString();

        // Formats each count as collected over total, e.g. 3 of 12 gives "3/12".
        var NarrationText = $"{IntCollected}/{IntTotalCount}";
        var CollectibleText = $"{ArtCollected}/{ArtTotalCount}";

        _narrationText.text = NarrationText;
        _collectibleText.text = CollectibleText;

    }

    private Quaternion GetIdealRotation()
    {
        var forward = Camera.main.transform.forward;
        // Halving the vertical part keeps the panel closer to upright when the camera looks up or
        // down.
        forward.y *= 0.5f;

        var q = Quaternion.LookRotation(forward);

        return q;
    }

    private Vector3 GetIdealPosition()
    {
        return Camera.main.transform.position;
    }

    private IEnumerator FlashRoutine()
    {
        yield return new WaitForSeconds(0.25f);

        _isActive = true;
        _viewObject.SetActive(true);

        // Snapping first means the panel appears in front of the camera rather than easing in from
        // its last pose.
        transform.rotation = GetIdealRotation();
        transform.position = GetIdealPosition();

        while (_canvasGroup.alpha < 1f)
        {
            // Alpha rises at 2 per second, so a fade from 0 takes 0.5 s; the fade-out below takes
            // 1 s at 1 per second.
            _canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, 1f, Time.deltaTime * 2f);
            yield return null;
        }

        yield return new WaitForSeconds(4f);

        while (_canvasGroup.alpha > 0f)
        {
            _canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, 0f, Time.deltaTime * 1f);
            yield return null;
        }

        _viewObject.SetActive(false);
        _isActive = false;
    }
}
