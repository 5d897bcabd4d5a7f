using UnityEngine;
using UnityEngine.XR;
using Xunit;

namespace Eltalix.Tests
{
    public class PointingTests
    {
        // Pointing highlights, moving away ends the hover, releasing a touch activates.
        [Fact]
        public void TouchPointingHighlightsAndActivatesOnRelease()
        {
            Museum.ToSite();
            Museum.Do("look Pottery");
            Museum.FingerDown();
            Assert.True(Museum.Get("Pottery Highlight").activeSelf);
            Assert.False(Museum.Get("Pottery UI").activeSelf);
            Museum.FingerUp();
            Museum.Do("wait 0.5");
            Assert.True(Museum.Get("Pottery UI").activeSelf);
            Museum.Do("head 180 0", "tap");
            Assert.False(Museum.Get("Pottery Highlight").activeSelf);
        }

        // A child InteractableCollider forwards to its interactable.
        [Fact]
        public void AChildColliderForwardsToItsInteractable()
        {
            Museum.ToSite();
            Museum.Do("look Interviews Base");
            Museum.FingerDown();
            Assert.True(Museum.Get("Interviews Highlight").activeSelf);
        }

        // No press is taken during a full-view panorama or a load, and only a press begun on the floor teleports.
        [Fact]
        public void NoPressDuringAPanoramaOrALoadAndTeleportsOnlyFromTheFloor()
        {
            Museum.ToSite();
            Museum.Do("look Pottery", "tap", "wait 1", "look Pottery View", "tap", "wait 2", "head 0 30", "tap", "wait 1", "look Pottery View");
            Museum.FingerDown();
            Assert.False(InteractionController.instance.IsCurrentInteractable(Museum.Get("Pottery View")));
            Museum.FingerUp();
            Museum.Do("wait 1", "hold 0.5", "wait 1");
            Assert.False(InputManager.OverrideControls);
            Assert.Equal(new Vector3(3, 0, 2), Museum.Rig.position);

            Museum.Do("key Escape", "look Pottery");
            Museum.FingerDown();
            Museum.Do("wait 0.5", "head 0 30");
            Museum.FingerUp();
            Museum.Do("wait 1", "key Escape");
            Assert.Equal(new Vector3(3, 0, 2), Museum.Rig.position);

            Museum.Do("ui Menu Button", "wait 1", "look Return Button", "tap", "wait 2", "head 0 30");
            Assert.True(NexusManager.IsTransitioningWithOverlay);
            Museum.Do("tap", "wait 8");
            var spawn = Museum.Rig.position;
            Museum.Do("tap", "wait 1");
            Assert.Equal(Vector3.zero, spawn);
            Assert.NotEqual(spawn, Museum.Rig.position);
        }

        // In headset mode the press is timed, and press and release must fall on the same target.
        [Fact]
        public void HeadsetPressesAreTimedAndStayOnTheirTarget()
        {
            Museum.ToSite();
            Museum.Do("key Escape", "look Pottery", "tap", "wait 0.2");
            Assert.False(Museum.Get("Pottery UI").activeSelf);
            Museum.Do("hold 0.5", "wait 0.5");
            Assert.True(Museum.Get("Pottery UI").activeSelf);

            Museum.FingerDown();
            Host.Wait(0.5f);
            Museum.Do("look Interviews");
            Museum.FingerUp();
            Host.Wait(0.5f);
            Assert.False(Museum.Get("Interviews UI").activeSelf);
        }

        // Gaze tooltips.
        [Fact]
        public void GazeShowsTheTooltipAndEndingItDismissesIt()
        {
            Museum.ToSite();
            var marker = Museum.Get<Renderer>("Marker");
            Museum.Do("key Escape", "look Cliff Sign");
            var tooltip = Museum.Get("Tooltip(Clone)");
            Assert.Equal("Cliff Palace, built around 1200.", Museum.Get<TMPro.TMP_Text>("Tooltip Text").text);
            Assert.Equal(Color.red, marker.sharedMaterial.color);
            Museum.FingerDown();
            Host.Wait(0.4f);
            Assert.Equal(1.1f, tooltip.transform.localScale.x, 3);
            Museum.FingerUp();
            Assert.Equal(Color.green, marker.sharedMaterial.color);
            Museum.Do("head 180 0", "wait 0.1");
            Assert.False(tooltip);
            Assert.False(marker.enabled);
            Museum.Do("look Cliff Sign");
            Assert.True(marker.enabled);
        }

        // Activating a far interactable snaps the player to the nearest point within reach, facing it.
        [Fact]
        public void AFarInteractableSnapsThePlayerThenInteracts()
        {
            Museum.ToSite();
            Museum.Do("look Pottery", "tap", "wait 0.5");
            Assert.Equal(new Vector3(3, 0, 2), Museum.Rig.position);
            Assert.Equal(0f, Mathf.DeltaAngle(0, PlayerManager.instance.RoomScaleCamera.eulerAngles.y), 0);
            Assert.True(Museum.Get("Pottery UI").activeSelf);
            Assert.Equal(1.38f, Museum.Get("Pottery").transform.position.y, 2);
        }

