/*
 * Xunit tests that run the museum through Museum and Host and check narration, the pooled players
 * of AudioDirector, window focus and scene changes. Each test first puts the app in a known state
 * with ToSite, ToNexus or Boot. It then moves simulated time forward with "wait" commands or with
 * Host.Wait and Host.Step before it asserts on manager and component state. Timings rely on clip
 * lengths: the first interview is 4 s long, as NarrationPausesAndResumesWhereItStopped shows.
 */
using System.Linq;
using MelteRel;
using UnityEngine;
using Xunit;

namespace Eltalix.Tests
{
    public class AudioTests
    {
        // A platform that loses and regains focus, as a headset does.
        class FocusPlatform : VRPlatform
        {
            /// <summary>
            /// These two methods expose the protected focus callbacks so a test can fire them when
            /// it wants. They take effect only after the platform is made
            /// VRPlatformManager.CurrentPlatform.
            /// </summary>
            public void Lose() => OnVrFocusLost();
            public void Gain() => OnVrFocusAcquired();
        }

        /// <summary>
        /// Pool is read again on every access, so each lookup sees the players under Audio Director
        /// at that moment.
        /// </summary>
        static AudioPlayer[] Pool => GameObject.Find("Audio Director").GetComponentsInChildren<AudioPlayer>();

        // Opening the audio UI plays clip 0; it is recorded and marked; at its end the next clip plays; all heard completes the site.
        [Fact]
        public void NarrationTriggerPlaysItsClipsInTurnAndCompletesTheSite()
        {
            Museum.ToSite();
            var trigger = Museum.Get<NarrationTrigger>("Interviews");
            // A site with no interview heard yet still opens its panel.
            GalleryManager.instance.CollectionData.siteInterviews.Remove("MesaVerde");
            // The half-second wait lets the panel open and clip 0 start. Clip 0 is named Interview
            // 1 and is recorded under number 1, not 0.
            Museum.Do("look Interviews", "tap", "wait 0.5");
            Assert.Equal("Interview 1", AudioManager.instance.GetNarrationClip().name);
            Assert.True(Museum.Get("Interview 1").transform.Find("Playing").gameObject.activeSelf);
            Assert.Contains(1, GalleryManager.instance.CollectionData.siteInterviews["MesaVerde"]);
            // The first child's scale is sampled here and compared 0.2 s later, which shows that
            // the trigger animates while narration plays.
            var scale = trigger.transform.GetChild(0).localScale;
            Museum.Do("wait 0.2");
            Assert.NotEqual(scale, trigger.transform.GetChild(0).localScale);
            // Interview 1 lasts 4 s and started about 0.7 s ago, so by now it has ended and
            // Interview 2 plays. Once both are heard, the site is complete.
            Museum.Do("wait 5");
            Assert.Equal("Interview 2", AudioManager.instance.GetNarrationClip().name);
            Assert.True(trigger.siteIsComplete);
            // The completed look is checked on the second material's _FColor, not on the first.
            Assert.Equal(World.Styles.GlowBeamCompletedColor, Museum.Get<Renderer>("Interviews Glow").materials[1].GetColor("_FColor"));

            // A clip stopped before its end doesn't move on to the next.
            trigger.PlayNarration(0);
            // The clip is stopped 1 s into its 4 s and then 3 s more pass, so its natural end time
            // goes by. The narration must not advance, which shows that a stop is not treated as
            // an end.
            Museum.Do("wait 1");
            AudioManager.instance.NarrationAudioPlayer.AudioSource.Stop();
            Museum.Do("wait 3");
            Assert.False(AudioManager.instance.NarrationPlaying);
        }

