/*
 * Tests small helpers that need no booted world: text encryption with a key, the Spread range
 * function, the pointer curve sampler, the palette's colour choice order and the button state
 * machines. The button test's timing comes from the host clock, which Host.Wait advances.
 */
using System.Linq;
using Eltalix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eltalix.Tests
{
    public class UtilityTests
    {
        // Encrypt then decrypt returns the text; a wrong key fails.
        [Fact]
        public void EncryptionRoundTripsAndRejectsAWrongKey()
        {
            string cipher = EncryptionHelper.Encrypt("Noravank 1339", "key-one");
            Assert.NotEqual("Noravank 1339", cipher);
            Assert.Equal("Noravank 1339", EncryptionHelper.Decrypt(cipher, "key-one"));
            // Decrypting with another key must throw, not return different text.
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => EncryptionHelper.Decrypt(cipher, "key-two"));
        }

        // Spread pushes values out of the middle range, on a plain and on a wrapped range.
        [Fact]
        public void SpreadPushesOutOfTheMiddleBothWays()
        {
            // For a value inside min..max, true pushes it to min and false pushes it to max, so 10
            // in 0..20 gives 0 or 20. The value 30 lies outside that range and is returned
            // unchanged.
            Assert.Equal(0f, MathfExtensions.Spread(10, 0, 20, true));
            Assert.Equal(20f, MathfExtensions.Spread(10, 0, 20, false));
            Assert.Equal(30f, MathfExtensions.Spread(30, 0, 20, true));
            // With min 50 above max 10, the range wraps: 171 counts as inside, so false sends it
            // to 10. The value 30 lies between 10 and 50, so it is outside and stays.
            Assert.Equal(10f, MathfExtensions.Spread(171, 50, 10, false));
            Assert.Equal(30f, MathfExtensions.Spread(30, 50, 10, true));
        }

        // The line ends at the gaze length; the parabola samples fall along the arc; none for zero points.
        [Fact]
        public void CurveGeneratorLineAndParabola()
        {
            Host.Reset();
            var curve = ScriptableObject.CreateInstance<CurveGenerator>();
            var ray = new Ray(Vector3.zero, Vector3.forward);
            // The line is a single point 500 units along the ray.
            Assert.Equal(new Vector3(0, 0, 500), curve.CalculateLine(ray).Single());

            var points = curve.CalculateParabolicCurve(ray).ToList();
            Assert.Equal(75, points.Count);
            // The first sample lies 0.25 from the origin. The last one falls below the start
            // height and further along z, so the samples bend down along the arc.
            Assert.Equal(0.25f, Vector3.Distance(Vector3.zero, points[0]), 2);
            Assert.True(points.Last().y < 0 && points.Last().z > points[0].z);

            // With m_Points at zero, the sampler yields nothing.
            curve.m_Points = 0;
            Assert.Empty(curve.CalculateParabolicCurve(ray));
        }

        // The palette's colour precedence.
        [Fact]
        public void PaletteColourPrecedence()
        {
            var palette = ScriptableObject.CreateInstance<UIColorPalette>();
            palette.ValidInteraction = Color.green; palette.ValidMovement = Color.white;
            palette.InvalidMovement = Color.red; palette.Fallback = Color.grey;
            // The first true flag picks the colour, in the order ValidInteraction, ValidMovement,
            // InvalidMovement; when all flags are false, Fallback is used.
            Assert.Equal(Color.green, palette.GetColor(true, true, true));
            Assert.Equal(Color.white, palette.GetColor(false, true, true));
            Assert.Equal(Color.red, palette.GetColor(false, false, true));
            Assert.Equal(Color.grey, palette.GetColor(false, false, false));
        }

        // A button goes Down, Pressed, Up, None; a timed button waits its hold time on the clock.
        [Fact]
        public void ButtonAndTimedButtonTransitions()
        {
            Host.Reset();
            var button = new Button("b");
            // A release while idle leaves the button at None.
            button.Update(false, true);
            Assert.Equal(ButtonStatus.None, button.Status);
            button.Update(true, false); Assert.Equal(ButtonStatus.Down, button.Status);
            button.Update(false, false); Assert.Equal(ButtonStatus.Pressed, button.Status);
            button.Update(false, true); Assert.Equal(ButtonStatus.Up, button.Status);
            button.Update(false, false); Assert.Equal(ButtonStatus.None, button.Status);

            // After 0.2 s held, the timed button stays None. At 0.4 s it has passed its 0.33 s
            // hold and reports Down, then goes through the same states as a plain button.
            var timed = new TimedButton("t", 0.33f);
            timed.Update(true, false);
            Assert.Equal(ButtonStatus.None, timed.Status);
            Host.Wait(0.2f); timed.Update(false, false);
            Assert.Equal(ButtonStatus.None, timed.Status);
            Host.Wait(0.2f); timed.Update(false, false);
            Assert.Equal(ButtonStatus.Down, timed.Status);
            timed.Update(false, false); Assert.Equal(ButtonStatus.Pressed, timed.Status);
            timed.Update(false, true); Assert.Equal(ButtonStatus.Up, timed.Status);
            timed.Update(false, false); Assert.Equal(ButtonStatus.None, timed.Status);
        }
    }
}
