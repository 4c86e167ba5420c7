using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using GarreDex.Core.Settings;
using GarreDex.Core.UI;
using GarreDex.UI;
using static GarreDex.UI.IUISelection;

namespace GarreDex.Core.Plugins.UI
{
    /// <summary>
    /// Contract through which plugins build UI with the editor's own styling, so every overload
    /// takes the parent the new element is added to and returns the created element for further
    /// setup.
    /// </summary>
    public interface IUIElementFactory
    {
        /// <summary>
        /// Creates a empty <see cref="VisualElement"/> that serves as a horizontal spacer.
        /// </summary>
        /// <param name="width">determines the width of the spacer</param>
        /// <returns><see cref="VisualElement"/></returns>
        VisualElement CreateSpaceHorizontal(VisualElement parent, float width = 0);

        /// <summary>
        /// Creates a empty <see cref="VisualElement"/> that serves as a vertical spacer.
        /// </summary>
        /// <param name="height">determines the height of the spacer</param>
        /// <returns><see cref="VisualElement"/></returns>
        VisualElement CreateSpaceVertical(VisualElement parent, float height = 0);

        /// <summary>
        /// Creates a horizontal seperator line.
        /// </summary>
        /// <param name="parent">Parent of the created seperator</param>
        /// <returns><see cref="VisualElement"/></returns>
        VisualElement CreateSeperatorHorizontal(VisualElement parent);

        /// <summary>
        /// Creates a vertical seperator line.
        /// </summary>
        /// <param name="parent">Parent of the created seperator</param>
        /// <returns><see cref="VisualElement"/></returns>
        VisualElement CreateSeperatorVertical(VisualElement parent);

        /// <summary>
        /// Creates a UI window to be used for the CreateWindows functions in <see cref="UIPage"/>
        /// </summary>
        /// <param name="parent">Parent of window</param>
        /// <param name="styles">See <see cref="WindowStyles"/> for available window styles.</param>
        /// <param name="name">Name of the window which will be shown in the header.</param>
        /// <param name="isAnimated">If true, window gets animation on appearance.</param>
        /// <param name="onCloseAction">Will be called when window gets closed.</param>
        /// <returns></returns>
        IUIWindowElement CreateWindow(VisualElement parent, WindowStyles styles = WindowStyles.Default, string name = "", bool isAnimated = true, System.Action onCloseAction = null, Button helpButton = null);

        /// <summary>
        /// A window to display map locations.
        /// </summary>
        IUIWindowElement CreateLocationViewWindow(string name = "", Action onOpen = null, Action onClose = null, Button helpButton = null);

        /// <summary>
        /// Creates a container element for a window or a menu item. It is possible to use a background color
        /// via Unity's UItoolkit style-sheet functionallity. The elementFactory provides some predefined background and text
        /// colors including <see cref="ContainerStyles"/>.
        /// </summary>
        /// <param name="parent">Parent of container</param>
        /// <param name="styles">Container style. Values can not be combined</param>
        /// <param name="name">Name of container. If null, stayes empty</param>
        /// <param name="tooltip">Tooltip for mouse-over of the container. Optional.</param>
        /// <returns></returns>
        VisualElement CreateContainer(VisualElement parent, GarreDex.Core.UI.ContainerStyles styles = ContainerStyles.Default, string name = "", string tooltip = "");

        /// <summary>
        /// The scroll direction is a Unity ScrollViewMode, while the look comes from
        /// ScrollViewStyles, which is a flag set and can be combined.
        /// </summary>
        ScrollView CreateScrollView(VisualElement parent, ScrollViewMode scrollViewMode, ScrollViewStyles style = ScrollViewStyles.Default, string name = "", string tooltip = "");

        Label CreateLabel(VisualElement parent, string text, LabelStyles styles = LabelStyles.Default, string name = "", string tooltip = "");

