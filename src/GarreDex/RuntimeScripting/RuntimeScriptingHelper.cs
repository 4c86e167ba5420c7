/*
 * Generates a Visual Studio solution and an SDK-style C# project beside a script asset, then opens
 * the project with the system's default handler. OpenCsProject builds both file paths from the
 * asset folder and name. It rewrites the project on every call but writes the solution only once,
 * then launches the project file. The project lists a fixed set of assemblies from the Managed
 * folder under Application.dataPath as references that are not copied to the build output. Two
 * helpers read HintPath entries from the Assembly-CSharp project one folder above the data path to
 * locate library files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace GarreDex.RuntimeScripting
{
    public static class RuntimeScriptingHelper
    {
        /// <summary>
        /// For assetPath ".../Scripts" and assetName "Mover", this writes
        /// ".../Scripts/Mover.csproj" and ".../Scripts/Mover.sln"; the project file must exist
        /// before OpenURL launches it.
        /// </summary>
        public static void OpenCsProject(string assetPath, string assetName, Guid guid)
        {
            string csprojPath = Path.Combine(assetPath, assetName + ".csproj");
            string slnPath = Path.Combine(assetPath, assetName + ".sln");
            CreateCsProject(csprojPath);
            // The guid becomes the project's identifier in the solution entry, but it is used only
            // when no solution exists at that path yet.
            CreateSln(slnPath, assetName, guid);
            
            Application.OpenURL("file://" + csprojPath);
        }

        private static void CreateSln(string slnPath, string assetName, Guid guid)
        {
            // An existing solution is left untouched, so a later call with a different guid does
            // not change it.
            if (File.Exists(slnPath)) return;

            using StreamWriter outputFile = File.CreateText(slnPath);

            outputFile.WriteLine("Microsoft Visual Studio Solution File, Format Version 12.00");
            outputFile.WriteLine("# Visual Studio Version 16");
            outputFile.WriteLine("VisualStudioVersion = 16.0.30219.123");
            outputFile.WriteLine("MinimumVisualStudioVersion = 10.0.40219.1");
            // Guid's default ToString has no braces, so they are added here to match the solution
            // format.
            outputFile.WriteLine("Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"" + assetName + "\", \"" + assetName +
                                  ".csproj\", \"{" + guid + "}\"");
            outputFile.WriteLine("EndProject");
            outputFile.WriteLine("Global");
            outputFile.WriteLine("GlobalSection(SolutionConfigurationPlatforms) = preSolution");
            outputFile.WriteLine("Debug|Any CPU = Debug|Any CPU");
            outputFile.WriteLine("Release|Any CPU = Release|Any CPU");
            outputFile.WriteLine("EndGlobalSection");
            outputFile.WriteLine("EndGlobal");
        }

        private static void CreateCsProject(string csprojPath)
        {
            // Unlike the solution, the project is regenerated on every call, so its reference list
            // always matches GetLibPaths.
            if (File.Exists(csprojPath)) File.Delete(csprojPath);

            var libs = GetLibPaths();
            using StreamWriter outputFile = File.CreateText(csprojPath);

            outputFile.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            outputFile.WriteLine("<Project Sdk=\"Microsoft.NET.Sdk\">");
            
            outputFile.WriteLine("<PropertyGroup>");
            outputFile.WriteLine("<LangVersion>9.0</LangVersion>");
            outputFile.WriteLine("</PropertyGroup>");
            
            outputFile.WriteLine("<PropertyGroup>");
            outputFile.WriteLine("<OutputType>Library</OutputType>");
            outputFile.WriteLine("<TargetFramework>netstandard2.0</TargetFramework>");
            outputFile.WriteLine("</PropertyGroup>");
            
            outputFile.WriteLine("<ItemGroup>");
            
            // Each path becomes one Reference element inside the single ItemGroup, and no check is
            // made that the file exists.
            foreach (var lib in libs)
            {
                outputFile.WriteLine(LibraryEntry(lib));
            }
            
            outputFile.WriteLine("</ItemGroup>");
            
            outputFile.WriteLine("</Project>");
        }

        private static string LibraryEntry(string libraryPath)
        {
            // For ".../Managed/UnityEngine.dll" this yields Include="UnityEngine" with the full
            // path as HintPath; Private False tells MSBuild not to copy the assembly to the output
            // folder.
            return "<Reference Include=\"" + Path.GetFileNameWithoutExtension(libraryPath) + "\">\r\n<HintPath>" + libraryPath +
                   "</HintPath>\r\n<Private>False</Private>\r\n</Reference>";
        }

        private static List<string> GetLibPaths()
        {
            List<string> paths = new List<string>();
            
            // Every reference resolves from the Managed folder under the data path, so the order
            // of the Add calls only sets the order of the Reference entries.
            string target = Application.dataPath;
            target = Path.Combine(target, "Managed");
            
            paths.Add(Path.Combine(target, "Newtonsoft.Json.dll"));
            
            paths.Add(Path.Combine(target, "com.garredex.plugin-core.dll"));
            paths.Add(Path.Combine(target, "com.CaldaLia.Processes.dll"));
            paths.Add(Path.Combine(target, "com.daltavio.garredex.node-editor.dll"));
            
            //unity library dlls
            paths.Add(Path.Combine(target, "UnityEngine.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.AudioModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.CoreModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.ImageConversionModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.InputModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.ParticleSystemModule.dll"));
            
            paths.Add(Path.Combine(target, "UnityEngine.PhysicsModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.Physics2DModule.dll"));
            
            paths.Add(Path.Combine(target, "UnityEngine.TextCoreFontEngineModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.TextCoreTextEngineModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.TextRenderingModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UIModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UIElementsModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UnityCurlModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UnityWebRequestModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UnityWebRequestAssetBundleModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UnityWebRequestAudioModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UnityWebRequestTextureModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.UnityWebRequestWWWModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.VFXModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.VRModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.VideoModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.VirtualTexturingModule.dll"));
            paths.Add(Path.Combine(target, "UnityEngine.XRModule.dll"));
            
            
            return paths;
        }
        
        private static string GetUnityLibPath()
        {
            // Reads the Assembly-CSharp project one level above the data path, and Load throws if
            // that file is missing. It returns the folder of the first HintPath ending in
            // UnityEngine.dll, or null when none matches.
            string target = Path.Combine(Application.dataPath, "../Assembly-CSharp.csproj");
            var doc = new XmlDocument();
            doc.Load(target);

            foreach (var entry in doc.GetElementsByTagName("HintPath"))
            {
                string value = ((XmlNode)entry).InnerText;
                if (value.EndsWith("UnityEngine.dll"))
                {
                    return Path.GetDirectoryName(value);
                }
            }

            return null;
        }
        
        private static string GetNewtonsoftJsonLibraryPath()
        {
            string target = Path.Combine(Application.dataPath, "../Assembly-CSharp.csproj");
            var doc = new XmlDocument();
            doc.Load(target);

            foreach (var entry in doc.GetElementsByTagName("HintPath"))
            {
                string value = ((XmlNode)entry).InnerText;
                if (value.EndsWith("Newtonsoft.Json.dll"))
                {
                    // HintPath values may be relative to the project folder, so they are joined to
                    // the data path's parent; a rooted value is returned unchanged by
                    // Path.Combine.
                    return Path.Combine(Application.dataPath, "..", value);
                }
            }

            return null;
        }
    }
}
