/*
 * Single access point through which plugins and core code reach the builder's systems. It raises
 * events when a project or location loads and when application focus changes. It offers read-only
 * getters for settings, localization, parameters, plugins, assets, hopper, licensing, AI,
 * scripting and UI controllers. OnProjectLoaded and OnLocationLoaded carry the same IProject and
 * ILocation types that Project and LoadedLocation return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Interfaces.References;
using GarreDex.Core.AI;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Commands;
using GarreDex.Core.Hopper;
using GarreDex.Core.Licensing;
using GarreDex.Core.Localization;
using GarreDex.Core.Nodes;
using GarreDex.Core.Parameter;
using GarreDex.Core.RuntimeScripting;
using GarreDex.Core.Settings;
using GarreDex.Core.UI;
using GarreDex.UI;
using GarreDex.Editor;
using GarreDex.Core.Plugins.UI;
using UnityEngine.UIElements;
using GarreDex.Core.Plugins.Themes;
using CaldaLia.Processes;
using GarreDex.AssetLibrary;

namespace GarreDex.Core.Plugins
{
    public interface IReferenceProvider
    {
        // -----------------
        // Events
        // -----------------
        event Action<IProject> OnProjectLoaded;
        /// <summary>
        /// Carries the ILocation that LoadedLocation also exposes.
        /// </summary>
        event Action<ILocation> OnLocationLoaded;
        /// <summary>
        /// The bool argument carries the new focus state.
        /// </summary>
        event Action<bool> OnApplicationFocusChanged;

        // -----------------
        // Read only values
        // -----------------
        /// <summary>
        /// Hooks the plugins can use to modify the loading process of the location and the project.
        /// </summary>
        LoadProcessHooks LoadProcessHooks { get; }
        /// <summary>
        /// Hooks the plugins can use to modify the save process
        /// </summary>
        SaveProcessHooks SaveProcessHooks { get; }
        ISettingsSystem BuilderSettings { get; }
        ILocalizationSystem LocalizationSystem { get; }
        /// <summary>
        /// Key-based parameter system; GetEventHandle and the Read/Write methods operate on it.
        /// </summary>
        IParameterSystem GlobalParameters { get; }
        IPluginProvider PluginProvider { get; }
        IAssetDatabase AssetDatabase { get; }
        /// <summary>
        /// Fully qualified because inside GarreDex.Core.Plugins the bare name IAssetImporter
        /// resolves to the plugin importer contract, not this runtime importer.
        /// </summary>
        GarreDex.Core.AssetManagment.IAssetImporter AssetImporter { get; }
        IProject Project { get; }
        ILocation LoadedLocation { get; }
        Transform HiddenVisualObjectsParent { get; }
        IMouseHandler MouseHandler { get; }
        IWorldEditor WorldEditor { get; }
        ICommandMapper CommandMapper { get; }
        IHopperReference HopperReference { get; }
        /// <summary>
        /// Plain string-to-string map with no typed access, unlike GlobalParameters.
        /// </summary>
        Dictionary<string, string> HopperParameters { get; }
        IPlacingManager PlacingManager { get; }
        ILicenseManager LicenseManager { get; }
        /// <summary>
        /// Typed as ILibraryManager, not as the IProductLibrary plugin contract declared in this
        /// namespace.
        /// </summary>
        ILibraryManager ProductLibrary { get; }
        IObjectReinstantiator ObjectReinstantiator { get; }
        IAssetImportManager AssetImportManager { get; }
        /// <summary>
        /// Fully qualified to bind the Scripts.Interfaces.References type, since
        /// GarreDex.Core.RuntimeScripting is imported too.
        /// </summary>
        Scripts.Interfaces.References.IRuntimeScriptingManager RuntimeScriptingManager { get; }
        IScriptAssetRefresh ScriptAssetRefresh { get; }
        IAiManager AiManager { get; }
        IThumbnailCreator ThumbnailCreator { get; }
        ILogicRunner LogicRunner { get; }
        IUIThemeLoader ThemeLoader { get; }
        IUIElementFactory ElementFactory { get; }
        IIconProvider IconProvider { get; }
        IUIProgressScreen ProgressScreen { get; }
        IUIAnimator UIAnimator { get; }
        IPopupSystem PopupSystem { get; }
        IMenu MainMenu { get; }
        ISubMenu SettingsMenu { get; }
        ISubMenu ImportersMenu { get; }
        ISubMenu AiMenu { get; }
        ISubMenu WorldMenu { get; }
        /// <summary>
        /// Separate root elements for the start screens and the in-location HUD.
        /// </summary>
        VisualElement StartUIRoot { get; }
        VisualElement HUD_UIRoot { get; }
        Vector2Int ReferenceResolution { get; }
        IUIProjectsScreenController ProjectsScreenController { get; }
        IUILocationManagerController LocationManagerController { get; }
        IUICreateProjectScreenController CreateProjectScreenController { get; }
        IUIAssetManagerController AssetManagerController { get; }
        IUIExportPageController ExportPageController { get; }
        IUIInspectorController InspectorController { get; }
        IUIAssetDataProvider AssetDataProvider { get; }
        ICursorController CursorController { get; }
        ICameraController CameraController { get; }
        ILocationViewToolbar LocationViewToolbar { get; }
    }
}