        /// <summary>
        /// The Localized variants take a localization key instead of display text, so passing a
        /// literal sentence here shows whatever the lookup yields for it.
        /// </summary>
        Label CreateLabelLocalized(VisualElement parent, string labelKey, LabelStyles styles = LabelStyles.Default, string name = "", string tooltip = "");

        VisualElement CreateIcon(VisualElement parent, Texture2D icon, int width, int height, IconStyles styles = IconStyles.Default, string name = "", string tooltip = "");

        VisualElement CreateInfoBox(VisualElement parent, string text, InfoBoxStyles styles = InfoBoxStyles.Default, Texture2D icon = null, string name = "");

        VisualElement CreateInfoBoxLocalized(VisualElement parent, string textKey, InfoBoxStyles styles = InfoBoxStyles.Default, Texture2D icon = null, string name = "");

        /// <summary>
        /// The icon can come from a Texture2D or a Sprite; subCaption pairs with
        /// ButtonStyles.IconCaptionSubCaption, and all other parameters are optional.
        /// </summary>
        Button CreateButton(VisualElement parent, string labelText, ButtonStyles styles = ButtonStyles.Default, string name = "", string tooltip = "",
            Texture2D iconTexture = null, Sprite iconSprite = null, string subCaption = "");

        Button CreateButtonLocalized(VisualElement parent, string labelKey, ButtonStyles styles = ButtonStyles.Default, string name = "", string tooltip = "",
            Texture2D iconTexture = null, Sprite iconSprite = null, string subCaption = "");

        /// <summary>
        /// When useAsSuburl is true the url is treated as a sub url rather than a full address.
        /// </summary>
        Button CreateHelpButton(VisualElement parent, string url, HelpButtonStyles style = HelpButtonStyles.Default, string name = "", bool useAsSuburl = true);

        /// <summary>
        /// Creates a Toggle UI element.
        /// </summary>
        /// <param name="parent">the parent visual element</param>
        /// <param name="labelText">the text of the clabel</param>
        /// <param name="startValue">the start value of the toggle</param>
        /// <param name="styles">the style of the toggle</param>
        /// <param name="name">the name of the element</param>
        /// <param name="tooltip">the tooltip</param>
        /// <returns>the created toggle</returns>
        Toggle CreateToggle(VisualElement parent, string labelText, bool startValue, ToggleStyles styles = ToggleStyles.Default, string name = "", string tooltip = "");

        /// <summary>
        /// Creates a Toggle UI element with localization support.
        /// </summary>
        /// <param name="parent">the parent visual element</param>
        /// <param name="labelKey">the localization key for the label</param>
        /// <param name="startValue">the start value of the toggle</param>
        /// <param name="styles">the style of the toggle</param>
        /// <param name="name">the name of the element</param>
        /// <param name="tooltip">the tooltip</param>
        /// <returns>the created toggle</returns>
        Toggle CreateToggleLocalized(VisualElement parent, string labelKey, bool startValue, ToggleStyles styles = ToggleStyles.Default, string name = "", string tooltip = "");

        /// <summary>
        /// The TextFieldStyles flags such as NotEmpty, Email, Password and FolderName are combined
        /// with the visual flags in the same value.
        /// </summary>
        TextField CreateTextField(VisualElement parent, string labelText, TextFieldStyles styles = TextFieldStyles.Default, string name = "", string tooltip = "");

        TextField CreateTextFieldLocalized(VisualElement parent, string labelKey, TextFieldStyles styles = TextFieldStyles.Default, string name = "", string tooltip = "");

        /// <summary>
        /// Unlike most factory methods, the styles argument comes last here, so positional calls
        /// must give name and tooltip first.
        /// </summary>
        IntegerField CreateIntegerField(VisualElement parent, string labelText, string name = "", string tooltip = "", TextFieldStyles styles = TextFieldStyles.Default);

