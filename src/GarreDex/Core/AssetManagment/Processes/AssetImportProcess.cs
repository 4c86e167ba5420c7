/*
 * Base class for asset import steps that run as processes. A subclass reads its source file with
 * TryLoadFile and can pass conversion to an external command-line program with RunCLConversion. It
 * then polls IsCLConversionRunning to learn when that program has exited. The converter runs
 * without a window while its standard output and error are collected asynchronously. On exit both
 * are logged, written to a log file under the persistent data path, and the running flag is
 * cleared. Failures are logged rather than thrown, so callers see them only as a false return or
 * the flag turning false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using CaldaLia.Processes;
using Debug = UnityEngine.Debug;

namespace GarreDex.Core.AssetManagment.Processes
{
    public abstract class AssetImportProcess : CaldaLia.Processes.Process
    {
        protected string m_FilePath;
        
        protected string m_OutputPath;
        
        protected byte[] m_File;

        private bool m_IsCLConversionRunning;

        protected bool IsCLConversionRunning() { return m_IsCLConversionRunning; }

        /// <summary>
        /// Subclasses override this to get their own log file; importers that keep the default all
        /// write to one file, and each run overwrites it.
        /// </summary>
        protected virtual string OutputFileName => "process_output.txt";

        /// <summary>
        /// Both paths are stored as given and not checked until TryLoadFile or RunCLConversion uses
        /// them.
        /// </summary>
        public AssetImportProcess(string filePath, string outputPath) : base(null!)
        {
            this.m_FilePath = filePath;
            this.m_OutputPath = outputPath;
        }

        /// <summary>
        /// Returns false and leaves m_File unchanged when the file is missing or the read throws;
        /// the exception is logged, not rethrown.
        /// </summary>
        protected bool TryLoadFile()
        {
            if (!File.Exists(m_FilePath))
            {
                return false;
            }

            try
            {
                m_File = File.ReadAllBytes(m_FilePath);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }

            return true;
        }

        protected void RunCLConversion(string appPath, string args)
        {
            try
            {
                if (!Directory.Exists(m_OutputPath))
                {
                    Directory.CreateDirectory(m_OutputPath);
                }
            
                var start = new ProcessStartInfo(appPath, args);
                
                // Redirecting output requires UseShellExecute to be false.
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.RedirectStandardError = true;
                start.CreateNoWindow = true;
                start.WindowStyle = ProcessWindowStyle.Hidden;
                
                var convertionProcess = new System.Diagnostics.Process();
                convertionProcess.StartInfo = start;
                convertionProcess.EnableRaisingEvents = true;
                
                string logsFolderPath = Path.Combine(Application.persistentDataPath, "Importers Output");
                if (!Directory.Exists(logsFolderPath)) Directory.CreateDirectory(logsFolderPath);

                string outputFilePath = Path.Combine(logsFolderPath, OutputFileName);

                var outputBuilder = new StringBuilder();
                var errorBuilder = new StringBuilder();
                // A null Data value marks the end of a stream, so it is skipped rather than
                // appended as an empty line.
                convertionProcess.OutputDataReceived += (s, d) => { if (d.Data != null) outputBuilder.AppendLine(d.Data); };
                convertionProcess.ErrorDataReceived += (s, d) => { if (d.Data != null) errorBuilder.AppendLine(d.Data); };

                // This handler can run on a thread other than the caller's, so the running flag
                // may change between two polls at any time.
                convertionProcess.Exited += (obj, a) =>
                {
                    // Waits until the redirected streams have been read to the end.
                    convertionProcess.WaitForExit();
                    string logs = outputBuilder.ToString();
                    string errors = errorBuilder.ToString();
                    
                    Debug.Log(logs + "\n" + errors);

                    try
                    {
                        // The output replaces the previous run's log, and the error text is added
                        // after it in the same file.
                        File.WriteAllText(outputFilePath, logs);
                        File.AppendAllText(outputFilePath, errors);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to write conversion process output to file: " + e.Message);
                    }

                    m_IsCLConversionRunning = false;
                };
                
                // Set before Start so that a converter which exits at once still ends with the
                // flag false; if Start throws, the catch clears it.
                m_IsCLConversionRunning = true;
                convertionProcess.Start();
                // The asynchronous reads can only begin after Start, and the data events fire only
                // once they have begun.
                convertionProcess.BeginOutputReadLine();
                convertionProcess.BeginErrorReadLine();
            }
            catch (Exception e)
            {
                m_IsCLConversionRunning = false;
                Debug.LogError($"An error occurred while converting file: " + e.Message + "\nPath: " + m_FilePath);
            }
        }

        /// <summary>
        /// Returns the folder one level above Unity's data folder, with a trailing slash; in a
        /// Windows standalone build that is the folder holding the executable.
        /// </summary>
        protected string GetApplicationPath()
        {
            return Application.dataPath + "/../";
        }
    }
}
