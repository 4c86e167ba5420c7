/*
 * Acts as the hub that other builder code asks for services. It holds the current project and its
 * asset database, and builds the runtime scripting manager and command system as components on its
 * own GameObject. It also forwards location loads from the static LocationManager. Project and
 * AssetDatabase stay null until OpenProject is called. The loaded location and the logic runner
 * are looked up on every read rather than stored.
 */
using System;
using UnityEngine;
using Scripts.Interfaces.References;
using Systems.Core.Scripts.RuntimeScripting;
using GarreDex.AssetManagment;
using GarreDex.Core.AI;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Commands;
using GarreDex.Core.Hopper;
using GarreDex.Core.Licensing;
using GarreDex.Core.Localization;
using GarreDex.Core.Nodes;
using GarreDex.Core.Parameter;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Themes;
using GarreDex.Core.Plugins.UI;
using GarreDex.Core.RuntimeScripting;
using GarreDex.Core.Settings;
using GarreDex.Core.UI;
using GarreDex.Editor;
using GarreDex.Nodes;
using IAssetImporter = GarreDex.Core.AssetManagment.IAssetImporter;

namespace GarreDex.Core
{
    /// <summary>
    /// The builder's reference provider, on the scene object named "ReferenceProvider". It makes
    /// the runtime scripting manager and the command system beside itself, the asset database when
    /// a project opens, and reports the location LocationManager holds. Members the location jobs
    /// don't use stay at their defaults.
    /// </summary>
    public class ReferenceProvider : MonoBehaviour, IReferenceProvider
    {
        /// <summary>
        /// Replaced by each OpenProject call; null until the first one.
        /// </summary>
        private IProject m_Project;
        private IAssetDatabase m_AssetDatabase;
        private RuntimeScriptingManager m_RuntimeScriptingManager;
        /// <summary>
        /// Made together with the component and independent of any project, so AssetImporter works
        /// before a project opens.
        /// </summary>
        private IAssetImporter m_AssetImporter = new AssetImport();

        private void Awake()
        {
            // Kept in a field so that RuntimeScriptingManager returns this instance without a
            // component lookup.
            m_RuntimeScriptingManager = gameObject.AddComponent<RuntimeScriptingManager>();
            // CommandSystem finds its reference provider with GetComponent on its own GameObject,
            // so both components must stay on this object.
            gameObject.AddComponent<CommandSystem>();
            // The lambda reads OnLocationLoaded only when a location arrives, so listeners that
            // subscribe after Awake still receive it; loads that happen before Awake are not
            // relayed.
            LocationManager.OnLocationLoaded += location => OnLocationLoaded?.Invoke(location);
        }

        /// <summary>
        /// Opens the project in the given folder and reads its assets.
        /// </summary>
        public void OpenProject(string projectPath)
        {
            // The project has to be set before the database is built, because the AssetDatabase
            // constructor reads Project.AssetPath through this provider.
            m_Project = new Project(projectPath);
            m_AssetDatabase = new AssetDatabase(this);
            // Raised last, so handlers already see the new project and its assets. Opening another
            // project replaces both and drops the previous database.
            OnProjectLoaded?.Invoke(m_Project);
        }

        #region IReferenceProvider

        public event Action<IProject> OnProjectLoaded;
        public event Action<ILocation> OnLocationLoaded;
        public event Action<bool> OnApplicationFocusChanged;
        /// <summary>
        /// Created once per provider; plugins fill its lists, and the same instance stays in place
        /// when the project changes.
        /// </summary>
        public LoadProcessHooks LoadProcessHooks { get; } = new LoadProcessHooks();
        public SaveProcessHooks SaveProcessHooks { get; } = new SaveProcessHooks();
        public ISettingsSystem BuilderSettings { get; }
        public ILocalizationSystem LocalizationSystem { get; }
        public IParameterSystem GlobalParameters { get; }
        public IPluginProvider PluginProvider { get; }
        public IAssetDatabase AssetDatabase => m_AssetDatabase;
        public IAssetImporter AssetImporter => m_AssetImporter;
        public IProject Project => m_Project;
        /// <summary>
        /// Read from LocationManager on every access, so it reports whatever location that manager
        /// currently holds.
        /// </summary>
        public ILocation LoadedLocation => LocationManager.CurrentLocation;
        public Transform HiddenVisualObjectsParent { get; }
        public IMouseHandler MouseHandler { get; }
        public IWorldEditor WorldEditor { get; }
        public ICommandMapper CommandMapper { get; }
        public IAiManager AiManager { get; }
        public IThumbnailCreator ThumbnailCreator { get; }
        /// <summary>
        /// The runner that LoadLogicFileProcess put in the scene, if any.
        /// </summary>
        public ILogicRunner LogicRunner => FindAnyObjectByType<LogicRunner>();
        public IHopperReference HopperReference { get; }
        public System.Collections.Generic.Dictionary<string, string> HopperParameters { get; }
        public IPlacingManager PlacingManager { get; }
        public IRuntimeScriptingManager RuntimeScriptingManager => m_RuntimeScriptingManager;
        public IScriptAssetRefresh ScriptAssetRefresh { get; }
        public IUIThemeLoader ThemeLoader { get; }
        public IUIElementFactory ElementFactory { get; }
        public IIconProvider IconProvider { get; }
        public IUIProgressScreen ProgressScreen { get; }
        public IUIAnimator UIAnimator { get; }
        /// <summary>
        /// Logs popups instead of drawing them, and throws NotSupportedException for the popup
        /// kinds it does not implement.
        /// </summary>
        public IPopupSystem PopupSystem { get; } = new PopupSystem();
        public IMenu MainMenu { get; }
        public ISubMenu SettingsMenu { get; }
        public ISubMenu WorldMenu { get; }
        public ISubMenu AiMenu { get; }
        public UnityEngine.UIElements.VisualElement StartUIRoot { get; }
        public UnityEngine.UIElements.VisualElement HUD_UIRoot { get; }
        public Vector2Int ReferenceResolution { get; }
        public IUIProjectsScreenController ProjectsScreenController { get; }
        public IUICreateProjectScreenController CreateProjectScreenController { get; }
        public IUIAssetManagerController AssetManagerController { get; }
        public IUIExportPageController ExportPageController { get; }
        public IUIInspectorController InspectorController { get; }
        public IUIAssetDataProvider AssetDataProvider { get; }
        public global::ICursorController CursorController { get; }
        public ICameraController CameraController { get; }
        public ILocationViewToolbar LocationViewToolbar { get; }
        public ILicenseManager LicenseManager { get; }
        public global::GarreDex.AssetLibrary.ILibraryManager ProductLibrary { get; }
        public IObjectReinstantiator ObjectReinstantiator { get; }
        public ISubMenu ImportersMenu { get; }
        public IAssetImportManager AssetImportManager { get; }
        public global::GarreDex.UI.IUILocationManagerController LocationManagerController { get; }

        #endregion
    }
}