        IntegerField CreateIntegerFieldLocalized(VisualElement parent, string labelKey, string name = "", string tooltip = "", TextFieldStyles styles = TextFieldStyles.Default);

        FloatField CreateFloatField(VisualElement parent, string labelText, string name = "", string tooltip = "", TextFieldStyles styles = TextFieldStyles.Default);

        FloatField CreateFloatFieldLocalized(VisualElement parent, string labelKey, string name = "", string tooltip = "", TextFieldStyles styles = TextFieldStyles.Default);

        /// <summary>
        /// The Inspector field variants take a start value and a callback with two values of the
        /// field type, one old and one new; it may be null.
        /// </summary>
        TextField CreateInspectorTextField(VisualElement parent, string labelText, string startValue, System.Action<string, string> valueChanged = null, string name = "", string tooltip = "");

        TextField CreateInspectorFieldLocalized(VisualElement parent, string labelKey, string startValue, System.Action<string, string> valueChanged = null, string name = "", string tooltip = "");

        /// <summary>
        /// The signalConnector argument is optional and may be null; the float, vector and color
        /// inspector fields accept it, but the integer and text fields do not.
        /// </summary>
        FloatField CreateInspectorFloatField(VisualElement parent, string labelText, float startValue, System.Action<float, float> valueChanged = null, string unit = "", string name = "", string tooltip = "", GarreDex.Signals.SignalConnector signalConnector = null);

        FloatField CreateInspectorFloatFieldLocalized(VisualElement parent, string labelKey, float startValue, System.Action<float, float> valueChanged = null, string unit = "", string name = "", string tooltip = "", GarreDex.Signals.SignalConnector signalConnector = null);

        IntegerField CreateInspectorIntegerField(VisualElement parent, string labelText, int startValue, System.Action<int, int> valueChanged = null, string unit = "", string name = "", string tooltip = "");

        IntegerField CreateInspectorIntegerFieldLocalized(VisualElement parent, string labelKey, int startValue, System.Action<int, int> valueChanged = null, string unit = "", string name = "", string tooltip = "");

        Vector2Field CreateInspectorVector2Field(VisualElement parent, string labelText, Vector2 startValue, System.Action<Vector2, Vector2> valueChanged = null, string unit = "", string name = "", string tooltip = "", GarreDex.Signals.SignalConnector signalConnector = null);

        Vector2Field CreateInspectorVector2FieldLocalized(VisualElement parent, string labelKey, Vector2 startValue, System.Action<Vector2, Vector2> valueChanged = null, string unit = "", string name = "", string tooltip = "", GarreDex.Signals.SignalConnector signalConnector = null);

        Vector3Field CreateInspectorVector3Field(VisualElement parent, string labelText, Vector3 startValue, System.Action<Vector3, Vector3> valueChanged = null, string unit = "", string name = "", string tooltip = "", GarreDex.Signals.SignalConnector signalConnector = null);

        Vector3Field CreateInspectorVector3FieldLocalized(VisualElement parent, string labelKey, Vector3 startValue, System.Action<Vector3, Vector3> valueChanged = null, string unit = "", string name = "", string tooltip = "", GarreDex.Signals.SignalConnector signalConnector = null);

        /// <summary>
        /// startIndex selects the initial entry in entries; labelWidth of -1 is the default, and
        /// only this overload takes it.
        /// </summary>
        DropdownField CreateDropdownField(VisualElement parent, string labelText, List<string> entries, int startIndex,
            DropdownStyles styles = DropdownStyles.Default, LabelStyles labelStyles = LabelStyles.Default, string name = "", string tooltip = "", int labelWidth = -1);

        /// <summary>
        /// This overload has no labelWidth parameter, so the label keeps the width it gets by
        /// default.
        /// </summary>
        DropdownField CreateDropdownFieldLocalized(VisualElement parent, string labelKey, List<string> entries, int startIndex,
            DropdownStyles styles = DropdownStyles.Default, LabelStyles labelStyles = LabelStyles.Default, string name = "", string tooltip = "");

