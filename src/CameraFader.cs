/*
 * Drives a full-screen fade color that is pushed into a shared material every late frame, with the
 * image-effect components enabled only while that color has some alpha. Static FadeTo, Clear and
 * Blink calls go through static delegates that each enabled instance joins in OnEnable and leaves
 * in OnDisable, so one call reaches every active fader. Each instance runs at most one fade or
 * blink coroutine, and starting a new one stops the old one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFader : MonoBehaviour
{
    private delegate void StartFadeHandler( Color targetColor, float duration );
    /// <summary>
    /// Starting with an empty lambda keeps the delegate non-null even when no fader is subscribed.
    /// </summary>
    private static StartFadeHandler OnStartFade = (a,b) => {};

    private delegate void StartBlinkHandler( Color targetColor, float inDuration, float outDuration, Action callback = null );
    private static StartBlinkHandler OnStartBlink = (a,b,c,d) => {};

    [SerializeField]
    private CustomImageEffects[] _fadeEffects;

    [SerializeField]
    private Material _material;
    private Color _currentColor;
    private Coroutine _fadeRoutine;

    private void OnEnable()
    {
        OnStartFade += StartFade;
        OnStartBlink += StartBlink;
    }

    private void OnDisable()
    {
        OnStartFade -= StartFade;
        OnStartBlink -= StartBlink;
    }

    private void OnDestroy()
    {
        Clear(0f);
    }

    private void LateUpdate()
    {
        var alpha = 0f;
        // With alpha fixed at 0 the lerp returns _currentColor as is.
        var c = Color.Lerp(_currentColor, Color.black, alpha);

        _material.color = c;

        for (var i = 0; i < _fadeEffects.Length; i++)
        {
            _fadeEffects[i].enabled = (c.a > 0f);
        }
    }

    public static void FadeTo( Color targetColor, float duration)
    {
        OnStartFade?.Invoke(targetColor, duration);
    }

    public static void Clear( float duration = 0f)
    {
        OnStartFade?.Invoke(Color.clear, duration);
    }

    public static void Blink(Color blinkColor, float inDuration, float outDuration, Action callback = null )
    {
        OnStartBlink?.Invoke(blinkColor, inDuration, outDuration, callback);
    }

    public static void BlinkForRotation()
    {
        // Fades in over 0.3 s and back out over 0.1 s; BlinkBasic reverses these times.
        Blink(Color.black, 0.3f, 0.1f);
    }

    public static void BlinkBasic()
    {
        Blink(Color.black, 0.1f, 0.3f);
    }

    private void StartFade( Color targetColor, float duration )
    {
        // Fades and blinks share _fadeRoutine, so a new fade also cancels a running blink and any
        // callback it has not yet invoked.
        StopFade();

        if (duration <= 0f)
        {
            //Clear instantly
            _currentColor = targetColor;
            return;
        }
        _fadeRoutine = StartCoroutine(FadeRoutine(targetColor, duration));
    }

    private void StartBlink( Color blinkColor, float inDuration, float outDuration, Action callback = null )
    {
        StopFade();
        _fadeRoutine = StartCoroutine(BlinkRoutine(blinkColor, inDuration, outDuration, callback));
    }

    private void StopFade()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
            _fadeRoutine = null;
        }
    }

    private IEnumerator FadeRoutine( Color targetColor, float duration )
    {
        var startColor = _currentColor;
        var t = 0f;

        while(t < duration)
        {
            // MoveTowards caps t at duration, so the last step lands exactly on the target; e.g.
            // duration 0.3 with 0.1 s frames gives lerp factors 1/3, 2/3 and 1.
            t = Mathf.MoveTowards(t, duration, Time.deltaTime);
            _currentColor = Color.Lerp( startColor, targetColor, t/duration );
            yield return null;
        }
        _currentColor = targetColor;
    }

    private IEnumerator BlinkRoutine( Color targetColor, float inDuration, float outDuration, Action callback = null )
    {
        var startColor = _currentColor;
        var t = 0f;

        if (inDuration <= 0f)
        {
            //Clear instantly
            _currentColor = targetColor;
        }
        else
        {
            while (t < inDuration)
            {
                t = Mathf.MoveTowards(t, inDuration, Time.deltaTime);
                _currentColor = Color.Lerp(startColor, targetColor, t / inDuration);
                yield return null;
            }
        }

        // The callback runs at the peak of the blink, after the color reaches blinkColor and
        // before it fades back to clear.
        callback?.Invoke();

        // FadeRoutine skips its loop for a zero outDuration and clears the blink color at once.
        yield return FadeRoutine(Color.clear, outDuration);
    }
}
