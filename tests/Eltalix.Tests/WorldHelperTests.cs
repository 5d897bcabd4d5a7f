/*
 * Walks through the scripted helpers placed in a site and in the Nexus hall, checking each one by
 * its effect on transforms, lights, materials and renderers after timed waits. The tests move the
 * rig with MoveTo and with head and tap commands, then wait for fades and easing to settle. Each
 * assertion therefore depends on the waits before it.
 */
using UnityEngine;
using Xunit;

namespace Eltalix.Tests
{
    public class WorldHelperTests
    {
        /// <summary>
        /// Drops the height and normalizes, so dot products compare headings on the ground plane
        /// only; a dot above 0.99 means the headings are within about 8 degrees.
        /// </summary>
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z).normalized;

        // The site's helpers follow, face, attach, spin, scale and switch their zone.
        [Fact]
        public void SiteHelpersDoTheirJobs()
        {
            Museum.ToSite();
            var eye = PlayerManager.instance.RoomScaleCamera;
            Museum.Do("head 90 0", "wait 1");
            Assert.Same(eye, Museum.Get("Head Light").transform.parent);
            Assert.Same(PlayerManager.instance.PlayerModule.transform, Museum.Get("Module Badge").transform.parent);
            Assert.True(Vector3.Dot(Flat(eye.forward), Flat(Museum.Get("Facing Sign").transform.forward)) > 0.99f);
            Assert.True(Vector3.Distance(eye.position, Museum.Get("Follower").transform.position) < 0.01f);
            Assert.True(Vector3.Distance(eye.position, Museum.Get("Listener").transform.position) < 0.01f);
            Assert.NotEqual(0f, Museum.Get("Spinner").transform.eulerAngles.y);
            // The depth transition steps its material down to half and back; AndMove(true) eases it toward the menu point.
            var spinner = Museum.Get<SimpleAnimations>("Spinner");
            // A material without a shader is set as the depth material, so the test can set and
            // read _CD and _FD directly.
            var depth = spinner.wsFromDepth = new Material((Shader)null);
            depth.SetFloat("_CD", 1);
            depth.SetFloat("_FD", 1);
            spinner.TransitionOut();
            Museum.Do("wait 1");
            // One second after TransitionOut, both values sit near half of their starting 1,
            // within 0.5 to 0.6; TransitionIn then restores exactly 1.
            Assert.InRange(depth.GetFloat("_CD"), 0.5f, 0.6f);
            Assert.InRange(depth.GetFloat("_FD"), 0.5f, 0.6f);
            spinner.TransitionIn();
            Museum.Do("wait 1");
            Assert.Equal(1f, depth.GetFloat("_CD"));
            Assert.Equal(1f, depth.GetFloat("_FD"));
            spinner.simpleAnimation = Animations.FaceLerp;
            spinner.AndMove(true);
            // The distance is taken before waiting, so a smaller distance afterwards shows
            // movement toward the menu point.
            float away = Vector3.Distance(spinner.transform.position, MenuManager.instance.MenuPoint.position);
            Museum.Do("wait 0.5");
            Assert.True(Vector3.Distance(spinner.transform.position, MenuManager.instance.MenuPoint.position) < away);
            Assert.Equal("", Museum.Get<TMPro.TMP_Text>("Forward Text").text);
            Assert.NotEqual(Vector3.one, Museum.Get("Scaled Label").transform.localScale);

            Assert.False(Museum.Get<Light>("Kiva Lamp").enabled);
            Assert.False(Museum.Get("Kiva Fire").activeSelf);
            // A tap at the floor inside the zone reaches the floor.
            PlayerManager.instance.movementController.MoveTo(new Vector3(-12, 0, -1));
            Museum.Do("head 180 17.7", "tap", "wait 1");
            Assert.Equal(-6f, Museum.Rig.position.z, 0);
            Assert.True(Museum.Get<Light>("Kiva Lamp").enabled);
            Assert.True(Museum.Get("Kiva Fire").activeSelf && Museum.Get("Kiva Ruins").activeSelf);
            // A step out and back within the lamp's fade ends with the lamp on; out, it ends off.
            PlayerManager.instance.movementController.MoveTo(Vector3.zero);
            Museum.Do("wait 0.3");
            PlayerManager.instance.movementController.MoveTo(new Vector3(-12, 0, -6));
            Museum.Do("wait 2");
            Assert.True(Museum.Get<Light>("Kiva Lamp").enabled);
            Assert.Equal(1f, Museum.Get<Light>("Kiva Lamp").intensity);
            // Staying out for 2 s lets the fade finish, so the lamp turns off and the fire and
            // ruins hide.
            PlayerManager.instance.movementController.MoveTo(Vector3.zero);
            Museum.Do("wait 2");
            Assert.False(Museum.Get<Light>("Kiva Lamp").enabled);
            Assert.False(Museum.Get("Kiva Fire").activeSelf || Museum.Get("Kiva Ruins").activeSelf);
        }

