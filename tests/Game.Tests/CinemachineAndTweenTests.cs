/*
 * Six facts, each inside its own TestWorld: two call the Cinemachine timeline track and math
 * helpers without advancing time, and four add example behaviours to fresh GameObjects, step
 * frames through Engine.Frame or TestWorld.Run, and compare the resulting transforms within small
 * tolerances.
 */
using System.Collections.Generic;
using Cinemachine;
using Cinemachine.Timeline;
using Cinemachine.Utility;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

// Cinemachine's track and rotation helpers, the DOTween examples, LookAtCamera and Loading.
public class CinemachineAndTweenTests
{
    /// <summary>
    /// Dictionary-backed resolver: an id counts as valid only when it was set, so
    /// ExposedReference.Resolve falls back to the default value for every other name.
    /// </summary>
    class Table : Dictionary<PropertyName, Object>, IExposedPropertyTable
    {
        public void SetReferenceValue(PropertyName id, Object value) => this[id] = value;
        public Object GetReferenceValue(PropertyName id, out bool valid) { valid = TryGetValue(id, out var v); return v; }
        public void ClearReferenceValue(PropertyName id) => Remove(id);
    }

    // Tweens run for seconds: unpaced 1/16 s frames.
    static void Play(float s) { for (int i = 0; i < Mathf.RoundToInt(s * 16); i++) Engine.Frame(1 / 16f); }

