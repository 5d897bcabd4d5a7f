using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

namespace Eltalix.Tests
{
    public class RuleTests
    {
        static FB_GvrInputAdapter Adapter => (FB_GvrInputAdapter)InputManager.Adapter;

        // A short swipe doesn't turn; the first pan frame cancels the tap; the pan wraps to (-180, 180]; pitch stops at 85 degrees.
        [Fact]
        public void SwipeThresholdPanWrapAndPitchClamp()
        {
            Museum.ToSite();
            Adapter.UseManualRotation = false;
            Museum.Do("swipe 50 0", "wait 0.5");
            Assert.Equal(0f, Mathf.DeltaAngle(0, Museum.Rig.eulerAngles.y), 1);

            Adapter.UseManualRotation = true;
            Museum.FingerDown();
            Host.Touch(Host.ScreenCentre + new Vector2(20, 0));
            Host.Step();
            Assert.Equal(ButtonStatus.Down, InputManager.CancelActionButton.Status);
            Assert.Equal(ButtonStatus.None, InputManager.ActionButton.Status);
            Museum.FingerUp();

            Adapter.PanAmount = new Vector2(175, 0);
            Museum.Do("swipe 100 0");
            Assert.Equal(-175f, Adapter.PanAmount.x, 1);

            Adapter.PanAmount = new Vector2(0, -30);
            Host.Head(Quaternion.Euler(-80, 0, 0));
            Host.Step();
            Assert.Equal(-5f, Adapter.PanAmount.y, 1);
        }

        // A snap point must be within reach of the target and not too far below it; a player already close doesn't move.
        [Fact]
        public void SnapPointsNeedReachHeightAndDistance()
        {
            Museum.ToSite();
            var target = new GameObject("Target").transform;
            target.position = Museum.Get("Pottery").transform.position;
            Assert.True(SnapMovement.TryGetSnapMovement(target, out Vector3 position, out Vector3 forward));
            Assert.Equal(new Vector3(3, 0, 2), position);
            Assert.Equal(Vector3.forward, forward.normalized);

            target.position = new Vector3(3, -2, 2);
            Assert.False(SnapMovement.TryGetSnapMovement(target, out position, out forward));
            target.position = new Vector3(20, 1, 20);
            Assert.False(SnapMovement.TryGetSnapMovement(target, out position, out forward));
            Museum.Rig.position = new Vector3(3, 0, 1.5f);
            target.position = Museum.Get("Pottery").transform.position;
            Assert.False(SnapMovement.TryGetSnapMovement(target, out position, out forward));
        }

        // Numbers are 1-based in the data and 0-based when read; a missing site is created on read; a site refresh checks off its interviews.
        [Fact]
        public void GalleryNumbersKeysAndSiteRefresh()
        {
            Museum.ToSite();
            var gallery = GalleryManager.instance;
            gallery.CollectionData.siteInterviews["MesaVerde"] = new List<int> { 2 };
            gallery.RefreshCollectibles();
            Assert.True(Museum.Get("Interview 2").transform.Find("Check").gameObject.activeSelf);
            Assert.False(Museum.Get("Interview 1").transform.Find("Check").gameObject.activeSelf);
            Assert.Equal(new[] { 1 }, gallery.GetListenedInterviews("MesaVerde"));
            Assert.Empty(gallery.GetCollectedHotspots("Nowhere"));
            Assert.True(gallery.CollectionData.siteHotspots.ContainsKey("Nowhere"));
            Assert.False(gallery.GetSiteCompleted("Nowhere"));
        }

        // An empty tutorial only warns.
        [Fact]
        public void AnEmptyTutorialOnlyWarns()
        {
            Museum.ToSite();
            Host.Set(TextTutorialManager.instance, "_tutorialItems", new List<TextTutorialItem>());
            TextTutorialManager.instance.BeginTutorial();
            Assert.False(TextTutorialManager.InTutorial);
            Assert.True(Museum.Logged("tutorialItems empty, nothing to show"));
        }
    }
}