        DropdownField CreateInspectorDropdownField(VisualElement parent, string labelText, List<string> entries, int startIndex, string name = "", string tooltip = "");

        /// <summary>
        /// This overload returns the editor's own IUIDropdownField wrapper rather than a
        /// DropdownField; isDropup opens the list upwards, and document may be null.
        /// </summary>
        IUIDropdownField CreateDropdownField(VisualElement parent, Action selectedCallback = null, DropdownStyles styles = DropdownStyles.Default, bool isDropup = false, UIDocument document = null);

        /// <summary>
        /// selectedAssetId defaults to an empty Guid; with createNoneEntry the list gets an extra
        /// entry labelled noneEntryLabel.
        /// </summary>
        IUIAssetSelectionDropdownField CreateAssetSelectionDropdownField(VisualElement parent, AssetManagment.AssetTypes assetType, string label, Guid selectedAssetId = default, Action<AssetManagment.Asset> onSelectedCallback = null, bool createNoneEntry = false, string noneEntryLabel = "",
            LabelStyles labelStyles = LabelStyles.LabelFancy, DropdownStyles dropdownStyles = DropdownStyles.Fancy);

        IUIAssetSelectionDropdownField CreateInspectorAssetSelectionDropdownField(VisualElement parent, AssetManagment.AssetTypes assetType, string label, Guid selectedAssetId = default, Action<AssetManagment.Asset> onSelectedCallback = null, bool createNoneEntry = false, string noneEntryLabel = "");

        /// <summary>
        /// filterDataType and objectTypes restrict the offered objects and may be null;
        /// includeExposedChildren also lists exposed child objects.
        /// </summary>
        IUIObjectSelectionDropdownField CreateObjectSelectionDropdownField(VisualElement parent, string label, Guid selectedObjectId = default, Type filterDataType = null, Action<Components.ObjectIdentifierData> onSelectedCallback = null, bool createNoneEntry = false, string noneEntryLabel = "", bool includeExposedChildren = false,
            LabelStyles labelStyles = LabelStyles.LabelFancy, DropdownStyles dropDownStyles = DropdownStyles.Fancy, Components.VisualObjectTypes[] objectTypes = null);

        IUIObjectSelectionDropdownField CreateInspectorObjectSelectionDropdownField(VisualElement parent, string label, Guid selectedObjectId = default, Type filterDataType = null, Action<Components.ObjectIdentifierData> onSelectedCallback = null, bool createNoneEntry = false, string noneEntryLabel = "", bool includeExposedChildren = false, Components.VisualObjectTypes[] objectTypes = null);

        IUIContextMenu CreateContextMenu(VisualElement root);

        /// <summary>
        /// labels and widths are passed as separate arrays; labelTooltips is optional.
        /// </summary>
        IUITable CreateTable(VisualElement parent, string[] labels, int[] widths, TableStyles style = TableStyles.Default, TableLabelStyles labelStyle = TableLabelStyles.Default, TableEntryStyles entryStyle = TableEntryStyles.Default, string name = "", IUITable.Selectability selectability = IUITable.Selectability.None, string[] labelTooltips = null);

        /// <summary>
        /// T is the type of the dragged item; addFileToTableFunc builds the row for an item dropped
        /// into a given table, which must be one of allTables.
        /// </summary>
        GarreDex.Core.UI.IUITableDragAndDropManipulator CreateTableDragAndDropManipulator<T>(IReferenceProvider referenceProvider, VisualElement visualTarget, VisualElement parent, List<IUITable> allTables, IUITable draggedFromTable, Func<T, IUITable, VisualElement> addFileToTableFunc) where T : class;


