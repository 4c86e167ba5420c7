using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using CaldaLia.Processes;
using GarreDex.AssetManagment;
using GarreDex.AssetManagment.UnityBundle;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Commands;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;
using GarreDex.Core.Vrml;
using GarreDex.Nodes;
using GarreDex.RuntimeScripting;
using GarreDex.Signals;
using Newtonsoft.Json;
using Scripts.Processes;
using Scripts.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GarreDex.Tests
{
    public class BuilderTests
    {
        // A 4x2 red PNG.
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAEklEQVR4nGP4z8DwHxkzoAsAAA8hD/EEN8afAAAAAElFTkSuQmCC");
        const string DebugText = "Hello from the location logic";

        /// <summary>
        /// Each call gives a new empty folder under the temp directory, named by a fresh GUID, so
        /// tests never share files. The folders are not deleted afterwards.
        /// </summary>
        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "builder-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // The builder's scene: its reference provider and the managers the location jobs look up.
        static ReferenceProvider BuilderScene(string projectPath)
        {
            // In B4_Material the image asset is written before this call and is then found by
            // Search. MakeLocation calls OpenProject a second time after writing its asset.
            var referenceProvider = new GameObject("ReferenceProvider").AddComponent<ReferenceProvider>();
            referenceProvider.OpenProject(projectPath);
            new GameObject("ObjectManager").AddComponent<ObjectManager>();
            new GameObject("SignalsManager").AddComponent<SignalsManager>();
            new GameObject("SkyboxManager").AddComponent<SkyboxManager>();
            return referenceProvider;
        }

        /// <summary>
        /// Run checks only that the process finished, not its Status; tests that care assert Status
        /// themselves.
        /// </summary>
        static void Run(Process process)
        {
            process.Start();
            Assert.True(StandInEngine.RunUntil(process.IsFinished, 3000));
        }

        static void RunCoroutine(IEnumerator routine)
        {
            bool done = false;
            // Any MonoBehaviour can own the coroutine; a new host object is made on each call.
            var host = new GameObject("CoroutineHost").AddComponent<ObjectManager>();
            host.StartCoroutine(Wrap(routine, () => done = true));
            Assert.True(StandInEngine.RunUntil(() => done, 600));
        }

        static IEnumerator Wrap(IEnumerator routine, Action done)
        {
            // Yielding the routine lets the runner step it to its end, as in Unity, before done is
            // called on the next line.
            yield return routine;
            done();
        }

        /// <summary>
        /// Writes the meta file and the asset file side by side in the Local folder of the
        /// project's asset path, both named from the same new GUID. The PNG bytes become the
        /// asset's binary under the file name red.png. The returned id is what ImageScreenData and
        /// WBMaterial refer to.
        /// </summary>
        static Guid AddImageAsset(string projectPath)
        {
            var project = new Project(projectPath);
            string folder = Path.Combine(project.AssetPath, "Local");
            Directory.CreateDirectory(folder);
            var metaData = new AssetMetaData();
            Guid id = Guid.NewGuid();
            metaData.ChangeValues(id, AssetTypes.Image, "Red", "A red image", null);
            AssetMetaFileHelper.Save(AssetMetaFileHelper.GenerateAssetMetaFilePath(folder, id), metaData);
            AssetFileHelper.CreateWithBinary(AssetFileHelper.GenerateAssetFilePath(folder, id), Png, "red.png");
            return id;
        }

        // Start -> Debug(text), as the node editor writes a .wbl.
        static string LogicFile(string nodeClassGuid = null)
        {
            // Every node and port gets a fresh GUID. A port's ConnectionGuid names the port at the
            // other end, so Start's flow output and the node's flow input point at each other.
            Guid start = Guid.NewGuid(), startOut = Guid.NewGuid(), node = Guid.NewGuid(), nodeIn = Guid.NewGuid(), nodeOut = Guid.NewGuid();
            Guid textNode = Guid.NewGuid(), textOut = Guid.NewGuid(), textIn = Guid.NewGuid();
            var entries = new List<object>
            {
                new { Identity = start, ClassGuid = StartNode.NODE_GUID, Title = "Start", Inputs = new object[0], Outputs = new[] { new { Identity = startOut, ConnectionGuid = nodeIn, Type = "Flow" } } },
            };
            // Without a class GUID the second node is Debug, fed by a literal String node. With
            // one, the second node is of that class and has only a flow input and output.
            if (nodeClassGuid == null)
            {
                // An output with no link uses Guid.Empty as its ConnectionGuid.
                entries.Add(new { Identity = node, ClassGuid = DebugNode.NODE_GUID, Title = "Debug",
                    Inputs = new[] { new { Identity = nodeIn, ConnectionGuid = startOut, Type = "Flow" }, new { Identity = textIn, ConnectionGuid = textOut, Type = "String" } },
                    Outputs = new[] { new { Identity = nodeOut, ConnectionGuid = Guid.Empty, Type = "Flow" } } });
                entries.Add(new { Identity = textNode, ClassGuid = StringNode.NODE_GUID, Title = "Text", VarMode = "literal",
                    Inputs = new object[0], Outputs = new[] { new { Identity = textOut, ConnectionGuid = textIn, Type = "String" } } });
            }
            else
            {
                entries.Add(new { Identity = node, ClassGuid = nodeClassGuid, Title = "Scripted",
                    Inputs = new[] { new { Identity = nodeIn, ConnectionGuid = startOut, Type = "Flow" } },
                    Outputs = new[] { new { Identity = nodeOut, ConnectionGuid = Guid.Empty, Type = "Flow" } } });
            }
            // The literal's text is not stored in its entry but in StringList, keyed by the String
            // node's output port. In the scripted-node graph that port is never referenced, yet
            // the entry is still written.
            return JsonConvert.SerializeObject(new { Comments = new object[0], NodeFileEntries = entries, StringList = new Dictionary<Guid, string> { { textOut, DebugText } } });
        }

        // B2's location: two objects with data components, an image asset, a signal and a .wbl.
        static (Location location, Guid imageId, Guid signalId) MakeLocation(string projectPath, ReferenceProvider referenceProvider)
        {
            // The location folder and its image asset exist on disk before OpenProject runs again,
            // and the location is made current before the scene load.
            Location location = LocationCreator.CreateNewLocation(projectPath, "Harbor");
            Guid imageId = AddImageAsset(projectPath);
            referenceProvider.OpenProject(projectPath);
            File.WriteAllText(location.LogicPath, LogicFile());
            var signal = new BoolSignal("DoorOpen", false);
            location.LocationData.Signals.Add(signal);
            // With no skybox and an empty ambient-audio GUID, the image is the only asset the
            // location references, which is why B2 expects exactly one archive entry.
            location.LocationData.SkyboxAssetId = null;
            location.LocationData.AmbientAudioData.AssetGuidString = Guid.Empty.ToString();
            LocationManager.ChangeCurrentLocation(location);

            // The objects below are created after LocationScene is loaded, and B3 finds them by
            // name in that scene after the reload.
            Run(new LoadSceneProcess("LocationScene"));
            var screen = new GameObject("Screen");
            // Each object gets an ObjectIdentifierData beside its data component; B3 expects
            // exactly these two objects back in ObjectManager.
            screen.AddComponent<ObjectIdentifierData>();
            // The image is referenced only through this GUID string, which the save must follow
            // into the export list and archive.
            screen.AddComponent<ImageScreenData>().SetData(new ImageScreenData.Data { m_ImageAssetGuid = imageId.ToString() });
            var lamp = new GameObject("Lamp");
            lamp.AddComponent<ObjectIdentifierData>();
            // 2.5 is the intensity B3 reads back after the reload.
            lamp.AddComponent<LightData>().SetData(new LightData.Data { m_Intensity = 2.5f });
            return (location, imageId, signal.Id);
        }

        [Fact]
        public void B1_LocationCreator_MakesNewLocationAndOneFromTemplate()
        {
            // Reset removes objects, scenes, coroutines and time left by earlier tests.
            StandInEngine.Reset();
            string projectPath = NewDir();

            // A blank location: its data names the location and points at Harbor.wbl, and its
            // object file is an empty JSON array.
            Location location = LocationCreator.CreateNewLocation(projectPath, "Harbor");
            var data = JsonConvert.DeserializeObject<LocationData>(File.ReadAllText(location.LocationDataFile), JsonSerializationHelper.CreateJsonSerializerSettings());
            Assert.Equal("Harbor", data.LocationName);
            Assert.Equal("Harbor.wbl", data.LocationLogicFile);
            Assert.Equal("[]", File.ReadAllText(location.LocationFile));

            // A template zip as zip tools write it, with directory entries.
            string templatePath = Path.Combine(NewDir(), "Template.zip");
            using (ZipArchive zip = ZipFile.Open(templatePath, ZipArchiveMode.Create))
            {
                // Entries ending in a slash are directory entries with no data; the template must
                // still yield its files alongside them.
                zip.CreateEntry("Location/");
                using (var writer = new StreamWriter(zip.CreateEntry("Location/Location.json").Open())) writer.Write("[]");
                zip.CreateEntry("Location/Media/");
                using (var writer = new StreamWriter(zip.CreateEntry("Location/Media/notes.txt").Open())) writer.Write("notes");
                zip.CreateEntry("Assets/");
                using (var stream = zip.CreateEntry("Assets/red.png").Open()) stream.Write(Png);
            }
            // Files under Location/ are expected in the new location's folder, and files under
            // Assets/ in the Local folder, which is created first.
            string assetsPath = new Project(projectPath).AssetPath;
            Directory.CreateDirectory(Path.Combine(assetsPath, "Local"));
            Location fromTemplate = LocationCreator.CreateNewLocationFromTemplatePath(projectPath, assetsPath, "Dock", templatePath);

            Assert.Equal("[]", File.ReadAllText(Path.Combine(fromTemplate.LocationPath, "Location.json")));
            Assert.Equal("notes", File.ReadAllText(Path.Combine(fromTemplate.LocationPath, "Media", "notes.txt")));
            Assert.True(File.Exists(Path.Combine(assetsPath, "Local", "red.png")));
        }

        [Fact]
        public void B2_SaveLocation_WritesFilesPacksZipAndVrml()
        {
            StandInEngine.Reset();
            string projectPath = NewDir();
            ReferenceProvider referenceProvider = BuilderScene(projectPath);
            var (location, imageId, _) = MakeLocation(projectPath, referenceProvider);
            // Here the export path ends with a separator; B3 passes one without, so both forms
            // reach SaveLocationProcess.
            string exportPath = Path.Combine(NewDir(), "Harbor") + Path.DirectorySeparatorChar;

            Run(new SaveLocationProcess(referenceProvider.SaveProcessHooks, location, exportPath, referenceProvider, true));

            // These five files are expected from the save; the logic file keeps the location's
            // name.
            string[] written = { "LocationData.json", "Location.json", "AssetExportList.json", "AssetArchive.zip", "Harbor.wbl" };
            Assert.All(written, name => Assert.True(File.Exists(Path.Combine(exportPath, name)), name));
            Assert.Contains(imageId.ToString(), File.ReadAllText(Path.Combine(exportPath, "AssetExportList.json")));
            using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(exportPath, "AssetArchive.zip")))
            {
                // The archive holds only the image, stored under its GUID with the .wbb extension.
                Assert.Equal(imageId + ".wbb", Assert.Single(archive.Entries).Name);
            }

            string zipPath = Path.Combine(NewDir(), "Harbor.zip");
            // The zip is expected to be flat: entry names equal the five file names with no folder
            // prefix, compared without regard to order.
            Run(new PackageFilesProcess(exportPath, zipPath));
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                Assert.Equal(written.OrderBy(n => n), zip.Entries.Select(e => e.FullName).OrderBy(n => n));
            }

            // InsertData fills a named placeholder in the VRML template. The domain and the zip
            // file name end up joined inside the locationPath element.
            string vrml = VrmlGenerator.InsertData(VrmlGenerator.VRML_ORIGINAL, VrmlGenerator.DOMAIN_KEY, "http://127.0.0.1:8080/");
            vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.LOCATION_FILE_NAME, Path.GetFileName(zipPath));
            Assert.Contains("<locationPath>http://127.0.0.1:8080/Harbor.zip</locationPath>", vrml);
        }

        [Fact]
        public void B3_LoadLocation_FromSavedFolder_RestoresObjectsSignalsAndLogic()
        {
            StandInEngine.Reset();
            string projectPath = NewDir();
            ReferenceProvider referenceProvider = BuilderScene(projectPath);
            var (location, imageId, signalId) = MakeLocation(projectPath, referenceProvider);
            string exportPath = Path.Combine(NewDir(), "Harbor");
            Run(new SaveLocationProcess(referenceProvider.SaveProcessHooks, location, exportPath, referenceProvider, true));

            // The second Reset wipes everything the save left in the scene, so the load must
            // rebuild the objects from the files alone. BuilderScene then recreates the provider
            // and managers.
            StandInEngine.Reset();
            referenceProvider = BuilderScene(projectPath);
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The five paths are the files the save wrote: location data, objects, asset
                // export list, asset archive and logic.
                var load = new LoadLocationProcess(referenceProvider, referenceProvider.LoadProcessHooks,
                    Path.Combine(exportPath, "LocationData.json"), Path.Combine(exportPath, "Location.json"),
                    Path.Combine(exportPath, "AssetExportList.json"), Path.Combine(exportPath, "AssetArchive.zip"),
                    Path.Combine(exportPath, "Harbor.wbl"));
                Run(load);
                // Two more frames run after the load finishes, before the status is checked; the
                // captured text is checked only after the console is restored.
                StandInEngine.RunFrames(2);
                Assert.Equal(Process.ProcessStatus.Success, load.Status);
            }
            finally
            {
                // Restoring in finally keeps later tests from writing into this StringWriter even
                // when an assertion fails.
                Console.SetOut(console);
            }

            Assert.Equal("LocationScene", SceneManager.GetActiveScene().name);
            Assert.Equal(2.5f, GameObject.Find("Lamp").GetComponent<LightData>().Intensity);
            var screen = GameObject.Find("Screen").GetComponent<ImageScreenData>();
            Assert.Equal(imageId.ToString(), ((ImageScreenData.Data)screen.GetData()).m_ImageAssetGuid);
            // Exactly two objects, the Screen and the Lamp.
            Assert.Equal(2, ObjectManager.Instance.Objects.Count);
            // The signal is found by the GUID it had before the save, so ids survive the round
            // trip.
            Assert.Equal("DoorOpen", SignalsManager.Instance.GetValueByGuid(signalId).Name);
            Assert.True(UnityEngine.Object.FindAnyObjectByType<LogicRunner>().IsRunning);
            Assert.Contains(DebugText, output.ToString());
        }

        [Fact]
        public void B1_NewLocation_LoadsWithTheBuildersProvider_AndSavesIntoItsOwnFolder()
        {
            StandInEngine.Reset();
            string projectPath = NewDir();
            ReferenceProvider referenceProvider = BuilderScene(projectPath);
            Location location = LocationCreator.CreateNewLocation(projectPath, "Harbor");
            File.WriteAllText(location.LogicPath, LogicFile());
            string logic = File.ReadAllText(location.LogicPath);

            // The location is loaded in place from the files LocationCreator wrote, then saved
            // back into its own folder.
            var load = new LoadLocationProcess(referenceProvider, referenceProvider.LoadProcessHooks, location.LocationDataFile,
                location.LocationFile, location.AssetExportListFile, location.LocationAssetArchiveFile, location.LogicPath);
            Run(load);
            Assert.Equal(Process.ProcessStatus.Success, load.Status);
            // Assert.Same checks reference identity, so the node tree must hold this very
            // provider, not just an equal one.
            Assert.Same(referenceProvider, UnityEngine.Object.FindAnyObjectByType<LogicRunner>().LocationNodeTree.ReferenceProvider);

            // The save runs on the LocationData the load produced.
            location.SetLocationData(load.LocationDataResult);
            LocationManager.ChangeCurrentLocation(location);
            var save = new SaveLocationProcess(referenceProvider.SaveProcessHooks, location, location.LocationPath, referenceProvider, true);
            Run(save);
            Assert.Equal(Process.ProcessStatus.Success, save.Status);
            // The logic file must come out of the save unchanged.
            Assert.Equal(logic, File.ReadAllText(location.LogicPath));
        }

        [Fact]
        public void B4_AssetImport_TurnsFilesIntoUnityObjects()
        {
            StandInEngine.Reset();
            var import = new AssetImport();

            // ImportImage returns a list of frames; the first frame's texture keeps the PNG's 4x2
            // size.
            Texture2D image = import.ImportImage(new MemoryStream(Png), "red.png")[0].Texture;
            Assert.Equal((4, 2), (image.width, image.height));

            // Radiance .hdr: 2x1 flat RGBE pixels; (128, 64, 32, e=129) is (1, 0.5, 0.25).
            var hdr = new MemoryStream();
            // The blank line ends the Radiance header; "-Y 1 +X 2" declares one row of two pixels.
            hdr.Write(Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y 1 +X 2\n"));
            // Second pixel: each channel is 128 * 2^(130-136) = 2.0, which is checked at (1, 0).
            hdr.Write(new byte[] { 128, 64, 32, 129, 128, 128, 128, 130 });
            Texture2D hdrTexture = import.ImportImage(new MemoryStream(hdr.ToArray()), "sky.hdr")[0].Texture;
            Assert.Equal(new Color(1f, 0.5f, 0.25f, 1f), hdrTexture.GetPixel(0, 0));
            Assert.Equal(new Color(2f, 2f, 2f, 1f), hdrTexture.GetPixel(1, 0));

            AudioClip clip = null;
            // Wav(8) writes 8 mono 16-bit samples, and the clip is expected to report 8 samples.
            RunCoroutine(import.ImportAudioFromMemoryStream(new MemoryStream(Wav(8)), c => clip = c, "beep.wav"));
            Assert.Equal(8, clip.samples);

            Assert.Equal("Welcome", import.ImportText(new MemoryStream(Encoding.UTF8.GetBytes("Welcome"))));

            Guid textureId = Guid.NewGuid();
            // The material is serialized with the project's JSON settings and names textureId as
            // its texture; only that GUID string and a non-null Material are checked after import.
            string materialJson = JsonConvert.SerializeObject(new WBMaterial(new Material(Shader.Find("Standard")), MaterialHelper.SurfaceType.Opaque, textureId), JsonSerializationHelper.CreateJsonSerializerSettings());
            WBMaterial material = import.ImportMaterial(new MemoryStream(Encoding.UTF8.GetBytes(materialJson)), "wood.json");
            Assert.Equal(textureId.ToString(), material.TextureAssetGuidAsString);
            Assert.NotNull(material.Material);

            object loaded = null;
            // LoadModel3D hands back the glTFast GltfImport itself; its scene is instantiated
            // separately under root, where the node name becomes the child Triangle.
            RunCoroutine(import.LoadModel3D(new MemoryStream(Glb()), "triangle.glb", o => loaded = o));
            var gltf = Assert.IsType<GLTFast.GltfImport>(loaded);
            var root = new GameObject("Model");
            // No frames run here, so instantiation must have completed inside the call.
            Assert.True(gltf.InstantiateSceneAsync(root.transform, 0).IsCompleted);
            Transform triangle = root.transform.Find("Triangle");
            Assert.Equal(3, triangle.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.NotNull(triangle.GetComponent<MeshRenderer>());

            // A bundle container: the manifest JSON and the bundle it names.
            string bundleZip = Path.Combine(NewDir(), "crate.zip");
            string crateId = Guid.NewGuid().ToString();
            using (var zip = ZipFile.Open(bundleZip, ZipArchiveMode.Create))
            {
                // The manifest lists one entry, whose guid GetAllObjectGuids must return alone;
                // the bundle file's bytes are not checked.
                using (var writer = new StreamWriter(zip.CreateEntry("manifest.json").Open())) writer.Write("{\"Entries\":[{\"guid\":\"" + crateId + "\",\"Name\":\"Crate\"}]}");
                using (var stream = zip.CreateEntry("crate.bundle").Open()) stream.Write(new byte[] { 1, 2, 3 });
            }
            object bundle = null;
            RunCoroutine(import.LoadUnityBundle(File.OpenRead(bundleZip), "crate", o => bundle = o));
            Assert.Equal(new[] { crateId }, Assert.IsType<BundleAssetContainer>(bundle).GetAllObjectGuids());

            // A presentation goes through the converter program, one image a slide.
            string pptx = Path.Combine(NewDir(), "talk.pptx");
            using (var zip = ZipFile.Open(pptx, ZipArchiveMode.Create))
            {
                // The two empty slide entries are expected to give two slide images.
                zip.CreateEntry("ppt/slides/slide1.xml");
                zip.CreateEntry("ppt/slides/slide2.xml");
            }
            List<string> slides = null;
            // The callback supplies the list, so RunCoroutine's flag is not used. Each frame
            // sleeps 1 ms to give the converter real time; 5000 frames allow at least 5 s.
            new GameObject("Host").AddComponent<ObjectManager>().StartCoroutine(import.CreateTempPowerPointImages(pptx, (list, output) => slides = list));
            Assert.True(StandInEngine.RunUntil(() => { System.Threading.Thread.Sleep(1); return slides != null; }, 5000));
            Assert.Equal(2, slides.Count);
        }

        [Fact]
        public void B4_Material_GetsTheLoadedTextureAssetOfTheProject()
        {
            StandInEngine.Reset();
            string projectPath = NewDir();
            // The image asset exists before BuilderScene opens the project, so Search finds it by
            // id.
            Guid imageId = AddImageAsset(projectPath);
            ReferenceProvider referenceProvider = BuilderScene(projectPath);
            Asset image = referenceProvider.AssetDatabase.Search(imageId);
            // Loading completes over frames, so IsLoaded is polled for up to 600 of them.
            image.Load();
            Assert.True(StandInEngine.RunUntil(() => image.IsLoaded, 600));

            string materialJson = JsonConvert.SerializeObject(new WBMaterial(new Material(Shader.Find("Standard")), MaterialHelper.SurfaceType.Opaque, imageId), JsonSerializationHelper.CreateJsonSerializerSettings());
            var streams = new Dictionary<string, MemoryStream> { { "wood.json", new MemoryStream(Encoding.UTF8.GetBytes(materialJson)) } };
            // The material names imageId as its texture. Loading must give it the Texture already
            // loaded for that asset, and Assert.Same requires the very same object.
            var load = new LoadAssetFromMemoryStreamProcess(Guid.NewGuid().ToString(), streams, AssetTypes.Material, referenceProvider, null);
            Run(load);

            Assert.Same(((TextureFrame)image.GetObject()).Texture, ((Material)load.LoadedObject).mainTexture);
        }

        [Fact]
        public void B5_FolderMonitor_ReportsChangedScript()
        {
            StandInEngine.Reset();
            string folder = NewDir();
            string script = Path.Combine(folder, "Door.cs");
            File.WriteAllText(script, "class Door {}");
            var monitor = new FolderMonitor();
            monitor.AddFolder(folder);
            // The first check after AddFolder reports nothing, so the folder's state at that time
            // is the baseline.
            Assert.Empty(monitor.CheckForChanges());

            File.WriteAllText(script, "class Door { int open; }");
            // Moving the write time 5 s ahead keeps the second write's timestamp distinct from the
            // first even on coarse file-system clocks.
            File.SetLastWriteTimeUtc(script, DateTime.UtcNow.AddSeconds(5));

            // The change is reported once; the next check is empty, so reporting also updates the
            // baseline.
            Assert.Equal(new[] { folder }, monitor.CheckForChanges());
            Assert.Empty(monitor.CheckForChanges());
        }

        [Fact]
        public void B6_RuntimeScripting_CompilesNodeAndComponentAndWritesIdeProject()
        {
            StandInEngine.Reset();
            string projectPath = NewDir();
            ReferenceProvider referenceProvider = BuilderScene(projectPath);
            // The same GUID is the compiled node's class id, the node's class in the logic file
            // and the project GUID in the solution.
            const string nodeGuid = "5f0e6a52-8f49-4a57-9d0a-3b1c6e2f9a11";
            // CountNode counts runs in a static field and SpinComponent counts Update calls in its
            // Data. The test reads both by reflection because the types exist only in the assembly
            // compiled at run time.
            string source = @"
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarreDex.Core.Components;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using static GarreDex.Nodes.NodeFactory;

namespace Scripted
{
    public class CountNode : NodeBase
    {
        static List<VarType> m_In = new List<VarType> { VarType.Flow };
        static List<VarType> m_Out = new List<VarType> { VarType.Flow };
        public static int Runs;
        public static string NODE_GUID => """ + nodeGuid + @""";
        public static string NODE_CLASS_NAME => ""Count"";
        public static List<VarType> InputTypes => m_In;
        public static List<VarType> OutputTypes => m_Out;
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;
        public CountNode(NodeTree tree, Guid id) : base(tree, id, null, m_In, m_Out, VarMode.notAVariable) { }
        public CountNode(NodeTree tree, NodeFile file, NodeFileEntry entry) : base(tree, entry.Identity, entry, m_In, m_Out, VarMode.notAVariable) { }
        protected override void MakeIO(NodeFileEntry entry) { Inputs[0].RunAction = () => { Runs++; Run(); }; }
    }

    public class SpinComponent : DataComponentBase
    {
        public class Data : DataBase
        {
            [JsonProperty] public int m_Updates;
            public override List<string> GetAssetReferences() => null;
        }
        Data m_Data = new Data();
        public override DataBase GetData() => m_Data;
        public override void SetData(DataBase data) => m_Data = (Data)data;
        public override void AfterDeserialization() { }
        void Update() => m_Data.m_Updates++;
    }
}";
            var streams = new Dictionary<string, MemoryStream> { { "Scripted.cs", new MemoryStream(Encoding.UTF8.GetBytes(source)) } };
            // Loading a Script asset compiles the source and is expected to register its types
            // with the RuntimeScriptingManager.
            Run(new LoadAssetFromMemoryStreamProcess("8d6c0f5e-1111-4c3b-a9e2-55b4b1b3c0de", streams, AssetTypes.Script, referenceProvider, null));

            // Single: the script defines exactly one DataComponentBase subtype.
            var componentType = referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(DataComponentBase)).Single().Value;
            var go = new GameObject("Spinner");
            var component = (DataComponentBase)go.AddComponent<RuntimeScriptingData>().AddCustomDataComponent(componentType, referenceProvider);
            StandInEngine.RunFrames(3);
            var data = component.GetData();
            Assert.True((int)data.GetType().GetField("m_Updates").GetValue(data) >= 2);

            string logicPath = Path.Combine(projectPath, "Scripted.wbl");
            // With the class GUID, the graph is Start -> CountNode, and loading must find
            // CountNode among the compiled node types by that GUID.
            File.WriteAllText(logicPath, LogicFile(nodeGuid));
            var runner = new GameObject("LogicRunner").AddComponent<LogicRunner>();
            runner.LoadLogicFileLocal(logicPath, referenceProvider, out _);
            Type nodeType = runner.LocationNodeTree.NodeList.Values.Single(n => n.NodeClassName == "Count").GetType();
            // Runs must be 1 right after SetRunTree(true), with no frame in between, so the Start
            // flow runs inside the call.
            runner.SetRunTree(true);
            Assert.Equal(1, nodeType.GetField("Runs").GetValue(null));

            string scriptFolder = NewDir();
            // An SDK-style csproj is expected, plus a solution listing it under the given GUID in
            // braces.
            RuntimeScriptingHelper.OpenCsProject(scriptFolder, "DoorScripts", Guid.Parse(nodeGuid));
            var csproj = new XmlDocument();
            csproj.Load(Path.Combine(scriptFolder, "DoorScripts.csproj"));
            Assert.Equal("Microsoft.NET.Sdk", csproj.DocumentElement.GetAttribute("Sdk"));
            Assert.Contains("= \"DoorScripts\", \"DoorScripts.csproj\", \"{" + nodeGuid + "}\"", File.ReadAllText(Path.Combine(scriptFolder, "DoorScripts.sln")));
        }

        [Fact]
        public void B6_AScriptThatDoesNotCompile_IsReportedAndGivesNoTypes()
        {
            StandInEngine.Reset();
            ReferenceProvider referenceProvider = BuilderScene(NewDir());
            // Assigning a string to an int field is compiler error CS0029.
            var streams = new Dictionary<string, MemoryStream> { { "Broken.cs", new MemoryStream(Encoding.UTF8.GetBytes("class Broken { int x = \"no\"; }")) } };
            var process = new LoadAssetFromMemoryStreamProcess("0b7e3c2a-2222-4c3b-a9e2-55b4b1b3c0de", streams, AssetTypes.Script, referenceProvider, null);
            var log = new StringWriter();
            TextWriter error = Console.Error;
            // Compiler diagnostics are expected on standard error, which is captured during the
            // run.
            Console.SetError(log);
            try
            {
                Run(process);
            }
            finally
            {
                Console.SetError(error);
            }

            // A failed compile does not fail the process: status stays Success, the error is only
            // logged and no types are registered.
            Assert.Equal(Process.ProcessStatus.Success, process.Status);
            Assert.Contains("CS0029", log.ToString());
            // typeof(object) as the base type matches any type, so an empty result means nothing
            // was registered.
            Assert.Empty(referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(object)));
        }

        // Adds one to a shared count; undo takes off one for itself and one for each command it absorbed.
        class CountingCommand : AggregateCommand
        {
            /// <summary>
            /// An int[1] lets several commands share one counter by reference.
            /// </summary>
            public readonly int[] Count;
            public IReferenceProvider DoneWith;
            /// <summary>
            /// Starts at 1 for this command's own step.
            /// </summary>
            int m_Steps = 1;

            public CountingCommand(int[] count) => Count = count;

            public override bool Do(IReferenceProvider referenceProvider)
            {
                DoneWith = referenceProvider;
                Count[0]++;
                return true;
            }

            public override bool Undo(IReferenceProvider referenceProvider)
            {
                Count[0] -= m_Steps;
                return true;
            }

            public override bool TryCombine(IReferenceProvider referenceProvider, AggregateCommand command)
            {
                // Accepts every command offered; the absorbed command's own increment is already
                // in Count and is undone here.
                m_Steps++;
                return true;
            }
        }

        [Fact]
        public void C9_CommandExecute_RunsDoThroughCommandSystem_AndUndoRevertsEachStep()
        {
            StandInEngine.Reset();
            ReferenceProvider referenceProvider = BuilderScene(NewDir());
            var count = new int[1];
            var first = new CountingCommand(count);

            // Expected trace: Execute on first gives count 1. The second command combines into
            // first, so count is 2 and first has 2 steps. MarkAsCompleted closes first, so the
            // third stands alone and count is 3. Undoing the third gives 2, undoing first gives 2
            // - 2 = 0, and a third Undo has nothing left and returns false.
            first.Execute();
            new CountingCommand(count).Execute();
            first.MarkAsCompleted();
            new CountingCommand(count).Execute();

            Assert.Same(referenceProvider, first.DoneWith);
            Assert.Equal(3, count[0]);
            var commandSystem = (CommandSystem)CommandSystemBase.Instance;
            Assert.True(commandSystem.Undo());
            Assert.Equal(2, count[0]);
            Assert.True(commandSystem.Undo());
            Assert.Equal(0, count[0]);
            Assert.False(commandSystem.Undo());
        }

        [Fact]
        public void FolderMonitor_WithoutSubfolders_IgnoresScriptsInSubfolders()
        {
            StandInEngine.Reset();
            string folder = NewDir();
            Directory.CreateDirectory(Path.Combine(folder, "Sub"));
            File.WriteAllText(Path.Combine(folder, "Sub", "Inner.cs"), "class Inner {}");
            var monitor = new FolderMonitor();

            // false turns off subfolders, so Sub/Inner.cs counts neither as a change nor as a
            // changed file.
            monitor.AddFolder(folder, false);

            Assert.False(monitor.HasFolderChanged(folder));
            Assert.Empty(monitor.GetChangedFiles(folder));
        }

        [Fact]
        public void ExtractFiles_ZipWithDirectoryEntries_ExtractsFiles()
        {
            StandInEngine.Reset();
            string zipPath = Path.Combine(NewDir(), "location.zip");
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // The directory entry comes before its file; the file must still land under
                // destination/Media.
                zip.CreateEntry("Media/");
                using (var writer = new StreamWriter(zip.CreateEntry("Media/a.txt").Open())) writer.Write("a");
            }
            string destination = NewDir();

            var extract = new ExtractFilesProcess(zipPath, destination);
            Run(extract);

            Assert.Equal(Process.ProcessStatus.Success, extract.Status);
            Assert.Equal("a", File.ReadAllText(Path.Combine(destination, "Media", "a.txt")));
        }

        /// <summary>
        /// A 44-byte-header PCM WAV: mono, 8000 Hz, 16-bit, hence byte rate 16000 and block align
        /// 2. The data size is samples * 2 and the RIFF size is 36 + data; for 8 samples that is 16
        /// and 52. Values i * 1000 stay within short for small counts.
        /// </summary>
        static byte[] Wav(int samples)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2);
            for (int i = 0; i < samples; i++) w.Write((short)(i * 1000));
            return ms.ToArray();
        }

        // A binary glTF with one node "Triangle" holding a three-vertex mesh.
        static byte[] Glb()
        {
            var bin = new MemoryStream();
            // Three vertices, nine floats, 36 bytes: the size the buffer, buffer view and accessor
            // declare.
            foreach (float f in new[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f }) bin.Write(BitConverter.GetBytes(f));
            string json = "{\"asset\":{\"version\":\"2.0\"},\"scene\":0,\"scenes\":[{\"nodes\":[0]}],\"nodes\":[{\"name\":\"Triangle\",\"mesh\":0}]," +
                "\"meshes\":[{\"name\":\"Triangle\",\"primitives\":[{\"attributes\":{\"POSITION\":0}}]}]," +
                "\"buffers\":[{\"byteLength\":36}],\"bufferViews\":[{\"buffer\":0,\"byteLength\":36}]," +
                "\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":3,\"type\":\"VEC3\",\"min\":[0,0,0],\"max\":[1,1,0]}]}";
            while (json.Length % 4 != 0) json += " ";
            byte[] jsonBytes = Encoding.ASCII.GetBytes(json);
            var glb = new MemoryStream();
            var w = new BinaryWriter(glb);
            // The header holds magic, version 2 and total length: 12 header bytes + 8 for the JSON
            // chunk header + JSON + 8 for the BIN chunk header + 36. The JSON is padded with
            // spaces to a multiple of 4, as GLB chunks require.
            w.Write(0x46546C67); w.Write(2); w.Write(12 + 8 + jsonBytes.Length + 8 + 36);
            // Each chunk is its length, its type, then its data.
            w.Write(jsonBytes.Length); w.Write(0x4E4F534A); w.Write(jsonBytes);
            w.Write(36); w.Write(0x004E4942); w.Write(bin.ToArray());
            return glb.ToArray();
        }
    }
}
