/*
 * Xunit tests of the menus, of collecting through panoramas, of the saved gallery, of subtitles
 * and of the text tutorial. Each test starts from ToSite, ToNexus or Boot and drives input through
 * Museum.Do scripts such as "look X", "tap", "hold", "ui", "key" and "wait". It then checks object
 * activity, TMP text and manager flags. Some steps call the menu's double-underscore methods
 * directly in place of pressing their buttons. Several tests depend on state left by earlier steps
 * in the same test, such as an interview already heard or an item already collected.
 */
using System.IO;
using System.Linq;
using MelteRel;
using TMPro;
using UnityEngine;
using Xunit;

namespace Eltalix.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Text returns the string shown by the TMP_Text on the named object. Every text assertion
        /// below goes through it.
        /// </summary>
        static string Text(string name) => Museum.Get<TMP_Text>(name).text;

        // Collecting shows the panorama behind a fade, plays the narration, records the item; back restores the world.
        [Fact]
        public void CollectingShowsThePanoramaAndBackLeavesIt()
        {
            Museum.ToSite();
            Museum.Do("look Pottery", "tap", "wait 0.5");
            Assert.True(Museum.Get("Pottery UI").activeSelf);
            // The rig's rotation is kept so that the end of the test can check that leaving the
            // panorama restores the player's heading.
            var heading = Museum.Rig.rotation;
            Museum.Do("look Pottery View", "tap", "wait 1");
            var skybox = PlayerManager.instance.SkyboxViewer.transform.root.GetComponentsInChildren<Skybox>()[0];
            Assert.True(skybox.enabled);
            Assert.Equal("Panos/Pottery_L", skybox.material.GetTexture("_Tex").name);
            Assert.Equal("Pottery Narration", AudioManager.instance.GetNarrationClip().name);
            Assert.Equal("Pottery from the cliff dwellings.", Text("Subtitle Text"));
            Assert.Equal("Ranger", Museum.Get<UnityEngine.UI.Image>("Speaker Portrait").sprite.name);
            // Collecting records item 1 under MesaVerde and swaps the model to the material named
            // Collected.
            Assert.Contains(1, Museum.Collected("MesaVerde"));
            Assert.Equal("Collected", Museum.Get<Renderer>("Pottery Model").sharedMaterial.name);
            // Controls stay overridden while the panorama shows. The half-second hold is the back
            // gesture that turns the skybox off and returns the controls.
            Assert.True(InputManager.OverrideControls);
            Museum.Do("hold 0.5", "wait 1");
            Assert.False(skybox.enabled || InputManager.OverrideControls);
            Assert.Equal(heading, Museum.Rig.rotation);
        }

        // The learn-more menu opens where the player looks; the 360 video plays on the skybox with its layout and the video snapshot; at its end the old skybox returns.
        [Fact]
        public void TheLearnMoreVideoPlaysOnTheSkyboxAndReturns()
        {
            Museum.ToSite();
            var sky = RenderSettings.skybox;
            Museum.Do("look Learn More", "tap", "wait 0.5");
            Assert.True(MenuManager.IsActive && Museum.Get("Learn More Board").activeSelf);
            var eye = PlayerManager.instance.RoomScaleCamera;
            // A dot product above 0.99 puts Main View within about 8 degrees of the camera's
            // forward direction, since acos(0.99) ≈ 8.1°.
            Assert.True(Vector3.Dot(eye.forward, (Museum.Get("Main View").transform.position - eye.position).normalized) > 0.99f);
            MenuManager.instance.__Play360Video("harold");
            Museum.Do("wait 1");
            Assert.Equal("Video Skybox", RenderSettings.skybox.name);
            // The video player must render into the same texture that the skybox material shows.
            Assert.Same(Museum.Get<UnityEngine.Video.VideoPlayer>("Cliff Palace Video").targetTexture, RenderSettings.skybox.mainTexture);
            Assert.Equal(2, RenderSettings.skybox.GetInt("_Layout"));
            Assert.Equal("Video", AudioDirector.Mixer.currentSnapshot.name);
            Assert.True(Museum.Get<UnityEngine.Video.VideoPlayer>("Cliff Palace Video").isPlaying);
            Assert.True(InputManager.OverrideControls);
            // The video ends within the 7 s wait. Then the original skybox object, the Default
            // snapshot and normal controls must all be back.
            Museum.Do("wait 7");
            Assert.Same(sky, RenderSettings.skybox);
            Assert.Equal("Default", AudioDirector.Mixer.currentSnapshot.name);
            Assert.False(InputManager.OverrideControls);
            // The menu closes from its Learn More board, and the always-on menu returns.
            Museum.Do("look Close Button", "tap", "wait 0.5");
            Assert.False(MenuManager.IsActive);
            Assert.True(Museum.Get("Always On Menu").activeSelf);

            // Leaving the site during a video restores the sky's exposure without a fault.
            MenuManager.instance.__Play360Video("harold");
            Museum.Do("wait 1");
            NexusManager.instance.LoadNexus();
            Museum.Do("wait 4");
            // Host.Exceptions counts exceptions raised during play, so zero shows that leaving in
            // mid-video raised none.
            Assert.Equal(0, Host.Exceptions);
        }

        // The always-on menu opens the system menu with the site's progress; pause and play; sightseeing; credits; close.
        [Fact]
        public void TheSystemMenuShowsProgressAndItsOptions()
        {
            Museum.ToSite();
            Museum.Get<NarrationTrigger>("Interviews").PlayNarration(0);
            Museum.Do("ui Menu Button", "wait 0.1");
            Assert.True(MenuManager.IsActive && Museum.Get("Progress Content").activeSelf && Museum.Get("Return Button").activeSelf);
            Assert.False(Museum.Get("Always On Menu").activeSelf);
            // Nothing has been collected, and PlayNarration(0) above marked one of two interviews
            // heard, which gives 0/2 and 1/2.
            Assert.Equal("<b>Mesa Verde:</b>\n\nArtifacts Found: 0/2\nInterviews Heard: 1/2", Text("Collectible Progress"));
            // The time shown, 0:04, fits the 4-second clip that is playing, written as
            // minutes:seconds.
            Assert.Equal("0:04", Text("Time Text"));
            MenuManager.instance.__PauseAudio();
            // Pausing swaps the visible button to Play, and playing swaps it back to Pause.
            Assert.True(AudioManager.instance.isPaused && Museum.Get("Play Button").activeSelf);
            MenuManager.instance.__PlayAudio();
            Assert.True(AudioManager.instance.NarrationPlaying && Museum.Get("Pause Button").activeSelf);
            MenuManager.instance.__ToggleSightseeingMode();
            // Sightseeing mode hides collectibles such as Pottery and relabels its own toggle. A
            // second toggle restores both.
            Assert.False(Museum.Get("Pottery").activeSelf);
            Assert.Equal("<b>Disable Sightseeing</b>", Text("Label"));
            MenuManager.instance.__ToggleSightseeingMode();
            Assert.True(Museum.Get("Pottery").activeSelf);
            MenuManager.instance.__ShowCreditsBoard();
            // The credits start at y = -50 and scroll upward. After 3 s their text is filled in
            // and they sit above 0.
            Assert.Equal(-50f, Museum.Get("Credits Text").transform.localPosition.y);
            Museum.Do("wait 3");
            Assert.Equal("Made by the museum team.", Text("Credits Text"));
            Assert.True(Museum.Get("Credits Text").transform.localPosition.y > 0);
            MenuManager.instance.SetSpeakerPortrait(null);
            // A null portrait falls back to the sprite named Narrator.
            Assert.Equal("Narrator", Museum.Get<UnityEngine.UI.Image>("Speaker Portrait").sprite.name);
            Museum.Do("look Close Button", "tap", "wait 0.5");
            // Closing hides both the menu and its Main View and brings back the always-on menu.
            Assert.False(MenuManager.IsActive || Museum.Get("Main View").activeSelf);
            Assert.True(Museum.Get("Always On Menu").activeSelf);
        }

        // The Nexus shows the hotspot progress of its wings; the menu override bypasses opening.
        [Fact]
        public void NexusProgressAndTheMenuOverride()
        {
            Museum.ToNexus();
            Museum.Do("ui Menu Button");
            // Noravank shows 1/5 because its opening hotspot is recorded on entering the Nexus,
            // and Areni Cave shows 0/4.
            Assert.Equal("<b>Noravank Monastery: </b>1/5\n<b>Areni Cave: </b>0/4\n", Text("Collectible Progress"));
            // Return Button is hidden in the Nexus but shown at a site.
            Assert.False(Museum.Get("Return Button").activeSelf);
            // BeginMenuOverride closes the open menu. SetActive(true) is then refused and logged,
            // so the menu stays closed.
            MenuManager.instance.BeginMenuOverride();
            Assert.False(MenuManager.IsActive);
            MenuManager.SetActive(true);
            Assert.False(MenuManager.IsActive);
            Assert.True(Museum.Logged("MenuOverride on, bypassing activation"));
        }

        // With everything collected the site completes once, the exit narration follows and the progress UI flashes.
        [Fact]
        public void SiteCompletionPlaysTheExitNarrationOnce()
        {
            Museum.ToSite();
            Museum.Do("wait 3", "ui Menu Button");
            // Both lists now hold {1, 2}, which makes 2/2 artifacts and 2/2 interviews. Calling
            // GetCollectibleProgress re-evaluates them and marks the site completed.
            Museum.Collected("MesaVerde").AddRange(new[] { 1, 2 });
            GalleryManager.instance.CollectionData.siteInterviews["MesaVerde"] = new System.Collections.Generic.List<int> { 1, 2 };
            MenuManager.instance.GetCollectibleProgress();
            Assert.True(GalleryManager.instance.GetSiteCompleted("MesaVerde"));
            // The options and credits boards, opened while the completion waits for the menu to close, keep it waiting.
            MenuManager.instance.__ShowOptionsBoard();
            MenuManager.instance.__ShowCreditsBoard();
            // Only this close releases the waiting completion. Within 1.5 s the farewell narration
            // plays and the menu reopens on the progress view.
            MenuManager.instance.__CloseMenu();
            Museum.Do("wait 1.5");
            Assert.Equal("Mesa Verde Farewell", AudioManager.instance.GetNarrationClip().name);
            Assert.Equal("<b>Narrator</b><size=12>\n<b>You Have Completed Mesa Verde</b>", SubtitleManager.instance.GetAudioSubtitle());
            Assert.True(MenuManager.IsActive);
            Assert.Equal("2/2", Text("Interviews Count"));
            Assert.True(Museum.Get("View").activeSelf);
            // A second progress check after the menu closes must not reopen it, which shows that
            // completion happens only once.
            MenuManager.instance.__CloseMenu();
            Museum.Do("wait 3");
            MenuManager.instance.GetCollectibleProgress();
            Museum.Do("wait 3");
            Assert.False(MenuManager.IsActive);
        }

        // The first press asks, the second clears, a later press asks again.
        [Fact]
        public void ResetCollectiblesAsksEachTime()
        {
            Museum.ToSite();
            // This script collects Pottery through its panorama and backs out. It leaves one item
            // recorded and the Check mark shown.
            Museum.Do("look Pottery", "tap", "wait 0.5", "look Pottery View", "tap", "wait 1", "hold 0.5", "wait 1");
            Assert.True(Museum.Get("Check").activeSelf);
            var menu = MenuManager.instance;
            // The first press only asks, so one item remains. The second clears the list, hides
            // Check and restores the Uncollected material. After an item is added back, the third
            // press asks again and so keeps that item.
            menu.__ResetCollectibles();
            Assert.Equal("Are you sure?", Text("Confirm Clear Text"));
            Assert.Single(Museum.Collected("MesaVerde"));
            menu.__ResetCollectibles();
            Assert.Empty(Museum.Collected("MesaVerde"));
            Assert.False(Museum.Get("Check").activeSelf);
            Assert.Equal("Uncollected", Museum.Get<Renderer>("Pottery Model").sharedMaterial.name);
            Museum.Collected("MesaVerde").Add(1);
            menu.__ResetCollectibles();
            Assert.Single(Museum.Collected("MesaVerde"));
        }

        // Progress saved on pause is read back on the next start; the Nexus shows the collected displays; garbage gives an empty gallery.
        [Fact]
        public void TheGalleryIsSavedAndReadBack()
        {
            Museum.ToNexus();
            // The data folder is kept so that the next boot can be pointed back at the same save.
            string data = Museum.Data;
            Museum.Do("look Chalice", "tap", "wait 1", "look Chalice View", "tap", "wait 2", "hold 0.5", "wait 1");
            Assert.Equal(0, Host.Exceptions);
            // Pausing the app writes GalleryCollectibles.fb into that folder.
            Host.Pause(true);
            Assert.True(File.Exists(Path.Combine(data, "GalleryCollectibles.fb")));
            Museum.ToNexus(data);
            // Only display 1 shows, matching the Chalice recorded as item 1, while display 2 stays
            // hidden.
            Assert.Equal(new[] { 1 }, Museum.Collected("Noravank"));
            Assert.True(Museum.Get("Noravank Display 1").activeSelf);
            Assert.False(Museum.Get("Noravank Display 2").activeSelf);

            // The save file is overwritten with plain text, and loading it must yield an empty
            // gallery and not a failure.
            File.WriteAllText(Path.Combine(data, "GalleryCollectibles.fb"), "not a gallery");
            Museum.Boot(data);
            Assert.Empty(GalleryManager.instance.CollectionData.siteCollectibles);
        }

        // A subtitle fades in, holds 3 s and hides; audio subtitles are only stored; "No Audio Selected" without narration.
        [Fact]
        public void SubtitlesFadeInHoldAndHide()
        {
            Museum.ToSite();
            Museum.Do("wait 3");
            var text = Museum.Get<TMP_Text>("Subtitle Text");
            SubtitleManager.instance.ShowSubtitle("Hello", true);
            Museum.Do("wait 0.1");
            // At 0.1 s the alpha lies between 0 and 1, so the text is fading in. It is still shown
            // at 3.1 s and hidden by 4.1 s, after the 3 s hold and the fade-out.
            Assert.True(text.gameObject.activeSelf && text.text == "Hello" && text.color.a > 0 && text.color.a < 1);
            Museum.Do("wait 3");
            Assert.True(text.gameObject.activeSelf);
            Museum.Do("wait 1");
            Assert.False(text.gameObject.activeSelf);
            // A call with a third argument of true only stores an audio subtitle and never shows
            // it. Until narration plays, GetAudioSubtitle returns No Audio Selected.
            SubtitleManager.instance.ShowSubtitle("Heard", true, true);
            Museum.Do("wait 0.1");
            Assert.False(text.gameObject.activeSelf);
            Assert.Equal("No Audio Selected", SubtitleManager.instance.GetAudioSubtitle());
            Museum.Get<NarrationTrigger>("Interviews").PlayNarration(0);
            Assert.Equal("Heard", SubtitleManager.instance.GetAudioSubtitle());
            // A subtitle shown while the last one fades out stays.
            SubtitleManager.instance.ShowSubtitle("Again", true);
            // After 3.45 s, Again is fading out. Kept, shown now, must still be visible 1 s later.
            Museum.Do("wait 3.45");
            SubtitleManager.instance.ShowSubtitle("Kept", false);
            Museum.Do("wait 1");
            Assert.True(text.gameObject.activeSelf && text.text == "Kept");
        }

        // The Nexus begins the text tutorial with the menu override; Next steps it, entering the headset ends it.
        [Fact]
        public void TextTutorialStepsAndEnds()
        {
            Museum.Boot();
            // The tap and the six-second wait bring the Nexus to the start of the text tutorial.
            Museum.Do("wait 4", "tap", "wait 6");
            var tutorial = TextTutorialManager.instance;
            Assert.True(TextTutorialManager.InTutorial && Museum.Get("Tutorial Menu").activeSelf);
            Assert.Equal("Tap to look around.", Text("Tutorial Text"));
            Museum.Do("ui Menu Button");
            // The tutorial holds the menu override, so the menu button opens nothing.
            Assert.False(MenuManager.IsActive);
            tutorial.BeginTutorial();
            // A second BeginTutorial while one runs is refused and logged.
            Assert.True(Museum.Logged("TextTutorial already in progress"));
            Museum.Do("look Tutorial Next", "tap");
            Assert.Equal("Press Escape to put on the headset.", Text("Tutorial Text"));
            Museum.Do("key Escape");
            Assert.False(TextTutorialManager.InTutorial || Museum.Get("Tutorial Menu").activeSelf);
            // Once Escape has ended the tutorial and the override is lifted, the menu button opens
            // the menu again. Stepping with no tutorial running only logs.
            Museum.Do("key Escape", "ui Menu Button");
            Assert.True(MenuManager.IsActive);
            tutorial.NextTutorialItem();
            Assert.True(Museum.Logged("Not currently in tutorial"));
        }
    }
}