        // The avatar crouches under a low ceiling; desktop mouse-look and WASD; the helpers' extensions.
        [Fact]
        public void AvatarMouseLookAndExtensions()
        {
            Museum.ToSite();
            Assert.False(PlayerManager.instance.movementController.m_Crouching);
            PlayerManager.instance.movementController.MoveTo(new Vector3(5, 0, 0));
            Museum.Do("head 90 17.7");
            Host.PointerDown(Museum.Get("Touch Area"));
            Host.Touch(Host.ScreenCentre);
            Host.Step(2);
            // Two steps after the held touch from (5, 0, 0), the avatar must be crouching with its
            // crouch torso shown.
            Assert.True(PlayerManager.instance.movementController.m_Crouching);
            Assert.True(Museum.Get("Crouch Torso").activeSelf);
            // While the avatar shows, another subtitle stays.
            SubtitleManager.instance.ShowSubtitle("Mind the ladder", false);
            // Thirty steps pass with the avatar still shown, and the subtitle must remain; only
            // then is the touch released.
            Host.Step(30);
            Assert.True(Museum.Get("Subtitle Text").activeSelf);
            Host.Touch(null);
            Host.Step(2);

            var body = new GameObject("Body");
            // Desktop mouse-look sits on the main camera, which it keeps as the only one drawing.
            var look = new GameObject("Look", typeof(Camera)) { tag = "MainCamera" }.AddComponent<SimpleSmoothMouseLook>();
            look.transform.SetParent(body.transform);
            Host.Step();
            // A Mouse X input of 10 and W held for five steps must change the camera's yaw and
            // move Body forward along z, with no exception raised.
            Host.Axis("Mouse X", 10);
            Host.Key(KeyCode.W, true);
            Host.Step(5);
            Assert.NotEqual(0f, look.transform.localEulerAngles.y);
            Assert.True(body.transform.position.z > 0);
            Assert.Equal(0, Host.Exceptions);

            var keeper = new GameObject("Keeper").GetOrAddComponent<DontDestroy>();
            // A second GetOrAddComponent returns the existing component, and
            // FindOrCreateGameObject finds the existing Body instead of making a new one.
            Assert.Same(keeper, keeper.gameObject.GetOrAddComponent<DontDestroy>());
            Assert.Same(body, GameObjectExtensions.FindOrCreateGameObject("Body"));
            Host.Step();
            // After the Nexus loads, the DontDestroy object survives, while Body, made in the
            // site's scene, is destroyed with that scene.
            NexusManager.instance.LoadNexus();
            Museum.Do("wait 3");
            Assert.True(keeper);
            Assert.False(body);
        }

        // The Nexus hall's map spins and its gaze shows the hologram, the miniature shows near the camera, the slideshow cycles, the hall moves the lobby sound.
        [Fact]
        public void NexusHallHelpersDoTheirJobs()
        {
            Museum.ToNexus();
            var slides = Museum.Get<Renderer>("Slideshow");
            var first = slides.material.mainTexture;
            Assert.NotEqual(0f, Museum.Get("Map").transform.eulerAngles.y);
            // Passes unless the miniature is both drawn and further than 18 from the camera.
            Assert.False(Museum.Get<Renderer>("Miniature").enabled && Vector3.Distance(Camera.main.transform.position, Museum.Get("Miniature").transform.position) > 18);
            Assert.Equal(0f, Museum.Get<Renderer>("Hologram").material.color.a);
            // Escape followed by looking at the map raises the hologram's alpha to 0.63; facing
            // away and pressing Escape again returns it to 0.
            Museum.Do("key Escape", "look Map", "wait 1");
            Assert.Equal(0.63f, Museum.Get<Renderer>("Hologram").material.color.a, 2);
            Museum.Do("head 180 0", "wait 1", "key Escape");
            Assert.Equal(0f, Museum.Get<Renderer>("Hologram").material.color.a);
            PlayerManager.instance.movementController.MoveTo(new Vector3(-6, 0, 0));
            Museum.Do("wait 5");
            Assert.True(Museum.Get<Renderer>("Miniature").enabled);
            Assert.NotEqual(first, slides.material.mainTexture);
            // After moving to (-6, 0, 0) and waiting 5 s, the miniature shows, the slideshow has
            // advanced, and the lobby sound sits one unit above the player.
            Assert.Equal(new Vector3(-6, 1, 0), Museum.Get("Lobby Sfx").transform.position);
        }
    }
}
