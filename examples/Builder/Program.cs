using System;
using System.IO;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.Components;
using GarreDex.Core.Vrml;
using GarreDex.Signals;
using Scripts.Processes;
using UnityEngine;

// The builder library's example. It does the engine's part (the builder's scene objects and the
// frames); the builder's own processes load the location, save it with its assets and logic
// file, pack it into a zip, and VrmlGenerator writes the .vrml that opens it.
// Usage: Builder <location folder> <output folder> <domain>
if (args.Length != 3)
{
    Console.Error.WriteLine("Usage: Builder <location folder> <output folder> <domain>");
    return 1;
}
string locationPath = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
string outputPath = Path.GetFullPath(args[1]);
string domain = args[2];
// A location lives in <project>/Locations/<name>.
string name = Path.GetFileName(locationPath);
string projectPath = Path.GetDirectoryName(Path.GetDirectoryName(locationPath));

var referenceProvider = new GameObject("ReferenceProvider").AddComponent<ReferenceProvider>();
referenceProvider.OpenProject(projectPath);
// The builder loads its plug-ins once the project is open; the built-in one adds its assets.
var builtInAssetsProvider = new DaltavioGarreDexPlugins.AssetManagment.BuiltInAssetsProvider();
builtInAssetsProvider.SetReferenceProvider(referenceProvider);
builtInAssetsProvider.Refresh();
new GameObject("ObjectManager").AddComponent<ObjectManager>();
new GameObject("SignalsManager").AddComponent<SignalsManager>();
new GameObject("SkyboxManager").AddComponent<SkyboxManager>();
new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

void Run(Process process)
{
    process.Start();
    if (!StandInEngine.RunUntil(process.IsFinished, 10000) || process.Status == Process.ProcessStatus.ERROR)
    {
        throw new Exception(process.GetType().Name + " did not finish");
    }
}

var location = new Location(projectPath, name);
var load = new LoadLocationProcess(referenceProvider, referenceProvider.LoadProcessHooks, location.LocationDataFile,
    location.LocationFile, location.AssetExportListFile, location.LocationAssetArchiveFile, location.LogicPath);
Run(load);
location.SetLocationData(load.LocationDataResult);
LocationManager.ChangeCurrentLocation(location);

string exportPath = Path.Combine(outputPath, name);
Run(new SaveLocationProcess(referenceProvider.SaveProcessHooks, location, exportPath, referenceProvider, true));
string zipName = name + ".zip";
Run(new PackageFilesProcess(exportPath, Path.Combine(outputPath, zipName)));

string vrml = VrmlGenerator.VRML_ORIGINAL;
vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.DOMAIN_KEY, domain);
vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.LOCATION_FILE_NAME, zipName);
vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.NAME, location.LocationData.LocationName);
vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.DESCRIPTION, location.LocationData.Description);
foreach (string key in new[] { VrmlGenerator.CREATOR_NAME, VrmlGenerator.CREATOR_LEGAL_NOTICE_KEY, VrmlGenerator.CREATOR_COPYRIGHT_KEY, VrmlGenerator.MULTIUSER_PROTOCOL })
{
    vrml = VrmlGenerator.InsertData(vrml, key, "");
}
string vrmlPath = Path.Combine(outputPath, name + VrmlGenerator.VRML_FILE_ENDING);
File.WriteAllText(vrmlPath, vrml);
Console.WriteLine("Wrote " + Path.Combine(outputPath, zipName) + " and " + vrmlPath);
return 0;
