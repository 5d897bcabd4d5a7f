/*
 * Shows one subtitle at a time on a TextMeshPro label. The show coroutine fades the text in, waits
 * three seconds, and can start the fade-out coroutine; each new show or hide stops the previous
 * one of its kind. Tutorial and audio subtitles are only stored for GetAudioSubtitle and never
 * displayed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SubtitleManager : MonoBehaviour
{
    [SerializeField] private Transform subtitleSpawn;
    [SerializeField] private TextMeshPro subtitleText;
    private string audioSubtitle;
    public static SubtitleManager instance;
    Coroutine _coroutine;
    Coroutine _hideCoroutine;

    void Start()
    {
        instance = this;
    }

    public void ShowSubtitle(string subtitle, bool autoHide = true, bool isAudio = false)
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);

        _coroutine = StartCoroutine(SubtitleCR(subtitle, autoHide, isAudio));
    }

    public bool GetSubtitleState()
    {
        // True from ShowSubtitle until a fade-out clears it; a show that ends without hiding, such
        // as one with autoHide off, leaves it true.
        return _coroutine != null;
    }

    public string GetAudioSubtitle()
    {
        // When narration is neither playing nor paused, a fixed text replaces the stored subtitle.
        if(!Eltalix.AudioManager.instance.NarrationPlaying && !Eltalix.AudioManager.instance.isPaused)
        {
            return "No Audio Selected";
        }

        return audioSubtitle;
    }

    public void ResetAudioSubtitle()
    {
        audioSubtitle = "";
    }

    private IEnumerator SubtitleCR(string subtitle, bool autoHide, bool isAudio = false)
    {
        if (TextTutorialManager.InTutorial || isAudio) {
            audioSubtitle = subtitle;
            yield return null;
        }
        else {
            // A hide still fading out would otherwise deactivate this subtitle.
            if (_hideCoroutine != null)
                StopCoroutine(_hideCoroutine);
            audioSubtitle = subtitle;
            subtitleText.gameObject.SetActive(true);
            subtitleText.text = subtitle;
            subtitleText.color = new Color(1, 1, 1, 0);
            // Raises alpha by 0.05 per frame, so the fade-in takes about 20 frames.
            for (float i = 0; i < 1f; i += 0.05f)
            {
                subtitleText.color = new Color(1, 1, 1, i);
                yield return null;
            }

            transform.localPosition = new Vector3(0, 0.75f, 0);

            yield return new WaitForSeconds(3);

            if (autoHide)
            {
                HideSubtitle();
            }
        }
    }

    public void HideSubtitle()
    {
        if (subtitleText.gameObject.activeSelf) {
            if (_hideCoroutine != null)
                StopCoroutine(_hideCoroutine);
            _hideCoroutine = StartCoroutine(HideSubtitleCR());
        }
    }

    private IEnumerator HideSubtitleCR()
    {
        // Stopping the show coroutine prevents its pending auto-hide from running later and makes
        // GetSubtitleState report false.
        if (_coroutine != null) {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        for (float i = 1f; i > 0; i -= 0.05f)
        {
            subtitleText.color = new Color(1, 1, 1, i);
            yield return null;
        }
        // One extra frame passes after alpha reaches about zero before the label is deactivated.
        yield return null;
        subtitleText.gameObject.SetActive(false);
    }
}
