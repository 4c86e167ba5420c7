/*
 * Base class for plugins: a subclass declares what it offers through PluginFeatureFlags and may
 * override Name, Description and the setup process dependencies. The host injects a reference
 * provider and the library path, and the library folder is derived from that path. The protected
 * settings and parameter accessors read through the provider, so SetReferenceProvider must run
 * before they are used. CreateSetupProcess builds a setup process named after the plugin that logs
 * its result when it finishes; SetupProcess stays null until it runs.
 */
using System;
using System.IO;
using System.Reflection;
using CaldaLia.Processes;
using GarreDex.Core.Parameter;
using GarreDex.Core.Settings;

namespace GarreDex.Core.Plugins
{
    public abstract class PluginBase
    {
        /// <summary>
        /// Each member is a separate bit, so a plugin can combine several, e.g. Tool | Theme equals
        /// 8 + 16 = 24.
        /// </summary>
        [Flags]
        public enum PluginFeatureFlags : ulong
        {
            None                    = 0LU,
            Login                   = 1LU << 0,
            ValidateLicense         = 1LU << 1,
            Wizard                  = 1LU << 2,
            Tool                    = 1LU << 3,
            Theme                   = 1LU << 4,
            AssetsProvider          = 1LU << 5,
            Localization            = 1LU << 6,
            Publishing              = 1LU << 7,
            ProjectTemplateProvider = 1LU << 8,
            LocationTemplateProvider= 1LU << 9,
            AssetImporter           = 1LU << 10,
            ProductLibrary          = 1LU << 11,
        }

        public Assembly Assembly => Assembly.GetAssembly(GetType());
        public string LibraryPath => m_LibraryPath;
        public string LibraryFolder => m_LibraryFolder;
        public Process SetupProcess => m_SetupProcess;

        public virtual PluginFeatureFlags Features => PluginFeatureFlags.None;
        public virtual Type[] SetupProcessDependencies => null;

        /// <summary>
        /// True when any bit of flag is set in Features. With Features = Tool | Theme,
        /// CheckFeature(Tool | Login) is true because 24 &amp; 9 = 8, while None always gives
        /// false.
        /// </summary>
        public bool CheckFeature(PluginFeatureFlags flag) => (Features & flag) != 0;

        public virtual void CreateSetupProcess()
        {
            m_SetupProcess = new Process("Setup: "+Name(), (UnityEngine.Sprite)null);
            m_SetupProcess.onFinished += (s) => { UnityEngine.Debug.Log($"Finished plugin [{Name()}] setup with result: {s}");};
        }

        public virtual string Name()
        {
            return this.GetType().ToString();
        }

        public virtual string Description()
        {
            return "invalid plugin has no decription";
        }

        public void SetReferenceProvider(IReferenceProvider referenceProvider)
        {
            m_ReferenceProvider  = referenceProvider;
        }

        public void SetLibraryPath(string libraryPath)
        {
            m_LibraryPath        = libraryPath;
            m_LibraryFolder      = Path.GetDirectoryName(m_LibraryPath);
        }

        protected Process m_SetupProcess;
        protected IReferenceProvider ReferenceProvider => m_ReferenceProvider;
        protected ISettingsSystem BuilderSettings => m_ReferenceProvider.BuilderSettings;
        protected IParameterSystem GlobalParameters => m_ReferenceProvider.GlobalParameters;

        private IReferenceProvider m_ReferenceProvider;
        private string m_LibraryPath;
        private string m_LibraryFolder;
    }
}
