/*
 * xUnit tests that drive the core library through its public entry points: signal routing between
 * connectors, dependency-ordered process containers, parameter and settings persistence, AI
 * message text, asset metadata and zip packages, data-component JSON round trips, CSV-based
 * localized text, VRML and project templates, plugin setup and web requests. Tests that use game
 * objects or processes first call StandInEngine.Reset, then advance work with
 * StandInEngine.RunUntil, which takes a finish predicate and a step bound; each test asserts that
 * its bool result is true. File-based tests write into a fresh directory from TempDir, so runs
 * never share files. Fake builds interface instances for constructors that need an IProject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.AI;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Core.Parameter;
using GarreDex.Core.Plugins;
using GarreDex.Core.Publishing;
using GarreDex.Core.Settings;
using GarreDex.Core.Vrml;
using GarreDex.Signals;
using Newtonsoft.Json;
using Scripts.Serialization;
using UnityEngine;
using Xunit;

namespace GarreDex.Tests
{
    public class CoreTests
    {
        // Answers an interface's property getters from the given name/value pairs.
        public class Fake<T> : DispatchProxy where T : class
        {
            /// <summary>
            /// Keyed by property name without the "get_" prefix; filled once by Make right after
            /// the proxy is created.
            /// </summary>
            private Dictionary<string, object> m_Values;

            public static T Make(params (string name, object value)[] values)
            {
                // DispatchProxy.Create returns the generated T, which is also a Fake<T>; casting
                // through object reaches that instance so its dictionary can be set. ToDictionary
                // throws on a repeated name.
                T proxy = Create<T, Fake<T>>();
                ((Fake<T>)(object)proxy).m_Values = values.ToDictionary(v => v.name, v => v.value);
                return proxy;
            }

            /// <summary>
            /// Every call on the proxy lands here: for example reading ExportsPath calls
            /// get_ExportsPath, which becomes "ExportsPath". Names with no entry, and non-getter
            /// methods, yield null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => m_Values.GetValueOrDefault(method.Name.Replace("get_", ""));
        }

        /// <summary>
        /// A child process that writes "&lt;name&gt; start" and "&lt;name&gt; end" to a list owned
        /// by the test, so tests can check the order in which children ran.
        /// </summary>
        private class StepProcess : Process
        {
            private readonly string m_Name;
            private readonly List<string> m_Log;

            public StepProcess(string name, List<string> log) : base(name) { m_Name = name; m_Log = log; }

            protected override IEnumerator ProcessFunc()
            {
                m_Log.Add(m_Name + " start");
                // C2 expects 0.25 right after Start, which matches one of its two children being
                // at this 0.5 and the other at 0.
                ChangeProgress(0.5f);
                yield return null;
                // A second suspension, so the "end" entry needs at least one more step of the
                // engine after the first yield.
                yield return new WaitUntil(() => Time.frameCount > 0);
                m_Log.Add(m_Name + " end");
            }
        }

        /// <summary>
        /// A process whose failure comes from a nested enumerator after one yield, so the exception
        /// surfaces during stepping rather than when Start is called.
        /// </summary>
        private class ThrowingProcess : Process
        {
            public ThrowingProcess() : base("throws") { }

            protected override IEnumerator ProcessFunc()
            {
                yield return Fail();
            }

            private IEnumerator Fail()
            {
                yield return null;
                throw new InvalidOperationException("boom");
            }
        }

        /// <summary>
        /// Overrides nothing, so the setup run in C10 is PluginBase's own.
        /// </summary>
        private class SamplePlugin : PluginBase { }

        /// <summary>
        /// Each call gives a new Guid-named directory under the temp path. Nothing here deletes it.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact] // C1
        public void SignalConnectorSendsConvertedValuesToAnotherConnector()
        {
            StandInEngine.Reset();
            var manager = new GameObject("Signals").AddComponent<SignalsManager>();
            // The order of this array sets the order of the expected values in received.
            var signals = new SignalBase[] { new BoolSignal("b", true), new IntSignal("i", true), new FloatSignal("f", true), new StringSignal("s", true) };
            // The sender only sends and the receiver only receives, so values cross between them
            // through the shared signal ids.
            var sender = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean | SignalTypes.Int | SignalTypes.Float | SignalTypes.String);
            var receiver = new SignalConnector(SignalTypes.Boolean | SignalTypes.Int | SignalTypes.Float | SignalTypes.String, SignalTypes.Unknown);
            foreach (var signal in signals)
            {
                manager.Add(signal);
                sender.AddOutgoing(signal.Id);
                receiver.AddIncoming(signal.Id);
            }
            var received = new List<object>();
            receiver.IncomingBoolActions += (o, n) => received.Add(n);
            receiver.IncomingIntActions += (o, n) => received.Add(n);
            receiver.IncomingFloatActions += (o, n) => received.Add(n);
            receiver.IncomingStringActions += (o, n) => received.Add(n);

            // One bool set on the sender reaches all four signals, each converted to its own type:
            // true becomes 1, 1f and "True", the last being bool.ToString.
            sender.SetBool(true);

            // This reads through the static Instance, not the local manager, so it also requires
            // the added component to be that instance.
            Assert.Same(signals[2], SignalsManager.Instance.GetValueByGuid(signals[2].Id));
            Assert.Equal(new object[] { true, 1, 1f, "True" }, received);
        }

        [Fact] // C2
        public void ContainerRunsChildrenAfterTheirDependencies()
        {
            StandInEngine.Reset();
            var log = new List<string>();
            var first = new StepProcess("first", log);
            var second = new StepProcess("second", log);
            var container = new ContainerProcess("all");
            // second is added first and names first as its dependency, so the logged order must
            // come from dependencies, not from the order of Add calls.
            container.Add(second, first);
            container.Add(first);
            Process.ProcessStatus? result = null;
            // onFinished captures the final status, which is checked once the container has
            // finished.
            container.onFinished += s => result = s;

            container.Start();

            Assert.Equal(0.25f, container.Progress);
            Assert.True(StandInEngine.RunUntil(container.IsFinished, 100));
            Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
            Assert.Equal(Process.ProcessStatus.Success, result);
            Assert.Equal(1f, container.Progress);
        }

        [Fact]
        public void ThrowingChildEndsWithErrorAndItsContainerFinishes()
        {
            StandInEngine.Reset();
            var child = new ThrowingProcess();
            var container = new ContainerProcess("all");
            container.Add(child);
            // "after" depends on the throwing child; the test only checks that the container still
            // finishes and reports ERROR as well.
            container.Add(new StepProcess("after", new List<string>()), child);

            container.Start();

            Assert.True(StandInEngine.RunUntil(container.IsFinished, 100));
            Assert.Equal(Process.ProcessStatus.ERROR, child.Status);
            Assert.Equal(Process.ProcessStatus.ERROR, container.Status);
        }

        [Fact] // C3
        public void ParametersRaiseChangesAndSettingsSurviveSaveAndLoad()
        {
            var parameters = new ParameterSystem();
            var seen = new List<int>();
            // The handle is taken before any write, so the write of 3 must be delivered to an
            // earlier subscriber.
            parameters.GetEventHandle<int>("count").OnValueChanged += v => seen.Add(v);
            parameters.WriteInt("count", 3);
            // The string "true" is parsed into a bool. Since seen stays { 3 }, writing "flag" does
            // not fire the handler for "count".
            parameters.TryParseAndWrite("flag", "true");
            Assert.Equal(new[] { 3 }, seen);
            Assert.True(parameters.ReadBool("flag"));

            string file = Path.Combine(TempDir(), "settings.json");
            var settings = new SettingsSystem();
            // Load is called before the file exists, and the later writes reach the file without
            // an explicit save; the second system below reads them back from the same path.
            settings.Load(file);
            settings.WriteString("name", "Ada");
            settings.WriteInt("size", 7);
            settings.WriteFloat("scale", 1.5f);
            var loaded = new SettingsSystem();
            loaded.Load(file);
            Assert.Equal("Ada", loaded.ReadString("name"));
            Assert.Equal(7, loaded.ReadInt("size"));
            Assert.Equal(1.5f, loaded.ReadFloat("scale"));

            // An entry of unknown type is typed and saved again without losing the entries after it.
            File.WriteAllText(file, "{\"settings\":[{\"key\":\"old\",\"value\":\"4\",\"settingType\":0},{\"key\":\"name\",\"value\":\"Ada\",\"settingType\":1}]}");
            // A separate system loads the file once first; loaded then reads it again and must see
            // "old" as the int 4 while "name" is still present.
            new SettingsSystem().Load(file);
            loaded.Load(file);
            Assert.Equal((4, "Ada"), (loaded.ReadInt("old"), loaded.ReadString("name")));
        }

        [Fact] // C4
        public void AiMessagesBuildTextAndTheSessionReportsThem()
        {
            var session = new AiSession();
            AiMessage added = null;
            session.OnMessageAdded += m => added = m;
            var message = AiMessage.CreateUserMessage("Hello");
            message.AddImageUrl("https://example.org/a.png", "png");
            // The message now holds three content parts: text, image and tool result.
            message.Content.Add(new ToolCallResultContent("r1", "c1", "search", "found"));

            session.AddMessage(message);

            Assert.Same(message, added);
            // The expected 3 matches the three content parts of the single added message.
            Assert.Equal(3, session.Messages.Count);
            Assert.Equal(AiRoles.User, session.LastMessage.Role);
            // Parts are joined by newlines; the image shows as "Binary Content" plus "image/"
            // followed by the "png" argument, and its URL does not appear. A tool result gives two
            // lines, one with the tool name and one with the result.
            Assert.Equal("Hello\nBinary Content\nMime type: image/png\nTool Use: search\nTool Result: found", session.LastMessage.GetAsText());
        }

        [Fact] // C5
        public void AssetMetaDataAndPackagesAreWrittenAndReadBack()
        {
            string dir = TempDir();
            var id = Guid.NewGuid();
            var meta = new AssetMetaData();
            meta.ChangeValues(id, AssetTypes.Image, "Tree", "A tree", null);
            meta.Tags.Add("Nature");
            string metaPath = AssetMetaFileHelper.GenerateAssetMetaFilePath(dir, id);
            AssetMetaFileHelper.Save(metaPath, meta);
            var loaded = AssetMetaFileHelper.Load(metaPath);
            Assert.Equal((id, "Tree", AssetTypes.Image), (loaded.Id, loaded.Name, loaded.AssetType));
            // "Nature" was added but "nature" is read back, so tags are lower-cased on the way
            // through save and load.
            Assert.Contains("nature", loaded.Tags);

            string source = Path.Combine(dir, "tree.txt");
            File.WriteAllText(source, "leaf");
            string package = AssetFileHelper.GenerateAssetFilePath(dir, id);
            AssetFileHelper.Create(package, source);
            // The package entry is named after the source file ("tree.txt"), and its bytes decode
            // back to "leaf".
            Assert.Equal("leaf", AssetFileHelper.DecodeString(AssetFileHelper.GetDataFromZipFile(package, "tree.txt")));

            // Endings match regardless of case and with or without the leading dot.
            Assert.Equal(AssetTypes.Image, AssetTypeUtilities.GetAssetTypeByFileEnding(".PNG"));
            Assert.Equal(AssetTypes.Video, AssetTypeUtilities.GetAssetTypeByFileEnding("mp4"));
            Assert.True(AssetTypeUtilities.CanBePlaced(AssetTypes.Model3d));
            Assert.True(AssetTypeUtilities.CanBeInASlot(AssetTypes.Button));
            Assert.False(AssetTypeUtilities.CanBeInASlot(AssetTypes.Model3d));
        }

        [Fact] // C6
        public void DataComponentsAreSavedAndRestoredOntoANewObject()
        {
            StandInEngine.Reset();
            var shelf = new GameObject("Shelf");
            // The parent's scale of 2 must not leak into the restored scale checked at the end.
            shelf.transform.localScale = new Vector3(2, 2, 2);
            var lamp = new GameObject("Lamp");
            lamp.transform.SetParent(shelf.transform, false);
            lamp.AddComponent<TransformData>().ChangeScale(new Vector3(1, 3, 1));
            var light = lamp.AddComponent<LightData>();
            light.ChangeColor(new Color(1f, 0.5f, 0.25f));
            light.ChangeRange(4f);
            light.ChangeLightType(LightType.Spot);
            lamp.AddComponent<VisibilityData>().ChangeVisibility(false);
            var settings = JsonSerializationHelper.CreateJsonSerializerSettingsWithDataComponents(null);
            string json = JsonConvert.SerializeObject(lamp.GetComponents<DataComponentBase>().Select(c => c.GetData()).ToList(), settings);

            var copy = new GameObject("Copy");
            copy.transform.SetParent(shelf.transform, false);
            foreach (var data in JsonConvert.DeserializeObject<List<DataComponentBase.DataBase>>(json, settings))
            {
                // Each data object's class is nested in its component class, so DeclaringType
                // recovers the component to add.
                var component = (DataComponentBase)copy.AddComponent(data.GetType().DeclaringType);
                // SetData comes before AfterDeserialization, so the latter works on already
                // restored values.
                component.SetData(data);
                component.AfterDeserialization();
            }

            // The true argument includes inactive objects, needed because the restored visibility
            // data deactivates copy.
            var restored = copy.GetComponentInChildren<Light>(true);
            Assert.Equal((new Color(1f, 0.5f, 0.25f), 4f, LightType.Spot), (restored.color, restored.range, restored.type));
            Assert.False(copy.activeSelf);
            // The scale is kept as the object's own, not multiplied by the shelf's.
            Assert.Equal(new Vector3(1, 3, 1), copy.transform.localScale);
        }

        [Fact] // C7
        public void TextDataPicksTheSystemLanguageFromACsv()
        {
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                var text = new TextData();
                // The header picks columns by language: under de-DE "greeting" gives the german
                // cell, while "bye" has an empty german cell and falls back to the english "Bye".
                text.AssignValue("key,notes,english,german\ngreeting,informal,Hello,Hallo\nbye,,Bye,\n");
                Assert.Equal("Hallo", text.GetText("greeting"));
                Assert.Equal("Bye", text.GetText("bye"));
            }
            finally
            {
                // CurrentUICulture is process-visible state for this thread, so it is restored
                // even when an assertion fails.
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact] // C8
        public void VrmlTextTemplateAndExportFolderAreMade()
        {
            string vrml = VrmlGenerator.InsertData(VrmlGenerator.VRML_ORIGINAL, VrmlGenerator.DOMAIN_KEY, "https://host/worlds/");
            // The two inserts fill separate placeholders, and together they form the domain plus
            // file name inside locationPath.
            vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.LOCATION_FILE_NAME, "park.zip");
            Assert.Contains("<locationPath>https://host/worlds/park.zip</locationPath>", vrml);

            string dir = TempDir();
            string zip = Path.Combine(dir, "template.zip");
            // Both usings close before unzipping, so the entry is flushed and the zip file is
            // released.
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("projectSettings.json").Open()))
                writer.Write("{}");
            // The contents land in a "Project" folder under dir, and the zip itself is removed.
            ProjectTemplateHelper.UnzipAndDeleteTemplateProjectZip(dir, zip);
            Assert.True(File.Exists(Path.Combine(dir, "Project", "projectSettings.json")));
            Assert.False(File.Exists(zip));

            // The fake project supplies only Name and ExportsPath; any other property read returns
            // null.
            var export = new Export(Fake<IProject>.Make(("Name", "Park"), ("ExportsPath", Path.Combine(dir, "Exports"))), "Web");
            Assert.True(Directory.Exists(export.ExportPath));
            // The path-only constructor recovers "Web" as the name from the folder created above.
            Assert.Equal("Web", new Export(export.ExportPath).Name);
        }

        [Fact] // C10
        public void PluginSetupProcessRunsAndReports()
        {
            StandInEngine.Reset();
            var console = Console.Out;
            var output = new StringWriter();
            // Console output is captured to check the setup report; the finally restores it before
            // the assertion.
            Console.SetOut(output);
            try
            {
                var plugin = new SamplePlugin();
                plugin.CreateSetupProcess();
                plugin.SetupProcess.Start();
                Assert.True(StandInEngine.RunUntil(plugin.SetupProcess.IsFinished, 10));
            }
            finally
            {
                Console.SetOut(console);
            }
            // typeof interpolated into the string gives the type's full name.
            Assert.Contains($"Finished plugin [{typeof(SamplePlugin)}] setup with result: Success", output.ToString());
        }

        [Fact]
        public void WebRequestProcessReturnsTheResponseOrAnError()
        {
            StandInEngine.Reset();
            using var server = TestHttpServer.Echo();
            string url = server.Url;

            var ok = new WebRequestProcess(WebRequestProcess.MethodTypes.POST, "echo", url, "ping", null, null);
            ok.Start();
            // The bound is far larger than in other tests because the response comes from the
            // server rather than within a fixed number of steps.
            Assert.True(StandInEngine.RunUntil(ok.IsFinished, 1_000_000));
            // The cast selects the constructor overload that takes a string body.
            var missing = new WebRequestProcess(WebRequestProcess.MethodTypes.GET, "missing", url + "missing", (string)null, null, null);
            missing.Start();
            Assert.True(StandInEngine.RunUntil(missing.IsFinished, 1_000_000));

            // The echo server answers with the method and the body, giving "POST ping"; a path it
            // does not serve ends as ERROR.
            Assert.Equal((Process.ProcessStatus.Success, "POST ping"), (ok.Status, ok.Result));
            Assert.Equal(Process.ProcessStatus.ERROR, missing.Status);
        }
    }
}