        // The opening hotspot plays after the level-enter narration, shows its panorama and narration; neighbours stay; recorded once.
        [Fact]
        public void TheOpeningHotspotFollowsTheLevelEnterNarration()
        {
            Museum.ToNexus();
            Assert.Equal("Noravank Narration 1", AudioManager.instance.GetNarrationClip().name);
            // The level-enter narration plays fully 2D (spatialBlend 0). Site narration plays at
            // 1, as the pause test below shows.
            Assert.Equal(0f, AudioManager.instance.NarrationAudioPlayer.AudioSource.spatialBlend);
            // The first Skybox found under the viewer's root is taken as the left eye, which is
            // why its texture name ends in _L.
            var left = PlayerManager.instance.SkyboxViewer.transform.root.GetComponentsInChildren<Skybox>()[0];
            Assert.Equal("Panos/Noravank1_L", left.material.GetTexture("_Tex").name);
            Assert.True(left.enabled);
            Assert.Equal("Noravank, view 1", SubtitleManager.instance.GetAudioSubtitle());
            // The hotspot that is playing hides itself while its neighbour stays visible.
            Assert.False(Museum.Get("Noravank Hotspot 1").activeSelf);
            Assert.True(Museum.Get("Noravank Hotspot 2").activeSelf);
            // Activating the hotspot again must not add a second record. Assert.Single checks that
            // the Noravank list still holds exactly one entry.
            Museum.Get<PanoramaHotspot>("Noravank Hotspot 1").ActivateHotspot();
            Assert.Single(GalleryManager.instance.CollectionData.siteHotspots["Noravank"]);
        }

        // Narration plays 3D at its source on the reserved player, pauses and resumes where it stopped.
        [Fact]
        public void NarrationPausesAndResumesWhereItStopped()
        {
            Museum.ToSite();
            var manager = AudioManager.instance;
            var trigger = Museum.Get<NarrationTrigger>("Interviews");
            trigger.PlayNarration(0);
            Museum.Do("wait 1");
            var player = manager.NarrationAudioPlayer;
            Assert.True(player.IsReserved && manager.NarrationPlaying);
            // A spatialBlend of 1 is fully 3D, and the reserved player has been moved to the
            // trigger's position.
            Assert.Equal(1f, player.AudioSource.spatialBlend);
            Assert.Equal(trigger.transform.position, player.transform.position);
            Assert.Equal(4f, manager.GetNarrationLength());
            manager.PauseCollectible();
            // The pause came after 1 s of play. The extra second spent paused must not advance the
            // clip, so a resume with true continues at 1 s, which is checked to one decimal place.
            float at = 1f;
            Museum.Do("wait 1");
            Assert.True(manager.isPaused && !manager.NarrationPlaying);
            manager.PlayNarration(manager.GetNarrationClip(), null, true);
            Assert.Equal(at, player.AudioSource.time, 1);
            Assert.False(manager.isPaused);
        }

        // A faded-in level plays its level-enter narration and raises its end event; snapshots and cues.
        [Fact]
        public void LevelEnterNarrationSnapshotsAndCues()
        {
            Museum.ToNexus();
            NexusManager.instance.LoadLevel(SceneIndices.Scene.MEV);
            // The 3.5 s wait covers the load and fade-in before the welcome narration starts. The
            // end handler is attached only after that and still catches the end.
            Museum.Do("wait 3.5");
            Assert.Equal("Mesa Verde Welcome", AudioManager.instance.GetNarrationClip().name);
            Assert.True(AudioManager.instance.NarrationPlaying);
            bool ended = false;
            AudioManager.instance.OnLevelEnterEnded += () => ended = true;
            Museum.Do("wait 2");
            Assert.True(ended);

            // From the test's view the current snapshot changes at once, even though a 0.7 s
            // transition time is passed.
            AudioManager.TransitionToSnapshot("Video", 0.7f);
            Assert.Equal("Video", AudioDirector.Mixer.currentSnapshot.name);
            AudioManager.instance.AudioPlaybackPlay(new Vector3(1, 2, 3));
            // The cue is found by searching the whole pool for a playing player with that clip at
            // the given position.
            Assert.Contains(Pool, p => p.AudioSource.isPlaying && p.AudioSource.clip.name == "Playback Play" && p.transform.position == new Vector3(1, 2, 3));
        }

