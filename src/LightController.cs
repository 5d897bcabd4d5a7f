/*
 * Fades a set of lights in while the player's collider is inside this trigger and out when it
 * leaves, switching extra GameObjects on and off at the same moment. Awake records each light's
 * configured intensity as its fade target and turns everything off. Each trigger event stops the
 * running fade before starting the next one.
 */
using Eltalix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightController : MonoBehaviour
{
    [SerializeField]
    Collider target;
    [SerializeField]
    List<Light> lights;
    [SerializeField]
    List<GameObject> objects;

    List<float> intensities;
    Coroutine lightLerp;

    private void Awake()
    {
        // Replaces any serialized target with the first collider on or under the player, so
        // PlayerManager.instance must exist before this Awake runs.
        target = PlayerManager.instance.GetComponentInChildren<Collider>();
        intensities = new List<float>();

        foreach (Light li in lights)
        {
            li.enabled = false;
            // These values are captured before any fade and serve as the full-on targets for every
            // later fade.
            intensities.Add(li.intensity);
        }

        foreach (GameObject go in objects)
        {
            go.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other == target)
        {
            // Stopping the old fade first keeps two coroutines from changing the same light; a
            // stopped fade leaves its current light at a partial intensity.
            if (lightLerp != null)
                StopCoroutine(lightLerp);
            lightLerp = StartCoroutine(LightLerp(lights, intensities, true));

            foreach (GameObject go in objects)
                go.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == target)
        {
            if (lightLerp != null)
                StopCoroutine(lightLerp);
            lightLerp = StartCoroutine(LightLerp(lights, intensities, false));

            foreach(GameObject go in objects)
                go.SetActive(false);
        }
    }

    IEnumerator LightLerp(List<Light> lights, List<float> intensities, bool on)
    {
        float timeOn = 1;
        float threshold = .05f;

        // Lights fade one after another, each taking about timeOn seconds, so three lights take
        // about three seconds in all.
        for (int i=0;i<lights.Count; i++){
            Light li = lights[i];
            float diff = li.intensity;

            if (on){
                li.intensity = 0;
                li.enabled = true;
            }

            while (diff > threshold){
                if (on){
                    // With a target of 2 and a 0.02 s frame, intensity rises by 0.04 per frame and
                    // gets within 0.05 of 2 after about 49 frames.
                    li.intensity += intensities[i] * (Time.deltaTime / timeOn);
                    diff = intensities[i] - li.intensity;
                }
                else{
                    li.intensity -= intensities[i] * (Time.deltaTime / timeOn);
                    diff = li.intensity;
                }
                yield return new WaitForEndOfFrame();
            }

            if (!on)
                li.enabled = false;

            // Intensity is set back to the full value even after a fade-out, so a disabled light
            // keeps its target for the next fade-in.
            li.intensity = intensities[i];

        }

        yield break;
    }
}
