/*
 * Checks the scenery scripts: the water mesh in the full example scene that Session.Start builds,
 * and the level-of-detail, water-following, reflection, C-17, checkpoint and capture scripts in
 * small scenes built after Engine.Reset. Each small scene is set up under an inactive root,
 * activated, and stepped with Engine.Frame or Engine.Run before the asserts read transforms,
 * render state, animation state or the engine's log.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>Job 18: the scenery scripts, the water in the example's scene, the others in small scenes of their own.</summary>
    public class SceneryTests
    {
        [Fact]
        public void FogWaterBuildsItsCentredGridWithTangentsAndFlowsItsWaves()
        {
            Session.Start();
            MeshFilter filter = GameObject.Find("Water").GetComponent<MeshFilter>();
            Mesh mesh = filter.mesh;
            // 16 by 16 vertices make 15 by 15 cells of two triangles each, 6 indices a cell: 1350
            // indices.
            Assert.Equal(16 * 16, mesh.vertexCount);
            Assert.Equal(15 * 15 * 6, mesh.triangles.Length);
            // The grid is centred on the origin in x and z, with an x half-extent of 375: 750
            // across 15 cells, 50 a cell.
            Assert.True(mesh.bounds.center.x == 0 && mesh.bounds.center.z == 0 && mesh.bounds.extents.x == 375);
            Assert.Equal(Enumerable.Repeat(new Vector4(1, 0, 0, -1), 256), mesh.tangents);

            // After a second, frames are stepped until the vertices change, so before and after
            // are two consecutive wave states.
            Engine.Run(1);
            Vector3[] before = mesh.vertices, after;
            do
            {
                Engine.Frame();
                after = mesh.vertices;
            } while (after.SequenceEqual(before));
            // The first row of 16 vertices, where the waves start, lies between 0 and 2.
            Assert.All(after.Take(16), v => Assert.InRange(v.y, 0f, 2f));
            // Each later vertex takes three quarters of the old height of the vertex one row
            // before it and a quarter of its own old height, so waves move one row an update: row
            // before at 1 and own at 0 give 0.75.
            for (int k = 16; k < after.Length; k++)
                Assert.Equal(Mathf.Lerp(before[k - 16].y, before[k].y, 0.25f), after[k].y, 4);
            Assert.Contains(after, v => v.y > 0.1f);
        }

        /// <summary>
        /// Records whether culling is inverted at the moment the camera it sits on is about to
        /// render.
        /// </summary>
        class RenderProbe : MonoBehaviour
        {
            public bool reverted;
            void OnPreRender() { reverted = GL.invertCulling; }
        }

        [Fact]
        public void LodWaterPlaneAndReflectionCameraFollowTheMainCamera()
        {
            Engine.Reset();
            GameObject root = Root();
            var cam = Add<Camera>("Main Camera", root);
            cam.tag = "MainCamera";
            // The island sits 3000 ahead, with locators at 2500 and 3500.
            var lod = Add<LODScript>("Island", root, new Vector3(0, 0, 3000));
            lod.ObjectHQ = Obj("HQ", lod.gameObject);
            lod.ObjectLQ = Obj("LQ", lod.gameObject);
            lod.Locators = new[] { Obj("Near", lod.gameObject, new Vector3(0, 0, 2500)).transform, Obj("Far", lod.gameObject, new Vector3(0, 0, 3500)).transform };
            var water = Add<WaterplaneFollow>("Water", root, new Vector3(0, -0.5f, 0));
            var reflection = Add<Camera>("Reflection Camera", root);
            reflection.gameObject.AddComponent<ReflectionCameraControl>();
            var probe = reflection.gameObject.AddComponent<RenderProbe>();
            Add<MirrorReflection>("Mirror", root).m_TextureSize = 128;
            root.SetActive(true);
            Engine.Frame();
            Assert.True(lod.ObjectLQ.activeSelf && !lod.ObjectHQ.activeSelf);
            // The reflection camera renders into MirrorReflection's static texture, sized by
            // m_TextureSize.
            Assert.Same(MirrorReflection.m_ReflectionTexture, reflection.targetTexture);
            Assert.Equal(128, reflection.targetTexture.width);
            // Culling is inverted while the reflection camera renders and is restored after it.
            Assert.True(probe.reverted && !GL.invertCulling);

            cam.transform.position = new Vector3(100, 50, 1600);
            Engine.Frame();
            Assert.True(lod.ObjectHQ.activeSelf && !lod.ObjectLQ.activeSelf);
            // One frame later the water has moved only part of the way toward the camera's z of
            // 1600; after three seconds it is within 10 of the camera's x and z, at its own height
            // of -0.5.
            Assert.InRange(water.transform.position.z, 1f, 1000f);
            Engine.Run(3);
            Assert.True(Vector3.Distance(water.transform.position, new Vector3(100, -0.5f, 1600)) < 10);
            cam.transform.position = Vector3.zero;
            // With the camera back at the origin, Reset puts the water at (0, -0.5, 0) at once.
            water.Reset();
            Assert.Equal(new Vector3(0, -0.5f, 0), water.transform.position);
        }

        [Fact]
        public void C17AlternatesGearAndRampDoors()
        {
            Engine.Reset();
            GameObject root = Root();
            var c17 = Add<C17Controller>("C-17", root);
            c17.LocalAnimator = c17.gameObject.AddComponent<Animator>();
            c17.RampDoors = c17.gameObject.AddComponent<Animation>();
            // The three-second ramp clip is registered under the name the controller plays.
            c17.RampDoors.AddClip(new AnimationClip { name = "RampDoorsOpen", length = 3 }, "RampDoorsOpen");
            c17.DemoStart = true;
            root.SetActive(true);
            AnimationState ramp = c17.RampDoors["RampDoorsOpen"];

            // DemoStart runs the cycle by itself: by 3.5 s the gear is down and the ramp has
            // played to its end at 3 and stopped.
            Engine.Run(3.5f);
            Assert.True(c17.LocalAnimator.GetBool("GearDown") && !c17.LocalAnimator.GetBool("GearUp"));
            Assert.True(ramp.time == 3 && !c17.RampDoors.isPlaying);
            // At 6 s the gear is up and the ramp plays backward at speed -1, part way through.
            Engine.Run(2.5f);
            Assert.True(c17.LocalAnimator.GetBool("GearUp") && !c17.LocalAnimator.GetBool("GearDown"));
            Assert.True(ramp.speed == -1 && c17.RampDoors.isPlaying && ramp.time > 1 && ramp.time < 3);
            // At 10.5 s the gear is down again and the ramp plays forward.
            Engine.Run(4.5f);
            Assert.True(c17.LocalAnimator.GetBool("GearDown") && ramp.speed == 1 && c17.RampDoors.isPlaying);
        }

        [Fact]
        public void DragCheckpointsKeepsItsMarkersAboutIt()
        {
            Engine.Reset();
            GameObject root = Root();
            var drag = Add<DragCheckpoints>("Drag", root, new Vector3(100, 0, 0));
            drag.m_firstCP = Obj("First", root, new Vector3(100, 0, 10)).transform;
            drag.m_lastCP = Obj("Last", root, new Vector3(100, 0, -10)).transform;
            root.SetActive(true);
            // After one frame the first checkpoint is 100 above the drag object, at its own x and
            // z.
            Engine.Frame();
            Assert.True(Vector3.Distance(drag.m_firstCP.position, new Vector3(100, 100, 10)) < 1e-3f);

            // Moved to z 500 and turned 90 degrees about y, the markers keep their ±10 offsets
            // along world z and their height of 100, while the last one turns to face world x.
            drag.transform.position = new Vector3(0, 0, 500);
            drag.transform.rotation = Quaternion.Euler(0, 90, 0);
            Engine.Frame();
            Assert.True(Vector3.Distance(drag.m_firstCP.position, new Vector3(0, 100, 510)) < 1e-3f);
            Assert.True(Vector3.Distance(drag.m_lastCP.position, new Vector3(0, 100, 490)) < 1e-3f);
            Assert.True(Vector3.Distance(drag.m_lastCP.forward, Vector3.right) < 1e-3f);
        }

        [Fact]
        public void CaptureCameraKeysTakeTheScreenshotAndRestoreTheLights()
        {
            Engine.Reset();
            Color ambient = RenderSettings.ambientLight;
            GameObject root = Root();
            var capture = Add<CaptureCamera>("Capture", root);
            capture.MainLight = Add<Light>("Main Light", root);
            capture.AuxLight = Add<Light>("Aux Light", root);
            root.SetActive(true);
            Engine.Frame();
            // On starting, both lights are switched off and the ambient light is set to white.
            Assert.False(capture.MainLight.enabled || capture.AuxLight.enabled);
            Assert.True(RenderSettings.ambientLight == Color.white);

            Key(KeyCode.C);
            // Key presses a key for one frame and releases it the next; Engine.Log records the
            // screenshot call, matched here by its exact text.
            Assert.Contains("Application.CaptureScreenshot: IslandT33.png x4", Engine.Log);
            // V turns both lights back on and restores the ambient colour saved at the start of
            // the test.
            Key(KeyCode.V);
            Assert.True(capture.MainLight.enabled && capture.AuxLight.enabled && RenderSettings.ambientLight == ambient);
        }
    }
}
