/*
 * Cycles a renderer's material through textures forever. After each slide's display time it fades
 * the material color to black over half the transition, swaps to the next texture, then fades back
 * to white over the other half.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VideoSlideshow : MonoBehaviour
{
    [SerializeField]
    private Renderer _renderer;

    [SerializeField]
    private Texture2D[] _slideTextures;

    [SerializeField]
    private float _slideDuration = 4;
    [SerializeField]
    private float _transitionDuration = 1;
    private int _index = 0;

    IEnumerator Start()
    {
        float halfTransitionTime = _transitionDuration / 2;
        while(true)
        {
            yield return new WaitForSeconds(_slideDuration);
            
            float currentTime = 0;
            float progress = 0;
            while (currentTime < halfTransitionTime)
            {
                // currentTime can pass the half mark by up to one frame's step; Color.Lerp clamps
                // progress above 1 to full black.
                currentTime = Mathf.MoveTowards(currentTime, _transitionDuration, Time.deltaTime);
                progress = currentTime / halfTransitionTime;

                // Accessing .material gives this renderer its own material instance, so shared
                // materials are not recolored.
                _renderer.material.color = Color.Lerp(Color.white, Color.black, progress);
                yield return null;
            }

            _index++;
            // Wraps after the last texture; with 3 textures the index runs 1, 2, 0, so the first
            // swap shows the second texture.
            _index %= _slideTextures.Length;
            _renderer.material.mainTexture = _slideTextures[_index];

            while (currentTime > 0)
            {
                currentTime = Mathf.MoveTowards(currentTime, 0, Time.deltaTime);
                progress = currentTime / halfTransitionTime;

                _renderer.material.color = Color.Lerp(Color.white, Color.black, progress);
                yield return null;
            }
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

}