        // The pool is round-robin, skips reserved and busy players, and gives null with an error when none is left.
        [Fact]
        public void AudioPoolRoundRobinAndExhaustion()
        {
            Museum.Boot();
            var clip = Host.Clip("Long", 60);
            // The 60 s clip keeps every player it is given busy for the rest of the test.
            var first = AudioDirector.Play2D(clip);
            var reserved = AudioDirector.ReserveAudioPlayer();
            // Reserving after a Play2D must pass over the busy first player.
            Assert.NotSame(first, reserved);
            // After the first player, the reserved one and these eight, ten players are in use.
            // The eleventh Play2D gets null and logs an error, and a further reservation gets null
            // too.
            for (int i = 0; i < 8; i++)
            {
                var p = AudioDirector.Play2D(clip);
                Assert.NotSame(first, p);
                Assert.NotSame(reserved, p);
            }
            Assert.Null(AudioDirector.Play2D(clip));
            Assert.True(Museum.Logged("No unused AudioPlayer available."));
            Assert.Null(AudioDirector.ReserveAudioPlayer());
        }

        // Following players track their target and stop when it is destroyed; focus pauses and resumes; a scene change stops them; audition.
        [Fact]
        public void FollowingFocusSceneChangeAndAudition()
        {
            Museum.Boot();
            Museum.Do("wait 3");
            var platform = new FocusPlatform();
            VRPlatformManager.CurrentPlatform = platform;
            var director = GameObject.Find("Audio Director").GetComponent<AudioDirector>();
            // The director is switched off and on while the new platform is current, so its enable
            // handling runs again against that platform. The focus checks below depend on this.
            director.enabled = false;
            director.enabled = true;

            var target = new GameObject("Target");
            var follower = AudioDirector.PlayFollowing(Host.Clip("Hum", 30), target.transform, Vector3.up);
            target.transform.position = new Vector3(4, 0, 0);
            Host.Wait(1);
            // The offset Vector3.up is added to the target's position: (4,0,0) + (0,1,0) gives
            // (4,1,0).
            Assert.Equal(new Vector3(4, 1, 0), follower.transform.position);
            Object.Destroy(target);
            // After two steps without its target, the follower must have stopped playing.
            Host.Step(2);
            Assert.False(follower.AudioSource.isPlaying);

            var voice = AudioDirector.Play2D(Host.Clip("Voice", 30));
            var guide = new GameObject("Guide");
            var guideSound = AudioDirector.PlayFollowing(Host.Clip("Guide", 30), guide.transform, Vector3.zero);
            Host.Wait(1);
            // The voice has played 1 s when focus is lost. The second that passes without focus
            // must not count, so it resumes at 1 s. The follower whose target was destroyed stays
            // stopped.
            platform.Lose();
            Assert.False(voice.AudioSource.isPlaying);
            Host.Wait(1);
            platform.Gain();
            Assert.True(voice.AudioSource.isPlaying);
            Assert.Equal(1f, voice.AudioSource.time, 1);
            Assert.False(follower.AudioSource.isPlaying);
            // A paused follower still follows once resumed.
            guide.transform.position = new Vector3(0, 0, 7);
            Host.Step(2);
            Assert.Equal(new Vector3(0, 0, 7), guideSound.transform.position);

            var music = AudioDirector.Play2D(Host.Clip("Music", 30));
            NexusManager.instance.LoadNexus();
            Museum.Do("wait 2");
            // This asserts only that the same player is not still playing Music. The player may
            // have been reused for another clip after the scene change stopped it.
            Assert.False(music.AudioSource.isPlaying && music.AudioSource.clip.name == "Music");

            var auditioner = new GameObject("Auditioner", typeof(Auditioner)).GetComponent<Auditioner>();
            var effect = ScriptableObject.CreateInstance<SoundEffect>();
            // Host.Set writes the effect's private _clips and _masterVolume fields directly, so no
            // asset is needed.
            Host.Set(effect, "_clips", new AudioClipSettings { AudioClip = Host.Clip("Chime", 1) });
            Host.Set(effect, "_masterVolume", 0.5f);
            // With its second argument false, the effect plays on the auditioner's own AudioSource
            // as 2D, at the master volume of 0.5.
            auditioner.Audition(effect, false);
            var source = auditioner.GetComponent<AudioSource>();
            Assert.True(source.isPlaying && source.clip.name == "Chime" && source.volume == 0.5f && source.spatialBlend == 0f);
        }
    }
}
