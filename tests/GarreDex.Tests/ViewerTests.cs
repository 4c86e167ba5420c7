/*
 * Runs the viewer end to end inside StandInEngine. Each test resets the engine, sends the console
 * into one in-memory log, and builds the start scene through PortalHopper.Program.BuildStartScene.
 * It then runs frames until a log line, scene state or component value shows the expected result.
 * Locations come from invoking the Builder assembly's entry point on a temporary copy of the
 * sample location, and one test also serves them over HTTP with TestHttpServer. Private fields and
 * Unity message methods are reached by reflection where a scene would otherwise wire them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CaldaLia.HopperCore;
using CaldaLia.Managers;
using CaldaLia.Player;
using CaldaLia.Rig;
using CaldaLia.User;
using CaldaLia.Utils;
using CaldaLia.VRML;
using GarreDex.Core.Components;
using GarreDex.Core.Hopper;
using GarreDex.Nodes;
using GarreDex.Nodes.IO;
using Scripts.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace GarreDex.Tests
{
    // The viewer as the PortalHopper host starts it; the builder example makes the location it opens.
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// Holds all console output of one test. Assertions search it with Contains or count pieces
        /// with Split, and text from earlier steps stays in it for the whole test.
        /// </summary>
        readonly StringWriter m_Log = new StringWriter();
        /// <summary>
        /// The original writers are kept so that Dispose can put them back; otherwise later tests
        /// would keep writing into this instance's log.
        /// </summary>
        readonly TextWriter m_Out = Console.Out, m_Error = Console.Error;

        public ViewerTests()
        {
            // xUnit builds a new instance for each test, so every test starts with an empty
            // engine.
            StandInEngine.Reset();
            // TextWriter.Synchronized serializes writes, so lines written from several threads
            // cannot interleave inside the StringWriter.
            var log = TextWriter.Synchronized(m_Log);
            Console.SetOut(log);
            Console.SetError(log);
        }

        public void Dispose()
        {
            Console.SetOut(m_Out);
            Console.SetError(m_Error);
            // Resetting again drops this test's objects, so the next test does not find them.
            StandInEngine.Reset();
        }

        /// <summary>
        /// Each read copies the whole text, so a count taken before a step stays a valid baseline
        /// to compare with after it.
        /// </summary>
        string Log => m_Log.ToString();

        static string NewDir()
        {
            // A GUID in "N" format (32 hex digits, no dashes) makes each directory unique, so
            // tests cannot see each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time. Two levels up from
        /// tests/GarreDex.Tests is the repository root, which holds the examples folder.
        /// </summary>
        static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string thisFile = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", ".."));

        // Frames at up to a thousand a second, so that file and http reads can finish meanwhile.
        static bool RunUntil(Func<bool> done) => StandInEngine.RunUntil(() =>
        {
            // The 1 ms sleep per frame gives background work real time to progress. 20000 is
            // passed on as the limit, and callers assert that the condition was met within it.
            Thread.Sleep(1);
            return done();
        }, 20000);

        // The builder example turns a copy of its sample location, with the start point moved, into a zip and a .vrml.
        static string BuildSampleLocation(string outDir)
        {
            // The sample is copied, keeping its relative folder layout, so the edit of
            // LocationData.json below never touches the repository files.
            string project = Path.Combine(NewDir(), "Sample");
            foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot(), "examples", "Builder", "SampleLocation"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(project, Path.GetRelativePath(Path.Combine(RepoRoot(), "examples", "Builder", "SampleLocation"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string location = Path.Combine(project, "Locations", "Harbor");
            string locationData = Path.Combine(location, "LocationData.json");
            var data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(locationData));
            // With the start point moved to x 3, z 4 and a yaw of 90, V1 can tell a placed visitor
            // from the default one. A 90-degree turn about y sends forward from +z to +x, which is
            // the Vector3.right asserted later.
            data["StartPointData"]["Position"]["x"] = 3.0;
            data["StartPointData"]["Position"]["z"] = 4.0;
            data["StartPointData"]["Rotation"]["y"] = 90.0;
            File.WriteAllText(locationData, data.ToString());
            // The entry point gets the location folder and the output directory twice, and it must
            // return 0.
            Assert.Equal(0, Assembly.Load("Builder").EntryPoint.Invoke(null, new object[] { new[] { location, outDir, outDir } }));
            // The builder runs in this process on the same engine, so the objects it left behind
            // are dropped before the viewer starts.
            StandInEngine.Reset();
            return Path.Combine(outDir, "Harbor.vrml");
        }

        /// <summary>
        /// The 1e-3 tolerance absorbs float rounding, such as the tiny leftover components of a
        /// 90-degree rotation.
        /// </summary>
        static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}");

        [Fact]
        public void V1_OpensTheBuildersVrml_FromAFileAndOverHttp()
        {
            string outDir = NewDir();
            string vrml = BuildSampleLocation(outDir);
            // The server maps each request path to a file of the same name in outDir, so the
            // builder's output is reachable over HTTP.
            using var server = new TestHttpServer((request, body) => (200, File.ReadAllBytes(Path.Combine(outDir, request.Url.AbsolutePath.TrimStart('/')))));
            string url = server.Url;
            // Every "outDir/" prefix in the portal text becomes the server URL, so for example
            // outDir + "/Harbor.zip" becomes url + "Harbor.zip", and Http.vrml loads everything
            // over HTTP.
            File.WriteAllText(Path.Combine(outDir, "Http.vrml"), File.ReadAllText(vrml).Replace(outDir + "/", url));
            foreach (string path in new[] { vrml, url + "Http.vrml" })
            {
                // The engine is reset between the file and the HTTP pass, but the log is not,
                // which is why the greeting is counted below.
                StandInEngine.Reset();
                PortalHopper.Program.BuildStartScene(new[] { path });
                // Split returns one piece more than there are occurrences. A larger count
                // afterwards therefore means a new greeting from this pass, not the one left over
                // from the file pass.
                int lines = Log.Split("Hello from the location logic").Length;
                // The loading scene goes last, after the visitor is placed.
                Assert.True(RunUntil(() => Log.Split("Hello from the location logic").Length > lines && !SceneManager.GetSceneByName("LoadingScene").IsValid()), Log);

                Scene scene = SceneManager.GetSceneByName("GarreDex");
                // Only root objects that carry ObjectIdentifierData count as location entities;
                // the rig and other scene objects are left out.
                var objects = scene.GetRootGameObjects().Where(go => go.GetComponent<ObjectIdentifierData>() != null).ToList();
                Assert.Equal(new[] { "Lamp", "Screen" }, objects.Select(go => go.name).OrderBy(n => n));
                Assert.NotNull(objects.Single(go => go.name == "Screen").GetComponent<ImageScreenData>());
                Transform rig = UserRig.Instance.transform;
                AssertNear(new Vector3(3, 0, 4), rig.position);
                AssertNear(Vector3.right, rig.forward);
            }
        }

        [Fact]
        public void V1_AVrmlWithoutTheProtocolOrWithAnUnreachableZip_IsReported()
        {
            string dir = NewDir();
            // none.vrml holds only an optional META_INFO protocol, which gives the viewer nothing
            // to load. gone.vrml names GARREDEX_PROTOCOL but points at a zip that is never
            // written.
            File.WriteAllText(Path.Combine(dir, "none.vrml"), "<vrml version=\"2.0\"><protocol name=\"META_INFO\" version=\"1\" optional=\"true\"/></vrml>");
            File.WriteAllText(Path.Combine(dir, "gone.vrml"), $"<vrml version=\"2.0\"><protocol name=\"GARREDEX_PROTOCOL\" version=\"1\"><locationPath>{dir}/gone.zip</locationPath></protocol></vrml>");
            PortalHopper.Program.BuildStartScene(new[] { Path.Combine(dir, "none.vrml") });
            Assert.True(RunUntil(() => Log.Contains("holds no protocol this viewer can load")), Log);

            // The second portal goes through the PortalManager that is already running, not
            // through a fresh start scene.
            HopperRoot.Get<PortalManager>().LoadPortal(Path.Combine(dir, "gone.vrml"));
            Assert.True(RunUntil(() => Log.Contains("Could not download " + dir + "/gone.zip")), Log);
        }

        [Fact]
        public void V1_ANewLocation_OpensWithTheBuiltInDefaultSkybox()
        {
            string outDir = NewDir();
            GarreDex.Core.Location location = GarreDex.Core.LocationCreator.CreateNewLocation(Path.Combine(NewDir(), "New"), "Pier");
            var sample = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(RepoRoot(), "examples", "Builder", "SampleLocation", "Locations", "Harbor", "Location.json")));
            // The new location gets only the sample's Lamp entry, wrapped in a fresh array, so the
            // build holds just that one entity.
            File.WriteAllText(location.LocationFile, new Newtonsoft.Json.Linq.JArray(sample.Single(e => (string)e["EntityIdentifier"] == "Lamp")).ToString());
            Assert.Equal(0, Assembly.Load("Builder").EntryPoint.Invoke(null, new object[] { new[] { location.LocationPath, outDir, outDir } }));
            // The builder's SkyboxManager set it; the viewer sets it again from the zip.
            Assert.IsType<Material>(RenderSettings.skybox);
            // Clearing the skybox and resetting means the later IsType check can pass only if
            // loading the zip sets it again.
            RenderSettings.skybox = null;
            StandInEngine.Reset();

            PortalHopper.Program.BuildStartScene(new string[0]);
            // The portal's first protocol builds and starts the load process directly, without
            // going through PortalManager.
            Portal portal = VRMLFileHelper.ReadPortal(File.ReadAllText(Path.Combine(outDir, "Pier.vrml")));
            CaldaLia.Processes.Process load = portal.Protocols[0].CreateLoadProcess(portal);
            load.Start();
            Assert.True(RunUntil(load.IsFinished), Log);
            Assert.Equal(CaldaLia.Processes.Process.ProcessStatus.Success, load.Status);
            Assert.IsType<Material>(RenderSettings.skybox);
            Assert.NotNull(GameObject.Find("Lamp")?.GetComponent<LightData>());
        }

        [Fact]
        public void V2_HopperProvider_ServesTheViewerToTheLocationsNodes()
        {
            PortalHopper.Program.BuildStartScene(new string[0]);
            StandInEngine.Frame();
            var referenceProvider = Object.FindAnyObjectByType<DeserializationReferenceProvider>();
            IHopperReference hopper = referenceProvider.HopperReference;
            int teleports = 0;
            // The counter shows how often teleport callbacks fire. Setting the avatar position
            // must fire exactly one.
            hopper.Rig.RegisterTeleport(() => teleports++);

            hopper.Rig.SetAvatarPosition(new Vector3(2, 0, 3), Vector3.left);
            Assert.Equal(1, teleports);
            AssertNear(new Vector3(2, 0, 3), hopper.Rig.GetPosition());
            AssertNear(Vector3.left, hopper.Rig.GetForward());
            // The head sits 1.7 above the rig. The hand value, (1.7, 1.2, 3.3), matches an offset
            // of 0.3 forward (-x while facing left), 0.3 to the right (+z) and a height of 1.2.
            AssertNear(new Vector3(2, 1.7f, 3), hopper.Rig.GetHeadPosition());
            AssertNear(new Vector3(1.7f, 1.2f, 3.3f), hopper.Rig.GetRightHandPosition());

            hopper.ShowErrorPopup("Oops", "It broke", ("Retry", () => { }));
            // The log line has the form "Popup (severity): title: message [button labels]".
            Assert.Contains("Popup (Low): Oops: It broke [Retry]", Log);

            var target = new GameObject("Target").transform;
            hopper.HopperHighlightingSystem.StartHighlighting(target, true, null, Color.red);
            Assert.Equal(Color.red, target.GetComponent<Highlight>().Color);
            hopper.HopperHighlightingSystem.StopHighlighting(target);
            // Unity's Destroy takes effect only at the end of a frame, so a frame must pass before
            // the removed Highlight is gone.
            StandInEngine.Frame();
            Assert.Null(target.GetComponent<Highlight>());

            // The nodes reach the same services through the reference provider.
            var tree = new NodeTree(referenceProvider, new NodeFactory()) { LogicRunner = new GameObject("LogicRunner").AddComponent<LogicRunner>() };
            // Each node is built with only the tree and a new id. Input 0 is the action that runs
            // it.
            new SetARModeNode(tree, Guid.NewGuid()).Inputs[0].RunAction();
            Assert.True(HopperRoot.Get<ViewModeSwitcher>().IsARMode);
            new PopupWarningNode(tree, Guid.NewGuid()).Inputs[0].RunAction();
            Assert.Contains("Popup (Medium)", Log);
            // The rig, hand and head nodes must report the same values as the IHopperReference rig
            // above, which shows that both reach one service.
            AssertNear(new Vector3(2, 0, 3), ((Vector3Output)new RigNode(tree, Guid.NewGuid()).Outputs[1]).Vector3Value);
            AssertNear(new Vector3(1.7f, 1.2f, 3.3f), ((Vector3Output)new HandNode(tree, Guid.NewGuid()).Outputs[0]).Vector3Value);
            AssertNear(new Vector3(2, 1.7f, 3), ((Vector3Output)new HeadNode(tree, Guid.NewGuid()).Outputs[0]).Vector3Value);
            // The "link" is a shell script that creates a marker file, so opening it shows up as
            // that file appearing. It needs the execute bit to run.
            string link = Path.Combine(NewDir(), "link.sh"), opened = link + ".opened";
            File.WriteAllText(link, $"#!/bin/sh\ntouch '{opened}'\n");
            File.SetUnixFileMode(link, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var openLink = new OpenLinkNode(tree, Guid.NewGuid());
            openLink.SetExtraData(Newtonsoft.Json.JsonConvert.SerializeObject(new { Link = link }));
            openLink.Inputs[0].RunAction();
            // The link opens in another process, so the test polls for up to 5 s instead of
            // running frames.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 5000));
            new ChangeLocationNode(tree, Guid.NewGuid()).Inputs[0].RunAction();
            StandInEngine.RunFrames(3);
            // A ChangeLocationNode without extra data ends with an empty current VRML URL after a
            // few frames.
            Assert.Equal("", HopperRoot.Get<PortalManager>().CurrentVrmlUrl);
        }

        [Fact]
        public void V2_PopupButtons_RunThePopupNodesOkAndCancelFlows()
        {
            PortalHopper.Program.BuildStartScene(new string[0]);
            StandInEngine.Frame();
            var w = new NodesTests.Wbl();
            // Start output 0 feeds the popup's input 0, the two texts feed inputs 1 and 2, and
            // popup outputs 1 and 2 each lead to a debug node that logs which button was pressed.
            var start = w.Node(StartNode.NODE_GUID, 0, 1);
            var popup = w.Node(PopupInfoNode.NODE_GUID, 3, 3);
            w.Link(start, 0, popup, 0);
            w.Link(w.Text("Question"), 0, popup, 1);
            w.Link(w.Text("Go on?"), 0, popup, 2);
            w.Link(popup, 1, w.Debug(w.Text("pressed Ok"), 0), 0);
            w.Link(popup, 2, w.Debug(w.Text("pressed Cancel"), 0), 0);
            var runner = new GameObject("LogicRunner").AddComponent<LogicRunner>();
            runner.LoadLogicFileLocal(w.Save(), Object.FindAnyObjectByType<DeserializationReferenceProvider>(), out _);
            runner.SetRunTree(true);
            StandInEngine.Frame();
            // The popup object is found by its title, "Question", and the named button's onClick
            // is invoked directly.
            void Press(string button) => GameObject.Find("Question").transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            Press("Ok");
            StandInEngine.Frame();
            Assert.Contains("pressed Ok", Log);
            // After Ok the popup object is gone.
            Assert.Null(GameObject.Find("Question"));

            // The popup is opened again by running its input, and Cancel is pressed with no frame
            // in between.
            runner.LocationNodeTree.NodeList.Values.OfType<PopupInfoNode>().Single().Inputs[0].RunAction();
            Press("Cancel");
            Assert.Contains("pressed Cancel", Log);
            // Two pieces mean "pressed Ok" still appears exactly once, so Cancel did not also run
            // the Ok flow.
            Assert.Equal(2, Log.Split("pressed Ok").Length);
        }

        [Fact]
        public void V3_SettingsRoom_ListsCreatesAndRejectsUsers_AndEntersTheWorld()
        {
            // Removing the saved Users and Avatars folders leaves exactly one user, ada, saved
            // just below.
            foreach (string folder in new[] { "Users", "Avatars" })
                if (Directory.Exists(Path.Combine(Application.persistentDataPath, folder)))
                    Directory.Delete(Path.Combine(Application.persistentDataPath, folder), true);
            UserSettings.Save(new UserSettings { UUID = Guid.NewGuid().ToString("B"), FirstName = "Ada", Lastname = "Lovelace", Handle = "ada" });
            // home.vrml is never written, so every attempt to open it ends in the read failure the
            // test finally waits for.
            string home = Path.Combine(NewDir(), "home.vrml");
            PortalHopper.Program.BuildStartScene(new[] { home });

            var room = new GameObject("SettingsRoom");
            // While the room is inactive, Unity holds back the manager's Awake and OnEnable. The
            // private fields are set first, and the manager starts only when SetActive(true) runs.
            room.SetActive(false);
            var manager = room.AddComponent<SettingsRoomManager>();
            void Set(string field, object value) => typeof(SettingsRoomManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, value);
            // Builds a list container with one "Entry" template child carrying Button, TMP_Text
            // and TriggerForwarder, and assigns it to the private field.
            GameObject List(string field)
            {
                var list = new GameObject(field);
                list.transform.SetParent(room.transform);
                var entry = new GameObject("Entry");
                entry.transform.SetParent(list.transform);
                entry.AddComponent<UnityEngine.UI.Button>();
                entry.AddComponent<TMP_Text>();
                entry.AddComponent<TriggerForwarder>();
                Set(field, list);
                return list;
            }
            // Creates a component of type T on its own object under the room and assigns it to the
            // private field of that name.
            T Field<T>(string field) where T : Component
            {
                var component = new GameObject(field).AddComponent<T>();
                component.transform.SetParent(room.transform);
                Set(field, component);
                return component;
            }
            GameObject users = List("m_UserList"), avatars = List("m_AvatarList");
            Set("m_NoUserDefinedText", new GameObject("NoUser"));
            Set("m_NoAvatarDefinedText", new GameObject("NoAvatar"));
            // The order of this array fixes the indexes used later: 0 is the first name and 1 the
            // last name.
            var inputs = new[] { "m_FirstNameInputField", "m_LastNameInputField", "m_HandleInputField", "m_InitialHostInputField", "m_AvatarResourceInputField", "m_AvatarPrefabNameInputField" }
                .Select(Field<TMP_InputField>).ToArray();
            foreach (var input in inputs)
                input.text = "";
            var error = Field<TMP_Text>("m_CreateUserErrorText");
            Field<TMP_Text>("m_CreateAvatarErrorText");
            Field<TMP_Text>("m_GuidAlwaysInvisible").text = "";
            StandInEngine.Frame();
            room.SetActive(true);
            StandInEngine.RunFrames(5);

            Assert.Equal(new[] { "ada" }, users.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            // No avatar is saved, so the avatar list stays hidden.
            Assert.False(avatars.activeSelf);

            manager.OnCreateNewUser();
            Assert.Contains("Please give a first and last name", error.text);
            // The rejected request must not write a second settings file.
            Assert.Single(UserSettings.ListUserSettingsFileNames());

            inputs[0].text = "Grace";
            inputs[1].text = "Hopper";
            manager.OnCreateNewUser();
            StandInEngine.RunFrames(5);
            // Ordinal order puts "Grace Hopper" before "ada", because uppercase letters sort
            // before lowercase ones.
            Assert.Equal(new[] { "Grace Hopper", "ada" }, users.GetComponentsInChildren<TMP_Text>().Select(t => t.text).OrderBy(t => t, StringComparer.Ordinal));

            manager.OnButtonEnterWorld();
            Assert.Equal("Grace", UserSettings.global.FirstName);
            // Three pieces mean the read failure for home appears twice in the log.
            Assert.True(RunUntil(() => Log.Split("Could not read the vrml " + home).Length == 3), Log);
        }

        // C6 in the viewer: the physics engine's trigger calls are made by hand, as the stand-in has none.
        [Fact]
        public void SnapField_PinsAnEnteringObject_AndGivesBackItsKinematicStateWhenItLeaves()
        {
            PortalHopper.Program.BuildStartScene(new string[0]);
            var zone = new GameObject("Zone");
            zone.transform.position = new Vector3(1, 2, 3);
            zone.AddComponent<TransformData>();
            var snap = zone.AddComponent<SnapFieldData>();
            // AfterDeserialization is called by hand, as no location load does it here.
            snap.AfterDeserialization();
            StandInEngine.RunFrames(5);

            var box = new GameObject("Box");
            box.AddComponent<ObjectIdentifierData>();
            box.AddComponent<TransformData>();
            box.AddComponent<VisualObjectData>();
            var body = box.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var collider = box.AddComponent<BoxCollider>();
            // Invokes the private Unity message method of that name with the box's collider.
            void Trigger(string message) => typeof(SnapFieldData).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(snap, new object[] { collider });

            Trigger("OnTriggerEnter");
            AssertNear(new Vector3(1, 2, 3), box.transform.position);
            StandInEngine.RunFrames(5);
            Trigger("OnTriggerExit");
            // The box was kinematic before it entered, and it must be kinematic again after it
            // leaves.
            Assert.True(body.isKinematic);
        }

        [Fact]
        public void V4_LampsLightsAndMonitor_SetTheirMaterials()
        {
            // Each renderer gets a fresh material with a null shader, which the test reads back
            // afterwards.
            Material NewRenderer(GameObject go) => go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            var lamps = Enumerable.Range(0, 16).Select(i =>
            {
                var lamp = new GameObject("Lamp" + i).AddComponent<ButtonLamp>();
                lamp.lamp = lamp.transform;
                lamp.lightColor = ButtonLamp.eColor.Green;
                NewRenderer(lamp.gameObject);
                return lamp;
            }).ToList();
            lamps[0].on = true;
            StandInEngine.Frame();
            // A lit green lamp emits (0.15, 1, 0). An unlit one has black with zero alpha.
            Assert.Equal(new Color(0.15f, 1f, 0f, 1f), lamps[0].lamp.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
            Assert.Equal(new Color(0f, 0f, 0f, 0f), lamps[1].lamp.GetComponent<Renderer>().material.GetColor("_EmissionColor"));

            lamps[0].on = false;
            var control = new GameObject("Control").AddComponent<ControlAnimateLights>();
            control.controls = lamps;
            // Up to 0.9 s every lamp stays off; by 1.1 s the animation has switched at least one
            // on. 100 is the limit passed to RunUntil.
            StandInEngine.RunUntil(() => Time.time > 0.9f, 100);
            Assert.All(lamps, lamp => Assert.False(lamp.on));
            StandInEngine.RunUntil(() => Time.time > 1.1f, 100);
            Assert.Contains(lamps, lamp => lamp.on);

            // global:: is needed because "using System.Threading" would otherwise make Monitor
            // mean System.Threading.Monitor.
            var monitor = new GameObject("Monitor").AddComponent<global::Monitor>();
            monitor.screen = monitor.transform;
            Material screen = NewRenderer(monitor.gameObject);
            monitor.screenImage = 6;
            monitor.on = true;
            StandInEngine.Frame();
            // With screenImage 6 the texture offset is (0.5, 0.25) while on, and (0, 0.5) once
            // switched off.
            Assert.Equal(new Vector2(0.5f, 0.25f), screen.mainTextureOffset);
            monitor.on = false;
            StandInEngine.Frame();
            Assert.Equal(new Vector2(0f, 0.5f), screen.mainTextureOffset);
        }
    }
}