        /// <summary>
        /// Create a selection UI element.
        /// </summary>
        /// <param name="parent">parent of the selection</param>
        /// <param name="scrollViewMode">scroll direction of the menu</param>
        /// <param name="scrollViewStyle">style which is used for selectionEntries</param>
        /// <param name="name">name of the selection</param>
        /// <returns>the selection element</returns>
        IUISelection CreateSelection(VisualElement parent, ScrollViewMode scrollViewMode = ScrollViewMode.Vertical, ScrollViewStyles scrollViewStyle = ScrollViewStyles.Default, string name = "");

        /// <summary>
        /// With isMultiSelection false, tabs behave as a single choice.
        /// </summary>
        IUISelection CreateTabSelection(VisualElement parent, bool isMultiSelection = false, string name = "");

        IUISelection CreateInspectorTabSelection(VisualElement parent, bool isMultiSelection = false, string name = "", GarreDex.Signals.SignalConnector signalConnector = null);

        /// <summary>
        /// If a selectionGroup is given, the entry joins it; selfDeselectionEnabled controls
        /// whether clicking a selected entry deselects it.
        /// </summary>
        IUISelectionEntry CreateSelectionEntry(VisualElement parent, Texture2D texture, bool isSelected, ButtonStyles styles = ButtonStyles.Default, string name = "", string selectedLabelText = "", IUISelectionGroup selectionGroup = null, bool selfDeselectionEnabled = true, string subCaption = "");

        /// <summary>
        /// Creates a new <see cref="IUISelectionGroup"/> where only one selection can be active/selected.
        /// </summary>
        /// <param name="isSelectionRequired">Determines if selection can be deactivated by self click</param>
        /// <returns>The <see cref="IUISelectionGroup"/></returns>
        IUISelectionGroup CreateSelectionGroup(bool isSelectionRequired = true);

        /// <summary>
        /// The chosen path is stored in settingsSystem under parameterKey, so the key must be
        /// stable across sessions.
        /// </summary>
        VisualElement CreateSetApplicationPathGUI(VisualElement parent, string label, string buttonLabel, ISettingsSystem settingsSystem, string parameterKey, TextFieldStyles textFieldStyles = TextFieldStyles.Default, string name = "");

        /// <summary>
        /// The created text field is handed back through the out parameter, while the return value
        /// is the surrounding element.
        /// </summary>
        VisualElement CreateSetPathGUI(VisualElement parent, string label, string extentionLabel, string[] extentions, out TextField textField, TextFieldStyles textFieldStyle = TextFieldStyles.Default, string name = "", string buttonLabel = "...");

        /// <summary>
        /// extentions lists the file extensions offered in the file panel, and extentionLabel names
        /// that group.
        /// </summary>
        IUIPathsElement CreateSetPathsGUI(VisualElement parent, string label, string extentionLabel, string[] extentions, bool multiplePaths = true, TextFieldStyles textFieldStyle = TextFieldStyles.Default, string name = "", string buttonLabel = "...");

        IUIPathsElement CreateSetFolderPathGUI(VisualElement parent, string label, TextFieldStyles textFieldStyle = TextFieldStyles.Default, string name = "", string buttonLabel = "...");

        /// <summary>
        /// Opens a file selection panel to the user and invokes a callback.
        /// </summary>
        /// <param name="title">Title of the panel window</param>
        /// <param name="openDirectory">Directory where the panel is initally opened</param>
        /// <param name="extentionLabel">Label of the allowed extentions</param>
        /// <param name="extentions">List of allowed extentions</param>
        /// <param name="multiselect">If true, the user can select multiple files</param>
        /// <param name="callback">Callback to invoke after user selected a file or cancelled the panel. If nothing was selected, callback will be called with empty/null array parameter.</param>
        void OpenFilePanelAsync(string title, string openDirectory, string extentionLabel, string[] extentions, bool multiselect, System.Action<string[]> callback);

        /// <summary>
        /// Like OpenFilePanelAsync, the callback runs after the panel closes and receives the
        /// chosen folders.
        /// </summary>
        void OpenFolderPanelAsync(string title, string openDirectory, bool multiselect, System.Action<string[]> callback);

