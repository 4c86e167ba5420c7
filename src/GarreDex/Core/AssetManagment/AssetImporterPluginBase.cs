using System.IO;
using UnityEngine.UIElements;
using GarreDex.Core.AssetManagment.Processes;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.UI;
using GarreDex.Core.UI;
using UIElementUtilities = GarreDex.Core.UI.UIElementUtilities;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Base class shared by all asset importer plugins
    /// </summary>
    public abstract class AssetImporterPluginBase : PluginBase, Plugins.IAssetImporter
    {
        //Localization keys
        private const string ASSET_TYPE_LABEL_KEY = "ASSET_IMPORTER_BASE_ASSET_TYPE_LABEL";
        private const string ASSET_TYPE_NAME_LABEL_KEY = "ASSET_IMPORTER_BASE_ASSET_TYPE_NAME_LABEL";
        private const string INTERNAL_TYPE_NAMES_LABEL_KEY = "ASSET_IMPORTER_BASE_INTERNAL_TYPE_NAMES_LABEL";
        private const string SUPPORTED_TYPE_NAMES_LABEL_KEY = "ASSET_IMPORTER_BASE_SUPPORTED_TYPE_NAMES_LABEL";
        private const string USE_EXPERIMENTAL_LABEL_KEY = "ASSET_IMPORTER_BASE_USE_EXPERIMENTAL_LABEL";
        private const string EXPERIMENTAL_TYPE_NAMES_LABEL_KEY = "ASSET_IMPORTER_BASE_EXPERIMENTAL_TYPE_NAMES_LABEL";
        private const string INFO_BOX_LABEL_KEY = "ASSET_IMPORTER_INFO_BOX_LABEL";
        private const string ON_LABEL_KEY = "ON_LABEL";
        private const string OFF_LABEL_KEY = "OFF_LABEL";
        private const string NONE_LABEL_KEY = "NONE_LABEL";

        /// <summary>
        /// The display name of the importer
        /// </summary>
        protected abstract string ImporterName { get; }

        /// <summary>
        /// The <see cref="AssetTypes"/> supported by an importer
        /// </summary>
        public abstract AssetTypes SupportedAssetType { get; }

        /// <summary>
        /// File endings to be supported by a plugin.
        /// </summary>
        public abstract string[] SupportedFileEndings { get; }

        /// <summary>
        /// Create an instance of the importer process.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="outputPath"></param>
        /// <returns></returns>
        public abstract AssetImportProcess CreateImportProcess(string filePath, string outputPath);

        /// <summary>
        /// Build a settings page within the importers root element.
        /// </summary>
        /// <param name="root"></param>
        protected abstract void BuildSettingsPage(VisualElement root);

        /// <summary>
        /// Marks this plugin as an asset importer so the host can find it by its feature flags.
        /// </summary>
        public override PluginFeatureFlags Features => PluginFeatureFlags.AssetImporter;

        /// <summary>
        /// Runs the base setup and registers the importer within the importers menu.
        /// </summary>
        public override void CreateSetupProcess()
        {
            // Base setup has to run first, since the menu registration below relies on
            // ReferenceProvider.
            base.CreateSetupProcess();

            //Modify the standard importers menu
            ReferenceProvider.ImportersMenu.OnMenuBuild += page =>
            {
                // The lambda runs on every menu rebuild, so the page is registered again each time
                // the importers menu is built.
                page.RegisterMenuItem(ImporterName, ImporterName, null, BuildSettingsPage);
            };
        }

        /// <summary>
        /// Override in derived classes to support file endings that are supported but are currently
        /// deemed experimental by the plugin.
        /// </summary>
        public virtual string[] ExperimentalFileEndings => null;

        /// <summary>
        /// A string that corresponds to the key by which we write if a user wants to use standard or
        /// experimental file endings and so on.
        /// </summary>
        public string UseExperimentalKey => $"{ImporterName}_USE_EXPERIMENTAL";

        /// <summary>
        /// Whether the user chose to use the experimental file endings.
        /// </summary>
        public bool UseExperimental => ReferenceProvider.BuilderSettings.ReadBool(UseExperimentalKey, false);


        /// <summary>
        /// Fill in the settings page that's displayed when a user selects a specific plugin within
        /// the importers menu.
        /// </summary>
        /// <param name="open"></param>
        /// <param name="root"></param>
        private void BuildSettingsPage(bool open, VisualElement root)
        {
            // The menu calls this both when the page opens and when it closes; only opening builds
            // content.
            if (!open)
                return;

            // Clearing first stops a reopened page from stacking a second copy of every element.
            root.Clear();

            var elementFactory = ReferenceProvider.ElementFactory;

            elementFactory.CreateLabel(root, ImporterName, LabelStyles.SectionTitle);

            //Header
            elementFactory.CreateLabelLocalized(root, ASSET_TYPE_LABEL_KEY, LabelStyles.LabelFancy);
            var container = elementFactory.CreateContainer(root, ContainerStyles.MarginTop | ContainerStyles.Horizontal);

            elementFactory.CreateIcon(container, ReferenceProvider.AssetDataProvider.GetIconByAssetType(SupportedAssetType), 125, 125);
            elementFactory.CreateSpaceHorizontal(container, 30f);
            var subcontainer = elementFactory.CreateContainer(container, ContainerStyles.Centered);

            //Supported asset type
            elementFactory.CreateLabelLocalized(subcontainer, ASSET_TYPE_NAME_LABEL_KEY, LabelStyles.LabelFancy);

            var assetTypeNameKey = ReferenceProvider.AssetDataProvider.GetNameLocalizationKeyForAssetType(SupportedAssetType);
            ReferenceProvider.ElementFactory.CreateLabelLocalized(subcontainer, assetTypeNameKey, LabelStyles.Default);

            //Supported internal file endings to generate the Asset type
            ReferenceProvider.ElementFactory.CreateLabelLocalized(subcontainer, INTERNAL_TYPE_NAMES_LABEL_KEY, LabelStyles.LabelFancy);

            // Shows the endings that need no outside conversion for the supported type; null and
            // empty both show the localized "none" text.
            var internalFileEndings = AssetTypeUtilities.GetInternalFileTypesByAssetType(SupportedAssetType);
            var internalFileEndingsText = GenerateSupportedFileTypesText(internalFileEndings);
            ReferenceProvider.ElementFactory.CreateLabel(subcontainer, internalFileEndingsText, LabelStyles.Default);

            //Supported file endings
            elementFactory.CreateSpaceVertical(root, 30f);
            ReferenceProvider.ElementFactory.CreateLabelLocalized(root, SUPPORTED_TYPE_NAMES_LABEL_KEY, LabelStyles.LabelFancy);
            ReferenceProvider.ElementFactory.CreateLabel(root, GenerateSupportedFileTypesText(SupportedFileEndings), LabelStyles.Default);

            //Experimental File endings, display a switch to use experimental and display the names of experimental file endings that would be supported.
            if (ExperimentalFileEndings?.Length > 0)
            {
                elementFactory.CreateSpaceVertical(root, 30f);

                ReferenceProvider.ElementFactory.CreateLabelLocalized(root, USE_EXPERIMENTAL_LABEL_KEY, LabelStyles.LabelFancy);
                // Starts with no tab selected; the stored setting is applied further down through
                // SelectNoNotify.
                var switchElement = ReferenceProvider.ElementFactory.CreateTabSelection(root, false);
                // Keeps the switch from collapsing when the page runs out of vertical space.
                switchElement.Root.style.flexShrink = 0f;

                var experimentalContainer = elementFactory.CreateContainer(root, ContainerStyles.Default);

                elementFactory.CreateLabelLocalized(experimentalContainer, EXPERIMENTAL_TYPE_NAMES_LABEL_KEY, LabelStyles.LabelFancy);
                elementFactory.CreateLabel(experimentalContainer, GenerateSupportedFileTypesText(ExperimentalFileEndings), LabelStyles.Default);

                var infoBox = elementFactory.CreateInfoBoxLocalized(experimentalContainer, INFO_BOX_LABEL_KEY, InfoBoxStyles.Warning);

                // ON is added first, so it takes tab index 0; the selection below depends on that
                // order.
                switchElement.Add(ReferenceProvider.LocalizationSystem.Localize(ON_LABEL_KEY), () =>
                {
                    ReferenceProvider.BuilderSettings.WriteBool(UseExperimentalKey, true);

                    experimentalContainer.enabledSelf = true;
                    infoBox.style.display = DisplayStyle.Flex;
                });

                // OFF is added second and takes tab index 1.
                switchElement.Add(ReferenceProvider.LocalizationSystem.Localize(OFF_LABEL_KEY), () =>
                {
                    ReferenceProvider.BuilderSettings.WriteBool(UseExperimentalKey, false);

                    experimentalContainer.enabledSelf = false;
                    infoBox.style.display = DisplayStyle.None;
                });

                // The tabs only exist after both Add calls, so their growth can only be turned off
                // here.
                for (int i = 0; i < switchElement.Root.childCount; i++)
                {
                    switchElement.Root[i].style.flexGrow = 0f;
                }

                // Reads the setting once so the tab, the enabled state and the warning box all
                // match. A missing key reads as false, which selects OFF.
                var useExperimental = UseExperimental;
                // No-notify keeps the ON/OFF callbacks from running, so opening the page never
                // writes the setting back.
                switchElement.SelectNoNotify(useExperimental ? 0 : 1);
                experimentalContainer.enabledSelf = useExperimental;
                infoBox.style.display = useExperimental ? DisplayStyle.Flex : DisplayStyle.None;
            }

            elementFactory.CreateSpaceVertical(root, 30f);

            // The derived importer adds its own settings below the shared part, in the same root.
            BuildSettingsPage(root);
        }

        /// <summary>
        /// Generates the file types string
        /// </summary>
        /// <param name="fileEndings"></param>
        /// <returns></returns>
        private string GenerateSupportedFileTypesText(string[] fileEndings)
        {
            // Null and empty arrays both give the localized "none" text instead of an empty label.
            if (fileEndings is null || fileEndings.Length == 0)
            {
                return ReferenceProvider.LocalizationSystem.Localize(NONE_LABEL_KEY);
            }

            // Joins with ", " and no trailing separator, e.g. {"mp3","wav"} gives "mp3, wav".
            var typesString = fileEndings[0];
            for (var i = 1; i < fileEndings.Length; i++)
            {
                typesString += $", {fileEndings[i]}";
            }

            return typesString;
        }
    }
}
