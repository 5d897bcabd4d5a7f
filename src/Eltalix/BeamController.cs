using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// Leads the player on: of the current site's items still to collect, the nearest shows its
    /// glow beam and the others hide theirs. Completed items keep the glow their own code gives.
    /// </summary>
    public static class BeamController
    {
        /// <summary>
        /// Alpha of an uncollected item's glow over one pulse.
        /// </summary>
        public static AnimationCurve BeamAlphaCurve = new AnimationCurve(
            new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

        public static void GetNextCollectibles()
        {
            if (!PlayerManager.instance) return;
            GetNextCollectibles(PlayerManager.instance.transform.position);
        }

        public static void GetNextCollectibles(Vector3 position)
        {
            SiteManager siteManager = SiteManager.instance;
            if (!siteManager) return;

            Renderer[] nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (NarrationTrigger site in siteManager.sites)
            {
                if (site && !site.siteIsComplete) Consider(site.transform.position, site.glowColumns, position, ref nearest, ref nearestDistance);
            }
            foreach (Collectible pano in siteManager.panos)
            {
                if (pano && !pano.hasBeenDiscovered) Consider(pano.transform.position, pano.glowColumns, position, ref nearest, ref nearestDistance);
            }
        }

        private static void Consider(Vector3 itemPosition, Renderer[] glowColumns, Vector3 position, ref Renderer[] nearest, ref float nearestDistance)
        {
            float distance = Vector3.Distance(itemPosition, position);
            bool isNearest = distance < nearestDistance;
            if (isNearest)
            {
                SetBeam(nearest, false);
                nearest = glowColumns;
                nearestDistance = distance;
            }
            SetBeam(glowColumns, isNearest);
        }

        private static void SetBeam(Renderer[] glowColumns, bool visible)
        {
            if (glowColumns == null) return;
            foreach (Renderer column in glowColumns)
            {
                if (column) column.enabled = visible;
            }
        }
    }
}
