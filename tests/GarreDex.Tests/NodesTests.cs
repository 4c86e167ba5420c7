/*
 * Tests for logic nodes: each test builds a node graph in memory with Wbl, saves it as JSON to a
 * temp .wbl file, loads it into a LogicRunner on a new GameObject, starts it, and then checks
 * printed lines and scene state. Console output and error go into one StringWriter for the life of
 * the test, and Run clears that log after loading, so Lines holds only what the running graph
 * printed. StandInEngine is reset per test and driven with RunFrames or RunUntil when a graph
 * needs frames to pass. Register puts named objects into the ObjectManager so Object nodes can
 * refer to them by Guid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins.Serialization;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;
using Xunit;

namespace GarreDex.Tests
{
    /// <summary>
    /// Logic node jobs N1-N4, N6-N8: each test writes a .wbl, loads it into a LogicRunner on a
    /// GameObject and runs frames with the stand-in engine.
    /// </summary>
    public class NodesTests : IDisposable
    {
        /// <summary>
        /// Both Console.Out and Console.Error write here, so Debug node output and error reports
        /// land in one ordered log.
        /// </summary>
        private readonly StringWriter m_Log = new StringWriter();
        /// <summary>
        /// The writers in place before the test are kept so Dispose can put them back; xUnit builds
        /// a new instance for each test, so constructor and Dispose bracket every test.
        /// </summary>
        private readonly TextWriter m_Out = Console.Out, m_Error = Console.Error;

        public NodesTests()
        {
            // The engine keeps one scene and frame loop for the whole process, so it is reset
            // before each test.
            StandInEngine.Reset();
            Console.SetOut(m_Log);
            Console.SetError(m_Log);
        }

        public void Dispose()
        {
            Console.SetOut(m_Out);
            Console.SetError(m_Error);
        }

        /// <summary>
        /// Splitting on Environment.NewLine with RemoveEmptyEntries drops the empty entry after the
        /// last newline, so a run that printed "a" and "b" gives exactly { "a", "b" }.
        /// </summary>
        private string[] Lines => m_Log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>Loads the file into a new LogicRunner, forgets the load log and starts it.</summary>
        private LogicRunner Run(Wbl wbl)
        {
            var runner = new GameObject("Logic").AddComponent<LogicRunner>();
            // The saved temp path is loaded; the content the call hands back is not needed here.
            runner.LoadLogicFileLocal(wbl.Save(), null, out _);
            // Whatever loading printed is dropped, so assertions see only what the graph prints
            // once started.
            m_Log.GetStringBuilder().Clear();
            // The asserts right after Run in N1 expect the lines of the Start chain already, so
            // the start flow runs inside this call and needs no frames.
            runner.SetRunTree(true);
            return runner;
        }

        [Fact]
        public void N1_HandMadeWblRunsFromLogicRunner()
        {
            // The signal is registered through a SignalsManager so the BoolSignalNode below can
            // find it by IdAsString.
            var running = new BoolSignal("running", false);
            // The signal is true when the While node first checks it, so its body runs once; the
            // body sets it back to false through the signal node's input 1, which ends the loop.
            running.ChangeValue(true);
            new GameObject("Signals").AddComponent<SignalsManager>().Add(running);

            // Flow: Start prints "Hello World", If on CastToBool("true") goes to For, which counts
            // from the Int 1 to the cast 3 and prints each index, then While, then a branch on
            // parsed JSON, which prints a merged vector.
            var w = new Wbl();
            var start = w.Node(StartNode.NODE_GUID, 0, 1);
            var combine = w.Node(CombineTextNode.NODE_GUID, 2, 1);
            w.Link(w.Text("Hello "), 0, combine, 0);
            w.Link(w.Text("World"), 0, combine, 1);
            var hello = w.Debug(combine, 0);
            w.Link(start, 0, hello, 0);
            var ifNode = w.Node(IfNode.NODE_GUID, 2, 2);
            w.Link(hello, 0, ifNode, 0);
            var yes = w.Node(CastToBoolNode.NODE_GUID, 1, 1);
            w.Link(w.Text("true"), 0, yes, 0);
            w.Link(yes, 0, ifNode, 1);
            var three = w.Node(CastToIntNode.NODE_GUID, 1, 1);
            w.Link(w.Text("3"), 0, three, 0);
            var forNode = w.Node(ForNode.NODE_GUID, 5, 3);
            w.Link(ifNode, 0, forNode, 0);
            var one = w.Node(CastToFloatNode.NODE_GUID, 1, 1);
            w.Link(w.Text("1"), 0, one, 0);
            // The For start comes from an Int literal and its end from CastToInt("3"); printing
            // output 2 on each pass of output 1 gives "1", "2", "3".
            w.Link(w.Int(1), 0, forNode, 1);
            w.Link(three, 0, forNode, 2);
            w.Link(forNode, 1, w.Debug(forNode, 2), 0);
            var signal = w.Node(BoolSignalNode.NODE_GUID, 2, 2, running.IdAsString);
            var whileNode = w.Node(WhileNode.NODE_GUID, 3, 2);
            w.Link(forNode, 0, whileNode, 0);
            w.Link(signal, 1, whileNode, 1);
            w.Link(whileNode, 1, signal, 0);
            w.Link(w.Bool(false), 0, signal, 1);
            w.Link(signal, 0, w.Debug(w.Text("looped"), 0), 0);
            // The extra data "a.b" is the path read from the JSON on input 1, so output 1 gives
            // "left".
            var json = w.Node(ParseJSonNode.NODE_GUID, 2, 2, "a.b");
            w.Link(w.Text("{\"a\":{\"b\":\"left\"}}"), 0, json, 1);
            var branch = w.Node(BranchOnTextNode.NODE_GUID, 2, 3);
            // The branch entry binds the text "left" to the branch node's own output 1, which is
            // the output that prints the vector.
            w.Extra(branch, JsonConvert.SerializeObject(new[] { new BranchOnTextNode.BranchEntry { OutputGuid = branch.Outputs[1].Identity, BranchName = "left" } }));
            w.Link(whileNode, 0, branch, 0);
            w.Link(json, 1, branch, 1);
            // With "deg asin", asin(1) gives 90 degrees, so merging it with 1 and the cast 3
            // prints "(90.00, 1.00, 3.00)".
            var asin = w.Node(MathFunction1Node.NODE_GUID, 1, 1, "deg asin");
            w.Link(one, 0, asin, 0);
            var merge = w.Node(MergeVector3Node.NODE_GUID, 3, 1);
            w.Link(asin, 0, merge, 0);
            w.Link(one, 0, merge, 1);
            w.Link(three, 0, merge, 2);
            w.Link(branch, 1, w.Debug(merge, 0), 0);
            // The Update node drives a Delay of 0.09 on input 2; Delay output 0 feeds a Timer and
            // output 1 prints "delayed".
            var update = w.Node(UpdateNode.NODE_GUID, 0, 2);
            var delay = w.Node(DelayNode.NODE_GUID, 3, 3);
            w.Link(update, 0, delay, 0);
            w.Link(w.Float(0.09f), 0, delay, 2);
            var timer = w.Node(TimerNode.NODE_GUID, 2, 2);
            w.Link(delay, 0, timer, 0);
            w.Link(delay, 1, w.Debug(w.Text("delayed"), 0), 0);

            var runner = Run(w);
            // "looped" appears exactly once, which proves the body ran a single time before the
            // signal went false.
            Assert.Equal(new[] { "Hello World", "1", "2", "3", "looped", "(90.00, 1.00, 3.00)" }, Lines);
            Assert.False(running.Value);

            // Five frames must not be enough for the 0.09 delay and a sixth must be; the Timer on
            // Delay output 0 is expected to hold 6 times DeltaTime, to 4 places.
            StandInEngine.RunFrames(5);
            Assert.DoesNotContain("delayed", Lines);
            StandInEngine.RunFrames(1);
            Assert.Contains("delayed", Lines);
            Assert.Equal(6 * StandInEngine.DeltaTime, ((FloatOutput)runner.LocationNodeTree.FindOutput(timer.Outputs[1].Identity)).FloatValue, 4);

            // A path that was never written loads as an empty tree and reports "{}" as its
            // content.
            var missing = new GameObject("Missing").AddComponent<LogicRunner>();
            missing.LoadLogicFileLocal(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wbl"), null, out string content);
            Assert.Empty(missing.LocationNodeTree.NodeList);
            Assert.Equal("{}", content);
        }

        [Fact]
        public void N2_SignalNodesSetAndReactToASignal()
        {
            // Start sets the signal to "hi" through StringSignalNode input 1; the event node then
            // fires on the change and prints its output 2, the new value.
            var greeting = new StringSignal("greeting", false);
            new GameObject("Signals").AddComponent<SignalsManager>().Add(greeting);

            var w = new Wbl();
            var set = w.Node(StringSignalNode.NODE_GUID, 2, 2, greeting.IdAsString);
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, set, 0);
            w.Link(w.Text("hi"), 0, set, 1);
            var changed = w.Node(StringSignalEventNode.NODE_GUID, 0, 3, greeting.IdAsString);
            w.Link(changed, 0, w.Debug(changed, 2), 0);

            var runner = Run(w);
            Assert.Equal("hi", greeting.Value);
            Assert.Equal(new[] { "hi" }, Lines);

            // A deleted event node leaves the signal, which then no longer holds or runs it.
            runner.LocationNodeTree.NodeList.Values.OfType<StringSignalEventNode>().Single().DestroyNode();
            // The signal's change delegate is null, not just shorter, once its only event node is
            // gone.
            Assert.Null(greeting.OnValueChanged);
        }

        [Fact]
        public void N3_SceneObjectNodesWorkOnRegisteredObjects()
        {
            // Cube carries the tags and transform changes; Sign gets a TextObjectData for the
            // TextDisplay node to write to.
            var cube = Register("Cube");
            var sign = Register("Sign");
            var signText = sign.gameObject.AddComponent<TextObjectData>();

            var w = new Wbl();
            var obj = w.SceneObject(cube.Guid);
            var door = w.Text("door");
            // Flow: Start adds the tag "door" to Cube, prints the CompareTags result, rotates Cube
            // 90 degrees about up, spawns under Cube, lists the objects tagged "door", removes the
            // tag and writes "done" to Sign.
            var addTag = w.Node(AddTagNode.NODE_GUID, 3, 1);
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, addTag, 0);
            w.Link(door, 0, addTag, 1);
            w.Link(obj, 1, addTag, 2);
            // The extra data asks for an exact match against the single tag "door".
            var compare = w.Node(CompareTagsNode.NODE_GUID, 1, 2, "{\"Tags\":[\"door\"],\"ExactMatch\":true}");
            w.Link(obj, 1, compare, 0);
            var compared = w.Debug(compare, 1);
            w.Link(addTag, 0, compared, 0);
            var rotate = w.Node(RotateNode.NODE_GUID, 6, 2);
            w.Link(compared, 0, rotate, 0);
            w.Link(obj, 1, rotate, 1);
            w.Link(w.Float(90), 0, rotate, 2);
            w.Link(w.Vec3(Vector3.up), 0, rotate, 3);
            // Only the flow and the parent on input 3 are connected, which is why the spawn line
            // reads "Spawn Object: null | Parent: Cube".
            var spawn = w.Node(SpawnObjectNode.NODE_GUID, 4, 1);
            w.Link(rotate, 0, spawn, 0);
            w.Link(obj, 1, spawn, 3);
            // Output 1 runs once for each object tagged "door" with the object on output 2; output
            // 0 continues after the loop, when the tag is removed.
            var forEach = w.Node(ForEachTaggedObjectNode.NODE_GUID, 2, 3);
            w.Link(spawn, 0, forEach, 0);
            w.Link(door, 0, forEach, 1);
            var name = w.Node(GetSceneObjectNameNode.NODE_GUID, 1, 1);
            w.Link(forEach, 2, name, 0);
            w.Link(forEach, 1, w.Debug(name, 0), 0);
            var removeTag = w.Node(RemoveTagNode.NODE_GUID, 3, 1);
            w.Link(forEach, 0, removeTag, 0);
            w.Link(door, 0, removeTag, 1);
            w.Link(obj, 1, removeTag, 2);
            var display = w.Node(TextDisplayNode.NODE_GUID, 3, 1);
            w.Link(removeTag, 0, display, 0);
            w.Link(w.SceneObject(sign.Guid), 1, display, 1);
            w.Link(w.Text("done"), 0, display, 2);

            Run(w);
            // "Cube" appears once, so Cube is the only object tagged "door" when the loop runs.
            Assert.Equal(new[] { "door", "Spawn Object: null | Parent: Cube", "Cube" }, Lines);
            Assert.Empty(cube.Tags);
            // The absolute dot product accepts both q and -q, which are the same rotation; 0.9999
            // allows for float rounding.
            Assert.True(Math.Abs(Quaternion.Dot(Quaternion.Euler(0, 90, 0), cube.transform.rotation)) > 0.9999f);
            Assert.Equal("done", signText.Text);
        }

        [Fact]
        public void N4_MediaNodesDriveTheirComponents()
        {
            var clip = AudioClip.Create("clip", 100, 1, 100, false);
            Guid clipGuid = Guid.NewGuid(), skyGuid = Guid.NewGuid();
            // Shallow assets are switched on before loading so the audio and skybox nodes can
            // resolve their Guid strings to the clip and the URL string, and switched off again
            // after Run.
            DataComponentBase.SetLoadShallowAssets(true);
            DataComponentBase.SetShallowAssets(new()
            {
                [clipGuid.ToString()] = new ShallowAsset { Object = clip },
                [skyGuid.ToString()] = new ShallowAsset { Object = "file:///tmp/sky.mp4" },
            });
            var speaker = Register("Speaker");
            speaker.gameObject.AddComponent<AudioData>();
            var screen = Register("Screen");
            // The screen is set to play from a URL, which the Video node's VideoUrl extra data
            // then supplies.
            screen.gameObject.AddComponent<VideoScreenData>().ChangeVideoSource(VideoScreenData.VideoScreenTypes.Url);
            var slides = Register("Slides");
            var frames = Enumerable.Range(0, 3).Select(_ => new TextureFrame { Texture = new Texture2D(1, 1) }).ToList();
            slides.gameObject.AddComponent<ImageCollectionScreenData>().SetImages(frames, 1);

            var w = new Wbl();
            var speakerObject = w.SceneObject(speaker.Guid);
            // The extra data is the clip's Guid string, and input 4 is the object whose
            // AudioSource plays it.
            var audio = w.Node(AudioPlayerNode.NODE_GUID, 5, 2, clipGuid.ToString());
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, audio, 0);
            w.Link(speakerObject, 1, audio, 4);
            var video = w.Node(VideoPlayerNode.NODE_GUID, 5, 2, "{\"VideoUrl\":\"file:///tmp/film.mp4\"}");
            w.Link(audio, 0, video, 0);
            w.Link(w.SceneObject(screen.Guid), 1, video, 4);
            // The sky node reads its video through the shallow asset entry for skyGuid; the
            // asserts expect a "SkyboxVideoPlayer" object playing and RenderSettings.skybox set.
            var sky = w.Node(SkyboxNode.NODE_GUID, 4, 4, $"{{\"VideoAssetGuid\":\"{skyGuid}\"}}");
            w.Link(video, 0, sky, 0);
            var volume = w.Node(VolumeNode.NODE_GUID, 3, 1);
            w.Link(sky, 0, volume, 0);
            w.Link(speakerObject, 1, volume, 1);
            w.Link(w.Float(0.25f), 0, volume, 2);
            // Only input 3 (flow from the Volume node) and input 4 (the Slides object) are
            // connected; the slides are expected to show the first of the three frames.
            var images = w.Node(ImageSequenceNode.NODE_GUID, 5, 2);
            w.Link(volume, 0, images, 3);
            w.Link(w.SceneObject(slides.Guid), 1, images, 4);

            Run(w);
            DataComponentBase.SetLoadShallowAssets(false);
            var source = speaker.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Same(clip, source.clip);
            Assert.Equal(0.25f, source.volume);
            var player = screen.GetComponent<UnityEngine.Video.VideoPlayer>();
            Assert.Equal("file:///tmp/film.mp4", player.url);
            Assert.True(player.isPlaying);
            Assert.True(GameObject.Find("SkyboxVideoPlayer").GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);
            Assert.NotNull(RenderSettings.skybox);
            Assert.Same(frames[0].Texture, slides.GetComponent<MeshRenderer>().material.mainTexture);
        }

        [Fact]
        public void N6_TaskNodesCompleteTheCurrentTask()
        {
            var w = new Wbl();
            // The task node's outputs 1 and 2 are bound to "Open door" and "Leave"; starting it
            // runs the first task's output, which prints "opening".
            var task = w.Node(TaskNode.NODE_GUID, 1, 3);
            w.Extra(task, JsonConvert.SerializeObject(new[]
            {
                new TaskNode.TaskEntry { OutputGuid = task.Outputs[1].Identity, TaskName = "Open door" },
                new TaskNode.TaskEntry { OutputGuid = task.Outputs[2].Identity, TaskName = "Leave" },
            }));
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, task, 0);
            var opening = w.Debug(w.Text("opening"), 0);
            w.Link(task, 1, opening, 0);
            var complete = w.Node(CompleteTaskNode.NODE_GUID, 2, 1);
            w.Link(opening, 0, complete, 0);
            // CompleteTask takes the task node's output 0 on input 1 to know which node's current
            // task to finish; afterwards "Open door" is done and "Leave" is current.
            w.Link(task, 0, complete, 1);
            w.Link(complete, 0, w.Debug(w.Text("done"), 0), 0);

            var runner = Run(w);
            Assert.Equal(new[] { "opening", "done" }, Lines);
            var tasks = ((TaskNode)runner.LocationNodeTree.FindNode(task.Identity)).GetTaskDescription;
            Assert.True(tasks.TaskList[0].Done);
            Assert.Equal("Leave", tasks.CurrentTask);
        }

        [Fact]
        public void N7_WebRequestNodeGetsAndPosts()
        {
            // The echo server replies with the method, a space and the request body, as the
            // expected "GET " and "POST ping" show.
            using var server = TestHttpServer.Echo();
            string url = server.Url;

            var w = new Wbl();
            var get = w.Node(WebRequestNode.NODE_GUID, 3, 4, JsonConvert.SerializeObject(new WebRequestNode.Params { MessageType = "GET", Url = url }));
            var post = w.Node(WebRequestNode.NODE_GUID, 3, 4, JsonConvert.SerializeObject(new WebRequestNode.Params { MessageType = "POST", Url = url }));
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, get, 0);
            w.Link(get, 0, post, 0);
            w.Link(w.Text("ping"), 0, post, 2);
            // Each request prints its output 3 when its output 1 fires.
            w.Link(get, 1, w.Debug(get, 3), 0);
            w.Link(post, 1, w.Debug(post, 3), 0);
            // With JsonHeader set, the invalid JSON on input 1 makes the node take output 2, which
            // prints "header refused".
            var badHeader = w.Node(WebRequestNode.NODE_GUID, 3, 4, JsonConvert.SerializeObject(new WebRequestNode.Params { MessageType = "GET", Url = url, JsonHeader = true }));
            w.Link(post, 0, badHeader, 0);
            w.Link(w.Text("{not json"), 0, badHeader, 1);
            w.Link(badHeader, 2, w.Debug(w.Text("header refused"), 0), 0);

            Run(w);
            // The replies come in on other threads, so frames are run with a short pause between.
            StandInEngine.RunUntil(() => { Thread.Sleep(5); return Lines.Length == 3; }, 1000);
            // The replies can arrive in any order, so lines are sorted ordinally before comparing.
            Assert.Equal(new[] { "GET ", "POST ping", "header refused" }, Lines.OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void RecordMicToWebRecordsTheSavedLengthWhenNoLengthIsConnected()
        {
            // The server answers with the byte length of each request body, so the printed line is
            // the size of the upload.
            using var server = new TestHttpServer((request, body) => (200, System.Text.Encoding.UTF8.GetBytes(request.ContentLength64.ToString())));

            var w = new Wbl();
            // No length input is linked, so RecordLength 1 from the saved Params sets the
            // recording time; separate Start nodes feed inputs 0 and 2.
            var record = w.Node(RecordAudioToWeb.NODE_GUID, 5, 3, JsonConvert.SerializeObject(new RecordAudioToWeb.Params { MessageType = "POST", Url = server.Url, RecordLength = 1 }));
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, record, 0);
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, record, 2);
            w.Link(record, 0, w.Debug(record, 2), 0);
            // The same node with JsonHeader and an invalid JSON string on input 3 takes output 1
            // and prints "header refused".
            var badHeader = w.Node(RecordAudioToWeb.NODE_GUID, 5, 3, JsonConvert.SerializeObject(new RecordAudioToWeb.Params { MessageType = "POST", Url = server.Url, RecordLength = 1, JsonHeader = true }));
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, badHeader, 0);
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, badHeader, 2);
            w.Link(w.Text("{not json"), 0, badHeader, 3);
            w.Link(badHeader, 1, w.Debug(w.Text("header refused"), 0), 0);

            Run(w);
            StandInEngine.RunUntil(() => { Thread.Sleep(5); return Lines.Length == 2; }, 1000);
            Assert.Contains("header refused", Lines);
            // One second of 16-bit mono at 44100 Hz, in a form with a WAV header.
            Assert.InRange(long.Parse(Lines.Single(l => l != "header refused")), 44100 * 2, 44100 * 2 + 1000);
        }

        [Fact]
        public void N8_GroupPatchesPassFlowAndValuesThrough()
        {
            var w = new Wbl();
            // The group node has no connectors of its own; its extra data, the patch set, routes
            // flow and values across its edge.
            var group = w.Node(GroupNode.NODE_GUID, 0, 0);
            var start = w.Node(StartNode.NODE_GUID, 0, 1);
            var text = w.Text("inside");
            var inner = w.Node(DebugNode.NODE_GUID, 2, 1);
            // Only the inner Debug node is inside the group; Start, the text and "after" stay
            // outside.
            inner.GroupGuid = group.Identity;
            var after = w.Debug(w.Text("after"), 0);
            Guid flowIn = Guid.NewGuid(), textIn = Guid.NewGuid(), flowOut = Guid.NewGuid();
            // Unlike Link, both sides point at a shared group connector Guid instead of each
            // other's Identity, which only the patches resolve.
            start.Outputs[0].ConnectionGuid = inner.Inputs[0].ConnectionGuid = flowIn;
            text.Outputs[0].ConnectionGuid = inner.Inputs[1].ConnectionGuid = textIn;
            inner.Outputs[0].ConnectionGuid = after.Inputs[0].ConnectionGuid = flowOut;
            var patches = new GroupNode.PatchSet();
            // Each patch lists the inner connectors, the outside connectors, the group connector
            // Guid and the value type; inward patches bring flow and the text in, the outward one
            // takes flow out to "after".
            patches.InwardsPatches.Add(new GroupNode.Patch(new() { inner.Inputs[0].Identity }, new() { start.Outputs[0].Identity }, flowIn, NodeFactory.VarType.Flow));
            patches.InwardsPatches.Add(new GroupNode.Patch(new() { inner.Inputs[1].Identity }, new() { text.Outputs[0].Identity }, textIn, NodeFactory.VarType.String));
            patches.OutwardsPatches.Add(new GroupNode.Patch(new() { inner.Outputs[0].Identity }, new() { after.Inputs[0].Identity }, flowOut, NodeFactory.VarType.Flow));
            w.Extra(group, JsonConvert.SerializeObject(patches));

            Run(w);
            Assert.Equal(new[] { "inside", "after" }, Lines);
        }

        [Fact]
        public void LegacyGroupFileLoadsWithItsConnectorNamesUnchanged()
        {
            var w = new Wbl();
            var group = w.Node(GroupNode.NODE_GUID, 0, 0);
            var start = w.Node(StartNode.NODE_GUID, 0, 1);
            var inner = w.Debug(w.Text("inside"), 0);
            inner.GroupGuid = group.Identity;
            Guid flowIn = Guid.NewGuid();
            start.Outputs[0].ConnectionGuid = inner.Inputs[0].ConnectionGuid = flowIn;
            // The old file form: one connector a side under "From"/"To" and a "...Guid" group connector.
            w.Extra(group, JsonConvert.SerializeObject(new
            {
                InputToOutputRefs = new[] { new { From = inner.Inputs[0].Identity, To = start.Outputs[0].Identity, GroupConnectorGuid = flowIn, Type = NodeFactory.VarType.Flow } },
                OutputToInputRefs = new object[0],
                InputNames = new[] { "Total", "From here" },
            }));

            var runner = Run(w);
            Assert.Equal(new[] { "inside" }, Lines);
            // The names come through in the given order and text, with no renaming.
            Assert.Equal(new[] { "Total", "From here" }, ((GroupNode)runner.LocationNodeTree.FindNode(group.Identity)).GroupPatchSet.InputNames);
        }

        [Fact]
        public void AValueOfAnotherTypeReadsAsTheDefault_AndRoundingKeepsItsPlacesInRange()
        {
            var w = new Wbl();
            var number = w.Float(2.5f);
            var flag = w.Bool(true);
            var round = w.Node(RoundToFloatNode.NODE_GUID, 2, 1);
            w.Link(number, 0, round, 0);
            w.Link(w.Int(20), 0, round, 1);
            var tree = Run(w).LocationNodeTree;

            // A Bool output read as a string gives "" and a Float output read as an int gives 0;
            // there is no conversion.
            Assert.Equal("", OutputUtility.GetString(tree.FindOutput(flag.Outputs[0].Identity)));
            Assert.Equal(0, OutputUtility.GetInt(tree.FindOutput(number.Outputs[0].Identity)));
            // Asking for 20 places still yields 2.5, so the place count is kept in a range that
            // does not break rounding.
            Assert.Equal(2.5f, ((FloatOutput)tree.FindOutput(round.Outputs[0].Identity)).FloatValue);
        }

        [Fact]
        public void ObjectSetterWritesToTheObjectOnItsInput()
        {
            var stored = Register("Stored");
            var target = Register("Target");
            var w = new Wbl();
            var setter = w.SceneObject(stored.Guid);
            // In setter mode the node writes the Vector3 on input 2 as position to the object on
            // input 1, here Target, and leaves its own stored object untouched.
            setter.VarMode = NodeBase.VarMode.setter;
            w.Link(w.Node(StartNode.NODE_GUID, 0, 1), 0, setter, 0);
            w.Link(w.SceneObject(target.Guid), 1, setter, 1);
            w.Link(w.Vec3(new Vector3(1, 2, 3)), 0, setter, 2);

            Run(w);
            Assert.Equal(new Vector3(1, 2, 3), target.transform.position);
            Assert.Equal(Vector3.zero, stored.transform.position);
        }

        [Fact]
        public void FlowLoopThroughASecondOutputIsRefused()
        {
            var w = new Wbl();
            var ifNode = w.Node(IfNode.NODE_GUID, 2, 2);
            var debug = w.Node(DebugNode.NODE_GUID, 2, 1);
            // If output 1 runs the Debug node; linking Debug's flow output back to If input 0
            // would close a loop.
            w.Link(ifNode, 1, debug, 0);
            var tree = Run(w).LocationNodeTree;
            var loopBack = tree.FindOutput(debug.Outputs[0].Identity);

            Assert.False(tree.FindInput(ifNode.Inputs[0].Identity).TryConnectTo(loopBack));
            // The refused connection leaves the output without an input reference.
            Assert.Equal(NodeTree.INVALID_GUID, loopBack.InputReference);
        }

        [Fact]
        public void RandomFloatWithoutBoundsIsNotAlwaysZero()
        {
            var w = new Wbl();
            var random = w.Node(RandomFlaotNode.NODE_GUID, 3, 2);
            var output = (FloatOutput)Run(w).LocationNodeTree.FindOutput(random.Outputs[0].Identity);
            // No bounds are connected; the output is read three times and at least one read must
            // be nonzero.
            Assert.Contains(Enumerable.Range(0, 3).Select(_ => output.FloatValue), value => value != 0);
        }

        [Fact]
        public void TaskNodeWithoutTasksKeepsItsGroup()
        {
            var w = new Wbl();
            var task = w.Node(TaskNode.NODE_GUID, 1, 1);
            // The task node has no extra data, so the group Guid must survive loading without a
            // task list.
            task.GroupGuid = Guid.NewGuid();
            Assert.Equal(task.GroupGuid, Run(w).LocationNodeTree.FindNode(task.Identity).GroupGuid);
        }

        private static ObjectIdentifierData Register(string name)
        {
            // One ObjectManager is created on first use and shared by every object registered in
            // the test.
            if (ObjectManager.Instance == null)
                new GameObject("Managers").AddComponent<ObjectManager>();
            // The name is set before registering; the Guid the object then reports is what Object
            // nodes are given.
            var identifier = new GameObject(name).AddComponent<ObjectIdentifierData>();
            identifier.ChangeName(name);
            ObjectManager.Instance.RegisterObject(identifier);
            return identifier;
        }

        /// <summary>
        /// Writes a .wbl by hand: NodeFile JSON with node entries, their connectors and values.
        /// </summary>
        internal class Wbl
        {
            /// <summary>
            /// All value lists start empty so the literal, extra data and object reference setters
            /// can add entries by key.
            /// </summary>
            private readonly NodeFile m_File = new NodeFile
            {
                StringList = new(), IntList = new(), FloatList = new(), BoolList = new(), Vector3List = new(), GameObjectReferenceList = new()
            };

            public NodeFileEntry Node(string classGuid, int inputs, int outputs, string extraData = null)
            {
                // ClassGuid comes from the node type's NODE_GUID string and picks which node class
                // the entry loads as.
                var entry = new NodeFileEntry { Identity = Guid.NewGuid(), ClassGuid = Guid.Parse(classGuid) };
                for (int i = 0; i < inputs; i++)
                    entry.Inputs.Add(new InputFileEntry { Identity = Guid.NewGuid() });
                for (int i = 0; i < outputs; i++)
                    entry.Outputs.Add(new OutputFileEntry { Identity = Guid.NewGuid() });
                if (extraData != null)
                    Extra(entry, extraData);
                m_File.NodeFileEntries.Add(entry);
                return entry;
            }

            public void Extra(NodeFileEntry entry, string extraData)
            {
                // Extra data is a string in StringList under a fresh key that the entry points to;
                // calling this again replaces the key.
                entry.ExtraDataStringId = Guid.NewGuid();
                m_File.StringList[entry.ExtraDataStringId] = extraData;
            }

            public void Link(NodeFileEntry from, int output, NodeFileEntry to, int input)
            {
                // Both connectors point at each other's Identity, so the link is recorded on both
                // sides; linking an output again overwrites its earlier target.
                from.Outputs[output].ConnectionGuid = to.Inputs[input].Identity;
                to.Inputs[input].ConnectionGuid = from.Outputs[output].Identity;
            }

            public NodeFileEntry Debug(NodeFileEntry textFrom, int output)
            {
                // Input 1 is the text to print, input 0 the flow in, and output 0 the flow onward.
                var debug = Node(DebugNode.NODE_GUID, 2, 1);
                Link(textFrom, output, debug, 1);
                return debug;
            }

            public NodeFileEntry Text(string value) => Literal(StringNode.NODE_GUID, e => m_File.StringList[e] = value);
            public NodeFileEntry Int(int value) => Literal(IntNode.NODE_GUID, e => m_File.IntList[e] = value);
            public NodeFileEntry Float(float value) => Literal(FloatNode.NODE_GUID, e => m_File.FloatList[e] = value);
            public NodeFileEntry Bool(bool value) => Literal(BoolNode.NODE_GUID, e => m_File.BoolList[e] = value);
            public NodeFileEntry Vec3(Vector3 value) => Literal(Vector3Node.NODE_GUID, e => m_File.Vector3List[e] = value);

            /// <summary>An Object node (getter) for a registered scene object; output 1 is the object.</summary>
            public NodeFileEntry SceneObject(Guid objectId)
            {
                // The entry is made with 9 inputs and 8 outputs, and the object's Guid is stored
                // under output 1's Identity.
                var entry = Node(GameObjectNode.NODE_GUID, 9, 8);
                entry.VarMode = NodeBase.VarMode.getter;
                m_File.GameObjectReferenceList[entry.Outputs[1].Identity] = objectId;
                return entry;
            }

            private NodeFileEntry Literal(string classGuid, Action<Guid> setValue)
            {
                var entry = Node(classGuid, 0, 1);
                entry.VarMode = NodeBase.VarMode.literal;
                // Literal values are stored under the literal's single output Identity.
                setValue(entry.Outputs[0].Identity);
                return entry;
            }

            public string Save()
            {
                // Each save goes to a new random name in the temp folder, so tests never share a
                // file.
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wbl");
                File.WriteAllText(path, JsonConvert.SerializeObject(m_File));
                return path;
            }
        }
    }
}
