/*
 * Publishes the scene's hotspot list through a static array and activates the opening hotspot when
 * AudioManager reports that entering the level has ended. The array comes from whichever manager
 * woke last, and DeactivateHotspots hides every hotspot in it.
 */
using Eltalix;
using UnityEngine;

public class PanoramaHotspotManager : MonoBehaviour
{
    [SerializeField] private PanoramaHotspot[] _hotspotsInSite;
    [SerializeField] PanoramaHotspot _openingHotspot;

    /// <summary>
    /// Set in Awake; DeactivateHotspots needs it to be set first.
    /// </summary>
    public static PanoramaHotspot[] HotspotsInSite;

    private void Awake()
    {
        HotspotsInSite = _hotspotsInSite;
    }

    private void OnEnable()
    {
        // The handler is added while enabled and removed in OnDisable, so a disabled manager does
        // not play the opening hotspot.
        AudioManager.instance.OnLevelEnterEnded += PlayOpeningHotspot;
    }
    private void OnDisable()
    {
        AudioManager.instance.OnLevelEnterEnded -= PlayOpeningHotspot;
    }
    
    private void PlayOpeningHotspot()
    {
        print("Play opening hotspot");
        _openingHotspot.ActivateHotspot();
    }
    
    public static void DeactivateHotspots()
    {
        for (int i = 0; i < HotspotsInSite.Length; i++)
        {
            HotspotsInSite[i].gameObject.SetActive(false);
        }
    }
}