    static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 1e-3f);

    [Fact]
    public void TrackMixerNamesResolvedShotsKeepsOthersAndTakesEveryInput()
    {
        using (new TestWorld())
        {
            var track = ScriptableObject.CreateInstance<CinemachineTrack>();
            // Only hit's camera is named cam, which is the one key the resolver table below holds.
            TimelineClip hit = track.CreateClip<CinemachineShot>(), miss = track.CreateClip<CinemachineShot>();
            miss.displayName = "Wide";
            ((CinemachineShot)hit.asset).VirtualCamera.exposedName = "cam";
            var graph = PlayableGraph.Create();
            graph.SetResolver(new Table { ["cam"] = new GameObject("CloseUp").AddComponent<CinemachineVirtualCamera>() });
            // Three inputs are asked for with only two clips on the track: the checks expect the
            // mixer to keep 3, the resolved clip to take its camera object's name CloseUp, and
            // Wide to stay.
            var mixer = track.CreateTrackMixer(graph, new GameObject("Director"), 3);
            Assert.Equal("CloseUp", hit.displayName);
            Assert.Equal("Wide", miss.displayName);
            Assert.Equal(3, mixer.GetInputCount());
        }
    }

    [Fact]
    public void RotationAndRectHelpersKeepTheirStatedRules()
    {
        using (new TestWorld())
        {
            Vector3 up = Vector3.up;
            Quaternion lookUp = Quaternion.Euler(-90, 0, 0), side = Quaternion.Euler(0, 90, 0), tilted = Quaternion.Euler(10, 30, 0);
            // Yaw the short way round, pitch blended, no roll; a forward along up falls back to Slerp.
            var q = UnityQuaternionExtensions.SlerpWithReferenceUp(Quaternion.Euler(30, 10, 0), Quaternion.Euler(-10, 350, 0), 0.5f, up);
            // Pitch 30 yaw 10 to pitch −10 yaw 350 at 0.5: the yaws lie 20° apart across 0, so
            // halfway is 0, not 180, and the pitch is (30 − 10) / 2 = 10.
            Assert.True(Quaternion.Angle(Quaternion.Euler(10, 0, 0), q) < 0.01f);
            q = UnityQuaternionExtensions.SlerpWithReferenceUp(lookUp, side, 0.3f, up);
            Assert.True(Quaternion.Angle(Quaternion.Slerp(lookUp, side, 0.3f), q) < 0.01f);

            Assert.Equal(new Quaternion(0, 0, 0.6f, 0.8f), new Quaternion(0, 0, 3, 4).Normalized());
            Assert.Equal(new Quaternion(0, 0, 0, 0), new Quaternion(1e-6f, 0, 0, 1e-6f).Normalized());

            Assert.Equal(Vector2.zero, tilted.GetCameraRotationToTarget(Vector3.zero, up));
            // Direction (1, √2, 1): a horizontal length of √2 gives a 45° elevation, and atan2(1,
            // 1) a 45° heading; the expected (−45, 45) writes upward tilt as a negative x angle.
            Vector2 rot = Quaternion.identity.GetCameraRotationToTarget(new Vector3(1, Mathf.Sqrt(2), 1), up);
            Assert.True((rot - new Vector2(-45, 45)).magnitude < 0.01f);
            // Applying it turns the camera onto the target, also from looking straight up.
            foreach (var (o, dir) in new[] { (tilted, new Vector3(3, 4, -2)), (lookUp, Vector3.right) })
                Assert.True(Vector3.Angle(dir, o.ApplyCameraRotation(o.GetCameraRotationToTarget(dir, up), up) * Vector3.forward) < 0.01f);

            // Inflating by (1, −1): x grows by 1 on each side, from −1 and 10 → 12 wide; y shrinks
            // by 1 on each side, from 1 and 4 → 2 high.
            Assert.Equal(new Rect(-1, 1, 12, 2), new Rect(0, 0, 10, 4).Inflated(new Vector2(1, -1)));
        }
    }

    [Fact]
    public void BasicsMovesBothCubesByTheOffsetAndBackForever()
    {
        using (new TestWorld())
        {
            var basics = new GameObject("Basics").AddComponent<Basics>();
            Vector3 a = new Vector3(1, 0, 0), b = new Vector3(0, 1, 5), d = new Vector3(-2, 2, 0);
            (basics.cubeA = new GameObject("CubeA").transform).position = a;
            (basics.cubeB = new GameObject("CubeB").transform).position = b;
            // Each pair is (seconds to play, fraction of d): 0.5 s is 8 frames at half, 1 s
            // reaches d, 1.25 s is back to 0.75, 2 s is home, and 103 s, an odd count of 1 s legs,
            // is at d.
            foreach (var (s, k) in new[] { (0.5f, 0.5f), (0.5f, 1f), (0.25f, 0.75f), (0.75f, 0f), (101f, 1f) })
            {
                Play(s);
                Near(a + d * k, basics.cubeA.position);
                Near(b + d * k, basics.cubeB.position);
            }
        }
    }

    [Fact]
    public void SequenceRisesTurningThenFlattensWhileMovingXFourTimesBackAndForth()
    {
        using (new TestWorld())
        {
            var target = new GameObject("Sequences").AddComponent<Sequences>().target = new GameObject("Target").transform;
            target.position = new Vector3(1, 0, 3);
            float[,] at = // time, x, y, yaw, scale y
                { { 0.5f, 2, 1, 67.5f, 1 }, { 1, 3, 2, 135, 1 }, { 2, 5, 2, 135, 0.2f }, { 2.5f, 4, 2, 135, 0.6f },
                { 4, 1, 0, 0, 1 }, { 6, 5, 2, 135, 0.2f }, { 8, 1, 0, 0, 1 }, { 9, 1, 0, 0, 1 } };
            float now = 0;
            // The rows show two seconds forward, then play back: 2.5 s matches forward 1.5 s (x 4,
            // scale y 0.6), 4 s is the start, 6 s and 8 s repeat the ends, and 9 s shows no
            // further motion.
            for (int i = 0; i < at.GetLength(0); i++)
            {
                Play(at[i, 0] - now);
                now = at[i, 0];
                Near(new Vector3(at[i, 1], at[i, 2], 3), target.position);
                Assert.True(Quaternion.Angle(Quaternion.Euler(0, at[i, 3], 0), target.rotation) < 0.01f);
                Assert.Equal(at[i, 4], target.localScale.y, 3);
            }
        }
    }

    [Fact]
    public void LookAtCameraFacesTheCameraEachFrame()
    {
        using (new TestWorld())
        {
            var look = new GameObject("Sign").AddComponent<LookAtCamera>();
            var cam = look._cameraTrans = new GameObject("Main Camera").AddComponent<Camera>().transform;
            look.transform.position = new Vector3(3, 1, 2);
            foreach (var camAt in new[] { new Vector3(0, 0, -10), new Vector3(-4, 6, 0) })
            {
                cam.position = camAt;
                TestWorld.Run(1 / 60f);
                // The sign's forward must point at the camera within 0.01°, again after the camera
                // is moved between frames.
                Assert.True(Vector3.Angle(camAt - look.transform.position, look.transform.forward) < 0.01f);
            }
        }
    }

    [Fact]
    public void LoadingScalesUpAndSpinsADegreeAFrameAboutItsOwnUp()
    {
        using (new TestWorld())
        {
            var t = new GameObject("Loading").AddComponent<Loading>().transform;
            t.rotation = Quaternion.Euler(0, 0, 90);
            TestWorld.Run(10 / 60f);
            Assert.Equal(new Vector2(1.5f, 1.5f), (Vector2)t.localScale);
            // Right-multiplying by AngleAxis(10, up) turns about the object's own up, which after
            // the 90° roll about z points along world −x; 10° over 10/60 s is one degree per 1/60
            // s frame.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 90) * Quaternion.AngleAxis(10, Vector3.up), t.rotation) < 0.01f);
        }
    }
}