        // Tapping the floor teleports behind a fade, keeping the head offset; ButtonLock blocks it; a pad teleports slowly.
        [Fact]
        public void TappingTheFloorTeleportsThere()
        {
            Museum.ToSite();
            var culler = PlayerManager.instance.movementController.TelemeshCuller.transform;
            InputManager.Adapter.ButtonLock = true;
            Museum.Do("head 0 30", "tap", "wait 0.5");
            Assert.Equal(Vector3.zero, Museum.Rig.position);
            Assert.True(culler.localScale.x > 1f);
            Museum.Do("tap", "wait 0.05");
            Assert.True(PlayerManager.instance.movementController.IsTeleporting);
            Museum.Do("wait 0.5");
            Assert.Equal(1.6f / Mathf.Tan(30 * Mathf.Deg2Rad), Museum.Rig.position.z, 1);

            // A teleport pad without a chunk load moves the player slowly.
            Museum.Do("look Kiva Pad", "tap", "wait 0.3");
            Assert.NotEqual(new Vector3(-12, 0, -6), Museum.Rig.position);
            Museum.Do("wait 3");
            Assert.Equal(new Vector3(-12, 0, -6), Museum.Rig.position);
        }

        // A swipe turns 45 degrees behind a fade; crouching under a low ceiling cannot be undone.
        [Fact]
        public void SwipeTurnsAndALowCeilingRefusesToUncrouch()
        {
            Museum.ToSite();
            ((FB_GvrInputAdapter)InputManager.Adapter).UseManualRotation = false;
            Museum.Do("swipe 120 0", "wait 0.5");
            Assert.Equal(315f, Museum.Rig.eulerAngles.y, 1);

            var movement = PlayerManager.instance.movementController;
            movement.MoveTo(new Vector3(10, 0, 0));
            movement.ToggleCrouch();
            Assert.Equal(-0.75f, Museum.Rig.position.y, 2);
            movement.ToggleCrouch();
            Assert.True(movement.m_Crouching);
            Museum.Do("wait 0.1");
            Assert.StartsWith("<b>Low Ceiling</b>", Museum.Get<TMPro.TMP_Text>("Subtitle Text").text);

            // Resetting the orientation stands the player up, so the next move is at full height.
            movement.ResetOrientation(false);
            movement.MoveTo(Vector3.zero);
            Assert.Equal(0f, Museum.Rig.position.y, 2);
        }

        // A tap is Down, Pressed, Up; Escape toggles magic window and headset mode.
        [Fact]
        public void TapStatesAndTheHeadsetToggle()
        {
            Museum.ToSite();
            Host.PointerDown(Museum.Get("Touch Area"));
            Host.Touch(Host.ScreenCentre);
            Host.Step();
            Assert.Equal(ButtonStatus.Down, InputManager.ActionButton.Status);
            Host.Step();
            Assert.Equal(ButtonStatus.Pressed, InputManager.ActionButton.Status);
            Host.Touch(null);
            Host.Step();
            Assert.Equal(ButtonStatus.Up, InputManager.ActionButton.Status);
            Assert.Equal(ButtonStatus.Up, InputManager.SkipIntroButton.Status);

            Museum.Do("key Escape");
            Assert.False(VRToggler.InMagicWindow);
            Assert.True(XRSettings.enabled && InputManager.Adapter.UseTimedInteraction);
            Assert.False(Museum.Get("VR Toggle").activeSelf);
            Assert.False(Museum.Get("Rotation Reset").activeSelf);
            Assert.Equal(RaycastControlType.HEADSET, InputManager.Adapter.GetRaycastControlType());
            Museum.Do("key Escape");
            Assert.True(VRToggler.InMagicWindow && Museum.Get("VR Toggle").activeSelf);
        }

        // Holding past 0.33 s while controls are overridden is "back" and ends the override; a short tap isn't.
        [Fact]
        public void HoldingEndsAControlOverride()
        {
            Museum.ToSite();
            bool ended = false;
            InputManager.BeginControlOverride(() => ended = true);
            Museum.Do("tap", "wait 0.2");
            Assert.True(InputManager.OverrideControls);
            Museum.Do("hold 0.5");
            Assert.False(InputManager.OverrideControls);
            Assert.True(ended);
        }

        // The beam leads to the nearest item still to collect and moves on after collecting.
        [Fact]
        public void TheBeamLeadsToTheNearestItemStillToCollect()
        {
            Museum.ToSite();
            Renderer Beam(string item) => Museum.Get<Renderer>(item + " Glow");
            Assert.True(Beam("Pottery").enabled);
            Assert.False(Beam("Interviews").enabled || Beam("Ladder").enabled);
            Museum.Do("look Pottery", "tap", "wait 0.5", "look Pottery View", "tap", "wait 1");
            Assert.True(Beam("Interviews").enabled);
            Assert.False(Beam("Ladder").enabled);
            float alpha = Beam("Ladder").materials[1].GetFloat("_Alpha");
            Museum.Do("wait 0.3");
            Assert.NotEqual(alpha, Beam("Ladder").materials[1].GetFloat("_Alpha"));
        }
    }
}
