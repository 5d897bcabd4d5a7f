/*
 * Spins this object about its local up axis at 25 degrees per second, from Start until the object
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NexusMapScript : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(AmbientRotation());
    }

    IEnumerator AmbientRotation()
    {
        Debug.Log("Coroutine");
        while (true)
        {
            yield return null;
            
            // Unity's null check turns false once the component is destroyed, which ends the loop.
            if (this != null)
            {
                transform.Rotate(Vector3.up, 25 * Time.deltaTime);
            }
            else
            {
                break;
            }
        }
    }
}
