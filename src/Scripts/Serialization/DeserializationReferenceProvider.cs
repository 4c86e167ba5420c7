/*
 * A scene MonoBehaviour that fills IReferenceProvider for deserialization with only a few working
 * members: the asset importer, the hopper reference, the runtime scripting manager, the mouse
 * handler and the hopper parameters. Every other property is get-only with no initializer, so it
 * keeps its type's default, such as null, or zero for ReferenceResolution. The events are declared
 * but never raised in this class.
 */
using System;
using UnityEngine;
using Scripts.Interfaces.References;
using Systems.Core.Scripts.RuntimeScripting;
using GarreDex.Core;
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
using IAssetImporter = GarreDex.Core.AssetManagment.IAssetImporter;

namespace Scripts.Serialization
{
    public class DeserializationReferenceProvider : MonoBehaviour, IReferenceProvider
    {
        /// <summary>
        /// Assigned in the inspector. Awake reads an IHopperReference component from this object,
        /// so the field must be set before the scene starts.
        /// </summary>
        [SerializeField] private GameObject m_HopperReferenceGO = null;
        [SerializeField] private RuntimeScriptingManager m_RuntimeScriptingManager = null;
        
        private IHopperReference m_HopperReference = null;
        /// <summary>
        /// Created once per instance, so AssetImporter always returns the same importer.
        /// </summary>
        private IAssetImporter m_AssetImporter = new GarreDex.AssetManagment.AssetImport();

        /// <summary>
        /// Until Awake runs, HopperReference returns null.
        /// </summary>
        private void Awake()
        {
            m_HopperReference = m_HopperReferenceGO.GetComponent<IHopperReference>();
        }

        #region IReferenceProvider

        public event Action<IProject> OnProjectLoaded;
        public event Action<ILocation> OnLocationLoaded;
        public event Action<bool> OnApplicationFocusChanged;
        public LoadProcessHooks LoadProcessHooks { get; }
        public SaveProcessHooks SaveProcessHooks { get; }
        public ISettingsSystem BuilderSettings { get; }
        public ILocalizationSystem LocalizationSystem { get; }
        public IParameterSystem GlobalParameters { get; }
        public IPluginProvider PluginProvider { get; }
        public IAssetDatabase AssetDatabase { get; }
        public IAssetImporter AssetImporter => m_AssetImporter;
        public IProject Project { get; }
        public ILocation LoadedLocation { get; }
        public Transform HiddenVisualObjectsParent { get; }
        /// <summary>
        /// Resolved from HopperRoot on every access rather than cached, and the same holds for
        /// HopperParameters.
        /// </summary>
        public IMouseHandler MouseHandler => CaldaLia.HopperCore.HopperRoot.Get<IMouseHandler>();
        public IWorldEditor WorldEditor { get; }
        public ICommandMapper CommandMapper { get; }
        public IAiManager AiManager { get; }
        public IThumbnailCreator ThumbnailCreator { get; }
        public ILogicRunner LogicRunner { get; }
        public IHopperReference HopperReference => m_HopperReference;
        public System.Collections.Generic.Dictionary<string, string> HopperParameters
        {
            get
            {
                // Looks up the PortalManager through HopperRoot each time and returns its
                // PersistentParams.Params dictionary.
                return CaldaLia.HopperCore.HopperRoot.Get<CaldaLia.Managers.PortalManager>().PersistentParams.Params;
            }
        }
        public IPlacingManager PlacingManager { get; }
        public IRuntimeScriptingManager RuntimeScriptingManager
        {
            // Backed by the inspector-assigned field, so it is null when nothing was assigned.
            get { return m_RuntimeScriptingManager; }
        }
        public IScriptAssetRefresh ScriptAssetRefresh { get; }
        public IUIThemeLoader ThemeLoader { get; }
        public IUIElementFactory ElementFactory { get; }
        public IIconProvider IconProvider { get; }
        public IUIProgressScreen ProgressScreen { get; }
        public IUIAnimator UIAnimator { get; }
        public IPopupSystem PopupSystem { get; }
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
