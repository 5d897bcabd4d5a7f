/*
 * A panorama viewpoint: activating it opens its asset in the player's skybox viewer, hides every
 * hotspot in the site and shows only the ones listed as visible from here. It also records the
 * hotspot in the gallery's siteHotspots. Narration and subtitle start only in the callback handed
 * to the viewer, after its fade.
 */
using System;
using Eltalix;
using UnityEngine;

[RequireComponent(typeof(TeleportToPoint))]
public class PanoramaHotspot : MonoBehaviour
{
    [SerializeField] private PanoramaHotspotAsset _hotspotAsset;
    
    [SerializeField] PanoramaHotspot[] _visibleHotspots;

	
    
    public void ActivateHotspot(bool skipFade = false)
    {
        // Way for us to call narration after a fade
	    Action afterFade = () => 
		    {
                AudioManager.instance.PlayNarration(_hotspotAsset.Narration, null, false, true, true);
                SubtitleManager.instance.ShowSubtitle(_hotspotAsset.InfoText, true, false);

            } ;
	    PlayerManager.instance.SkyboxViewer.ViewCollectible(_hotspotAsset, afterFade);

	    // Hiding must come before the loop, or the listed hotspots would be hidden again.
	    PanoramaHotspotManager.DeactivateHotspots();
	    for (int i = 0; i < _visibleHotspots.Length; i++)
	    {
		    _visibleHotspots[i].gameObject.SetActive(true);
	    }
	    AddToCollection();
    }

    private void AddToCollection()
    {
	    if (GalleryManager.instance.CollectionData.siteHotspots.ContainsKey(_hotspotAsset.Site) == false)
	    {
		    GalleryManager.instance.CollectionData.siteHotspots.Add(_hotspotAsset.Site, new System.Collections.Generic.List<int>());
	    }

	    // A number already in the list is ignored, and no gallery event is raised here.
	    if (GalleryManager.instance.CollectionData.siteHotspots[_hotspotAsset.Site].Contains(_hotspotAsset.NumberInSite) == false)
	    {
		    GalleryManager.instance.CollectionData.siteHotspots[_hotspotAsset.Site].Add(_hotspotAsset.NumberInSite);
	    }
    }
}
