/*
 * Boots the game into a fresh data folder and drives it with text commands. It gives the tests
 * shared shortcuts to reach the Nexus or a site, hold the touch area, and look up objects,
 * components and log lines. Data is static, so each Boot replaces the folder that the previous
 * test used.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Eltalix.Tests
{
    /// <summary>Boots the example's world on the stand-in host and drives it with the start's commands.</summary>
    static class Museum
    {
        public static string Data;

        public static void Boot(string data = null)
        {
            Host.Echo = false;
            // A new GUID in "N" form gives each boot an empty folder under the temp path, unless a
            // caller passes a folder to reuse.
            Data = data ?? Path.Combine(Path.GetTempPath(), "eltalix-tests", Guid.NewGuid().ToString("N"));
            Program.Boot(Data);
        }

        public static void Do(params string[] lines)
        {
            // Lines run in the order given, each one finishing before the next starts.
            foreach (var line in lines) Program.Run(line);
        }

        public static void ToNexus(string data = null)
        {
            Boot(data);
            Do("wait 4", "tap", "wait 6", "look Tutorial Next", "tap", "tap", "head 0 0");
        }

        public static void ToSite()
        {
            ToNexus();
            NexusManager.instance.LoadLevel(SceneIndices.Scene.MEV);
            Do("wait 6");
        }

        /// <summary>A finger down on the touch area at the screen's centre, held.</summary>
        public static void FingerDown()
        {
            Host.PointerDown(Get("Touch Area"));
            Host.Touch(Host.ScreenCentre);
            Host.Step();
        }

        public static void FingerUp()
        {
            Host.Touch(null);
            Host.Step(2);
        }

        public static System.Collections.Generic.List<int> Collected(string site)
        {
            var data = GalleryManager.instance.CollectionData.siteCollectibles;
            // Adds an empty list for an unseen site and returns the stored list itself, so a
            // test's additions land in the collection data.
            if (!data.ContainsKey(site)) data[site] = new System.Collections.Generic.List<int>();
            return data[site];
        }

        public static GameObject Get(string name) => Host.Find(name);
        public static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
        public static bool Logged(string text) => Host.Logs.Any(l => l.message.Contains(text));
        public static Transform Rig => PlayerManager.instance.transform;
    }
}
