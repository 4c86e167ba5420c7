/*
 * Compiles C# sources, read from files on disk or from in-memory streams, into a library assembly
 * with Roslyn, against a fixed list of assemblies resolved from the running process. Each public
 * entry point builds a compilation through CreateCompilation, which parses every source with the
 * same parse options and gathers references from GetReferences, then emits to a file or a byte
 * array. On failure, LogDiagnostics counts and groups the diagnostics and passes each one to
 * LogFormattedDiagnostic, which writes it to the Unity console and, for errors, raises a popup
 * through the caller's reference provider.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.IO;
using Microsoft.CodeAnalysis.Emit;
using UnityEngine;
using System.Reflection;
using Microsoft.CodeAnalysis.Text;
using System.Linq;
using System;
using System.Text;
using GarreDex.Core.Plugins;

/// <summary>
/// Stateless helper: every member is static and the only shared data is the reference list, which
/// is read but never changed.
/// </summary>
public class DLLGenerator
{
    /// <summary>
    /// Read by GetReferences on every compilation; an entry whose IsFile is false is loaded by
    /// assembly name, and one that can't be loaded is logged and left out rather than stopping the
    /// build.
    /// </summary>
    private static List<AllowedReference> AllowedReferences = new List<AllowedReference>
        {
            new AllowedReference("System", false),
            new AllowedReference("System.Core", false),
            new AllowedReference("UnityEngine", false),
            new AllowedReference("UnityEngine.CoreModule", false),
            new AllowedReference("UnityEngine.PhysicsModule", false),
            new AllowedReference("UnityEngine.UI", false),
            new AllowedReference("UnityEngine.UIElementsModule", false),
            new AllowedReference("UnityEngine.VideoModule", false),
            new AllowedReference("Newtonsoft.Json", false),
            new AllowedReference("netstandard", false),
            new AllowedReference("mscorlib", false),
            new AllowedReference("com.CaldaLia.Processes", false),
            new AllowedReference("com.garredex.plugin-core", false),
            new AllowedReference("com.garredex.node-editor", false),
            new AllowedReference("com.garredex.asset-management", false),
            // The same parts as built outside Unity: the runtime's core library, the engine
            // stand-in and the one assembly of the Unity-side code.
            new AllowedReference("System.Private.CoreLib", false),
            new AllowedReference("System.Runtime", false),
            new AllowedReference("System.Collections", false),
            new AllowedReference("Stubs", false),
            new AllowedReference("GarreDex", false),
        };
    
    /// <summary>
    /// Writes the assembly straight to outputDllPath and returns nothing, so a caller learns of
    /// failure only through the console and error popups.
    /// </summary>
    public static void GenerateDLL(string assemblyName, List<string> sourceFilePaths, string outputDllPath, IReferenceProvider referenceProvider, IEnumerable<string> preprocessorDefines = null)
    {
        var compilation = CreateCompilation(assemblyName, sourceFilePaths, preprocessorDefines);
        var result = compilation.Emit(outputDllPath);

        if (result.Success)
        {
            Debug.Log($"Script compilation successful. CIL code saved to: {outputDllPath}");
        }
        else
        {
            LogDiagnostics(result.Diagnostics, sourceFilePaths, referenceProvider);
        }
    }
    
    /// <summary>
    /// Returns the emitted assembly bytes, or null after logging diagnostics, so callers must check
    /// for null before loading the result.
    /// </summary>
    public static byte[] GenerateDLLBytes(string assemblyName, List<string> sourceFilePaths, IReferenceProvider referenceProvider, IEnumerable<string> preprocessorDefines = null)
    {
        var compilation = CreateCompilation(assemblyName, sourceFilePaths, preprocessorDefines);
    
        using (var dllStream = new MemoryStream())
        {
            var result = compilation.Emit(dllStream);

            if (result.Success)
            {
                Debug.Log("Script compilation successful. DLL generated as byte array.");
                // Only this path-based overload shows a success popup; the stream-based overload
                // below only logs.
                referenceProvider.PopupSystem.ShowOkPopup("Compiling Scripts Successfully", "The compilation finished successfully");
                return dllStream.ToArray();
            }
            else
            {
                LogDiagnostics(result.Diagnostics, sourceFilePaths, referenceProvider);
                return null;
            }
        }
    }
    
    /// <summary>
    /// Keys of sourceFileStreams serve as file paths in diagnostics; they need not exist on disk,
    /// and when they don't, no code snippet is shown.
    /// </summary>
    public static byte[] GenerateDLLBytes(string assemblyName, Dictionary<string, MemoryStream> sourceFileStreams, IReferenceProvider referenceProvider, IEnumerable<string> preprocessorDefines = null)
    {
        var compilation = CreateCompilation(assemblyName, sourceFileStreams, preprocessorDefines);

        using (var dllStream = new MemoryStream())
        {
            var result = compilation.Emit(dllStream);

            if (result.Success)
            {
                Debug.Log("Script compilation successful. DLL generated as byte array.");
                return dllStream.ToArray();
            }
            else
            {
                LogDiagnostics(result.Diagnostics, sourceFileStreams.Keys.ToList(), referenceProvider);
                return null;
            }
        }
    }


    /// <summary>
    /// Order of output: a summary count, then diagnostics with no source location, then one block
    /// per caller-listed file, then any groups left over.
    /// </summary>
    private static void LogDiagnostics(IEnumerable<Diagnostic> diagnostics, List<string> sourceFiles, IReferenceProvider referenceProvider)
    {
        // Counts cover every diagnostic, including those outside source, so the summary can exceed
        // what the per-file blocks show.
        var errorCount = diagnostics.Count(d => d.Severity == DiagnosticSeverity.Error);
        var warningCount = diagnostics.Count(d => d.Severity == DiagnosticSeverity.Warning);

        Debug.LogError($"Script compilation failed with {errorCount} errors and {warningCount} warnings.");

        // Group diagnostics by file
        var diagnosticsByFile = diagnostics
            .Where(d => d.Location.IsInSource)
            .GroupBy(d => d.Location.SourceTree?.FilePath ?? "Unknown")
            .ToDictionary(g => g.Key, g => g.ToList());

        // Log diagnostics that don't have a source location
        var unlocatedDiagnostics = diagnostics.Where(d => !d.Location.IsInSource).ToList();
        if (unlocatedDiagnostics.Any())
        {
            Debug.LogError("General compilation issues:");
            // DiagnosticSeverity sorts Hidden, Info, Warning, Error in ascending order, so within
            // a group errors print last.
            foreach (var diag in unlocatedDiagnostics.OrderBy(d => d.Severity))
            {
                LogFormattedDiagnostic(diag, null, referenceProvider);
            }
        }

        // Log diagnostics by file
        foreach (var file in sourceFiles)
        {
            // Example: a listed file "Scripts/A.cs" with a tree key "C:/proj/Scripts/A.cs" matches
            // by the name "A.cs", unless that key is itself a listed file and so belongs to its
            // own entry.
            var fileName = Path.GetFileName(file);
            // Roslyn may report a fuller or differently rooted path than the caller passed, so an
            // exact path is preferred and otherwise the match is by file name; if nothing matches,
            // the raw path is tried as the key.
            var matchingKey = diagnosticsByFile.ContainsKey(file)
                ? file
                : diagnosticsByFile.Keys.FirstOrDefault(k => Path.GetFileName(k) == fileName && !sourceFiles.Contains(k)) ?? file;

            if (diagnosticsByFile.TryGetValue(matchingKey, out var fileDiagnostics))
            {
                Debug.LogError($"Issues in file: {fileName}");
                foreach (var diag in fileDiagnostics
                    .OrderBy(d => d.Location.GetLineSpan().StartLinePosition.Line)
                    .ThenBy(d => d.Severity))
                {
                    LogFormattedDiagnostic(diag, file, referenceProvider);
                }
                // Removing the group stops the leftover loop below from printing the same
                // diagnostics a second time.
                diagnosticsByFile.Remove(matchingKey);
            }
        }
        
        // Leftover groups include the "Unknown" key for trees with no file path, and trees whose
        // path matched no listed source file.
        foreach (var fileDiagnostics in diagnosticsByFile)
        {
            Debug.LogError($"Issues in file: {Path.GetFileName(fileDiagnostics.Key)}");
            foreach (var diag in fileDiagnostics.Value
                .OrderBy(d => d.Location.GetLineSpan().StartLinePosition.Line)
                .ThenBy(d => d.Severity)) 
            {
                LogFormattedDiagnostic(diag, fileDiagnostics.Key, referenceProvider);
            }
        }
    }

    /// <summary>
    /// Builds a line such as "❌ [CS0103] A.cs(5,10): message", adds the source line with carets
    /// when the file can be read, shows an error popup for errors, then logs at a level matching
    /// the severity.
    /// </summary>
    private static void LogFormattedDiagnostic(Diagnostic diagnostic, string filePath, IReferenceProvider referenceProvider)
    {
        var severityPrefix = diagnostic.Severity switch
        {
            DiagnosticSeverity.Error => "❌",
            DiagnosticSeverity.Warning => "⚠️",
            DiagnosticSeverity.Info => "ℹ️",
            _ => "  "
        };

        Action<object> logAction = diagnostic.Severity switch
        {
            DiagnosticSeverity.Error => (Action<object>)Debug.LogError,
            DiagnosticSeverity.Warning => Debug.LogWarning,
            _ => Debug.Log
        };

        var fileInfo = "";
        if (diagnostic.Location.IsInSource)
        {
            var lineSpan = diagnostic.Location.GetLineSpan();
            var lineNumber = lineSpan.StartLinePosition.Line + 1;
            var columnNumber = lineSpan.StartLinePosition.Character + 1;
            // A caller-given path wins over the tree's path; unlocated diagnostics never reach
            // this line because IsInSource is false.
            var fileName = Path.GetFileName(filePath ?? diagnostic.Location.SourceTree?.FilePath ?? "Unknown");
            fileInfo = $"{fileName}({lineNumber},{columnNumber}): ";
        }

        var formattedMessage = $"{severityPrefix} [{diagnostic.Id}] {fileInfo}{diagnostic.GetMessage()}";
        
        // Add code snippet if available
        if (diagnostic.Location.IsInSource && !string.IsNullOrEmpty(filePath) && File.Exists(filePath))
        {
            // A read failure only loses the snippet; the diagnostic itself is still logged below.
            try
            {
                var lineSpan = diagnostic.Location.GetLineSpan();
                var line = lineSpan.StartLinePosition.Line;
                var sourceLines = File.ReadAllLines(filePath);
                
                // Guards against a tree whose line count differs from the file now on disk.
                if (line < sourceLines.Length)
                {
                    var codeLine = sourceLines[line];
                    var startChar = lineSpan.StartLinePosition.Character;
                    // Example: start 9 and end 12 give three carets after nine spaces; a span
                    // ending on a later line at a smaller column gives a difference of zero or
                    // less, so one caret is drawn.
                    var length = Math.Max(1, lineSpan.EndLinePosition.Character - startChar);
                    
                    var pointer = new string(' ', startChar) + new string('^', length);
                    formattedMessage += $"{Environment.NewLine}{codeLine}{Environment.NewLine}{pointer}";
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"Failed to extract code snippet: {ex.Message}");
            }
        }

        if (diagnostic.Severity == DiagnosticSeverity.Error)
        {
            // One popup per error diagnostic, raised before the console write, so a build with
            // many errors raises many popups.
            referenceProvider.PopupSystem.ShowErrorPopup(formattedMessage);
        }
        logAction(formattedMessage);
    }

    /// <summary>
    /// Parses each stream as UTF-8 text under its dictionary key as path, then compiles everything
    /// as a library with the shared references.
    /// </summary>
    private static CSharpCompilation CreateCompilation(string assemblyName, Dictionary<string, MemoryStream> sourceFileStreams, IEnumerable<string> preprocessorDefines = null)
    {
        var syntaxTrees = new List<SyntaxTree>();
        var parseOptions = CreateParseOptions(preprocessorDefines);

        foreach (var kvp in sourceFileStreams)
        {
            // Rewinds in case the caller left the stream at its end after writing; otherwise
            // ReadToEnd would return nothing.
            kvp.Value.Position = 0;
            // Disposing the StreamReader also closes the underlying MemoryStream, so the caller's
            // streams can't be read again after this call.
            using (var reader = new StreamReader(kvp.Value, Encoding.UTF8))
            {
                var content = reader.ReadToEnd();
                // The path given here becomes SourceTree.FilePath, which LogDiagnostics uses to
                // group diagnostics by file.
                var syntaxTree = CSharpSyntaxTree.ParseText(content, parseOptions, path: kvp.Key);
                syntaxTrees.Add(syntaxTree);
            }
        }
        
        List<MetadataReference> references = GetReferences();

        return CSharpCompilation.Create(
            assemblyName,
            syntaxTrees,
            references,
            new CSharpCompilationOptions(outputKind: OutputKind.DynamicallyLinkedLibrary));
    }


    /// <summary>
    /// Reads every file whole; a missing or unreadable file throws from here and no compilation is
    /// made.
    /// </summary>
    private static CSharpCompilation CreateCompilation(string assemblyName, List<string> sourceFilePaths, IEnumerable<string> preprocessorDefines = null)
    {
        var syntaxTrees = new List<SyntaxTree>();
        var parseOptions = CreateParseOptions(preprocessorDefines);
        
        foreach (var filePath in sourceFilePaths)
        {
            var fileContent = File.ReadAllText(filePath);
            var syntaxTree = CSharpSyntaxTree.ParseText(fileContent, parseOptions, path: filePath);
            syntaxTrees.Add(syntaxTree);
        }

        List<MetadataReference> references = GetReferences();
        
        return CSharpCompilation.Create(
            assemblyName,
            syntaxTrees,
            references,
            new CSharpCompilationOptions(outputKind: OutputKind.DynamicallyLinkedLibrary));
    }

    
    /// <summary>
    /// Always selects the latest language version; preprocessor symbols are added only when at
    /// least one is given, and are logged.
    /// </summary>
    private static CSharpParseOptions CreateParseOptions(IEnumerable<string> preprocessorDefines)
    {
        var options = CSharpParseOptions.Default
            .WithLanguageVersion(LanguageVersion.Latest);

        if (preprocessorDefines != null && preprocessorDefines.Any())
        {
            Debug.Log("Compiling with preprocessor symbols: " + string.Join(", ", preprocessorDefines));
            options = options.WithPreprocessorSymbols(preprocessorDefines);
        }

        return options;
    }

    /// <summary>
    /// Builds a fresh reference list on each call; entries that fail are logged and skipped, so
    /// missing types then surface as compile errors instead.
    /// </summary>
    private static List<MetadataReference> GetReferences()
    {
        var references = new List<MetadataReference>();

        foreach (var reference in AllowedReferences)
        {
            try
            {
                string path;
                if (!reference.IsFile)
                {
                    // Resolves the name in the running process and takes the file location of the
                    // loaded assembly as the metadata reference.
                    Assembly assembly = Assembly.Load(new AssemblyName(reference.ReferenceName));
                    if (assembly != null)
                    {
                        path = assembly.Location;
                        references.Add(MetadataReference.CreateFromFile(path));
                    }
                    else
                    {
                        Debug.LogWarning($"Could not load assembly: {reference.ReferenceName}");
                    }
                }
                else
                {
                    path = reference.ReferenceName;
                    references.Add(MetadataReference.CreateFromFile(path));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"Error loading reference {reference.ReferenceName}: {ex.Message}");
            }
        }

        return references;
    }
}