        IUIMenuPage CreateMenuPage(VisualElement parent, string title);

        IUIMenuPage CreateMenuPageLocalized(VisualElement parent, string titleKey);

        IUISearchField CreateSearchField(VisualElement parent, string tooltip = "");

        /// <summary>
        /// When a colorField is given, the picker works with that field as well as invoking the
        /// callback.
        /// </summary>
        IUIColorPicker CreateColorPicker(VisualElement parent, IUIColorField colorField = null, System.Action<Color> callback = null);

        IUIColorField CreateColorField(VisualElement parent, Color color, System.Action<Color> callback = null, string label = "");

        IUIColorField CreateInspectorColorField(VisualElement parent, Color color, System.Action<Color> callback = null, string label = "", GarreDex.Signals.SignalConnector signalConnector = null);

        /// <summary>
        /// Unlike the Async panels, this one returns a single path string to its callback.
        /// </summary>
        void OpenFolderPathPanel(string title, string directory, System.Action<string> onPathSelected);

        /// <summary>
        /// Creates a Inspector Slider UI element.
        /// </summary>
        /// <param name="parent">the parent visual element</param>
        /// <param name="start">the starting value</param>
        /// <param name="end">the end value</param>
        /// <param name="showInputField">whether an input field is shown</param>
        /// <param name="unit">the integers unit</param>
        /// <returns>the generated slider</returns>
        Slider CreateInspectorSlider(VisualElement parent, float start, float end, bool showInputField = false, string unit = "", GarreDex.Signals.SignalConnector signalConnector = null);

        /// <summary>
        /// Creates a Inspector Vector3 Slider UI element.
        /// </summary>
        /// <param name="parent">the parent visual element</param>
        /// <param name="start">the starting value</param>
        /// <param name="end">the end value</param>
        /// <param name="showInputField">whether an input field is shown</param>
        /// <param name="unit">the integers unit</param>
        /// <param name="signalConnectors">the signal connectors for each vector component</param>
        /// <returns>the generated slider</returns>
        GarreDex.UI.IUIVector3Slider CreateInspectorVector3Slider(VisualElement parent, float start, float end, bool showInputField = false, string unit = "", GarreDex.Signals.SignalConnector[] signalConnectors = null);

        /// <summary>
        /// Here showInputField has no default value and must always be passed.
        /// </summary>
        Slider CreateSlider(VisualElement parent, string label, float start, float end, bool showInputField, SliderStyles styles = SliderStyles.Default, string unit = "");

        IUISignalConnector CreateSignalConnector(VisualElement parent, GarreDex.Signals.SignalConnector signalConnector);

        IUISignalConnector CreateInspectorSignalConnector(VisualElement parent, GarreDex.Signals.SignalConnector signalConnector, string label);

        IUITagSection CreateTagSection(VisualElement parent, HashSet<string> tags);

        IUITagSection CreateInspectorTagSection(VisualElement parent, HashSet<string> tags);

        IUITag CreateTag(VisualElement parent, string tag);

        IUICollapsibleContainer CreateCollapsibleContainer(VisualElement parent, string label, bool isOpen = false);

        IUICollapsibleContainer CreateCollapsibleContainerLocalized(VisualElement parent, string labelKey, bool isOpen = false);

        /// <summary>
        /// The toggle switch overloads have no optional parameters, so both label and switch styles
        /// must be given.
        /// </summary>
        IUIToggleSwitch CreateToggleSwitch(VisualElement parent, bool startValue, string label, string onText, string offText, LabelStyles labelStyles, ToggleSwitchStyles styles);

        IUIToggleSwitch CreateToggleSwitchLocalized(VisualElement parent, bool startValue, string labelKey, string onText, string offText, LabelStyles labelStyles, ToggleSwitchStyles styles);
    }
}
