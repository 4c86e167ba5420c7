/*
 * Declares the interfaces through which UI parts are reached: popups, asset browsing and
 * selection, menu pages, dropdown menus, inspector views and a progress screen. Several expose
 * container elements, such as the asset menu, library page, export buttons and button bar, where
 * other code can place its own controls. They also expose events such as OnRebuildUI and
 * OnMenuBuild that callers can subscribe to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using CaldaLia.Processes;

namespace GarreDex.Core.UI
{
    public interface IPopupSystem
    {
        string InvalidInputPopupTitleLocalizationKey { get; }

        void ShowOkPopup(string title, string text);

        void ShowOkPopupLocalized(string titleKey, string textKey);

        /// <summary>
        /// Takes only the name of the rejected value; the title key for such a popup is exposed by
        /// InvalidInputPopupTitleLocalizationKey.
        /// </summary>
        void ShowInvalidInputPopup(string valueName);

        void ShowErrorPopup(string text);

        void ShowErrorPopupLocalized(string key);

        /// <summary>
        /// Unlike the other Show methods, this one returns the popup's VisualElement and takes its
        /// buttons from the caller as an array.
        /// </summary>
        VisualElement ShowEmptyPopup(string title, GarreDex.UI.PopupButton[] buttons, string text = "", Action onClose = null);

        void ShowYesNoPopup(string title, string text, Action onYes, Action onNo);

        Button GetButton(string buttonName);
    }

    public interface ISubMenu
    {
        event Action<IUIMenuPage> OnMenuBuild;
    }

    public interface IUIAssetBrowser
    {
        void Setup(VisualElement parent);

        void ApplyFiltering();

        GarreDex.Core.AssetManagment.Asset GetAssetByVisualElement(VisualElement element);
    }

    public interface IUIAssetDataProvider
    {
        string GetNameLocalizationKeyForAssetType(GarreDex.Core.AssetManagment.AssetTypes assetType);

        Texture2D GetIconByAssetType(GarreDex.Core.AssetManagment.AssetTypes assetType);
    }

    public interface IUIAssetManagerController
    {
        VisualElement AssetMenuContainer { get; }

        VisualElement LibraryPageMenuContainer { get; }

        event Action OnRebuildUI;
    }

    public interface IUIAssetSelectionDropdownField
    {
        DropdownField DropdownField { get; }

        /// <summary>
        /// SetValue selects by position in the dropdown list, while SetValueWithoutNotify selects
        /// by asset Guid; GetIndex reads the position back.
        /// </summary>
        void SetValue(int index);

        void SetValueWithoutNotify(Guid selectedAssetId);

        void AddOnSelectedCallback(Action<GarreDex.Core.AssetManagment.Asset> onSelectedCallback);

        int GetIndex();
    }

    public interface IUICreateProjectScreenController
    {
        VisualElement ButtonBar { get; }
    }

    public interface IUIDropdownMenu
    {
        void AddSeparator(string subMenuPath = null);

        void AddMenuItem(string itemName, Action<DropdownMenuAction> action, bool isActive = true);

        void AddMenuItemsList(List<DropdownItem> menuItems);

        /// <summary>
        /// Existing entries are cleared first unless clearMenu is false; AddMenuItemsList has no
        /// such flag.
        /// </summary>
        void AddMenuItems(List<DropdownItem> menuItems, bool clearMenu = true);
    }

    public interface IUIExportPageController
    {
        event Action OnRebuildUI;

        VisualElement ExportButtonsContainer { get; }
    }

    public interface IUIInspectorController
    {
        void RegisterInspectorView(GarreDex.Core.Components.Inspectors.DataComponentInspectorViewBase inspectorView);

        void DisplayInspectorViewForCurrentlySelectedObject();
    }

    public interface IUIMenuPage
    {
        /// <summary>
        /// Items are keyed by name, which DeregisterMenuItem and OpenMenuItem also take;
        /// onOpenCloseItem receives a bool and the item's VisualElement.
        /// </summary>
        void RegisterMenuItem(string name, string buttonLabel, string tooltip, Action<bool, VisualElement> onOpenCloseItem = null);

        void RegisterMenuItemLocalized(string name, string buttonLabelKey, string tooltip, Action<bool, VisualElement> onOpenCloseItem = null);

        void DeregisterMenuItem(string name);

        /// <summary>
        /// Returns a bool, so callers can tell whether an item registered under that name was
        /// opened.
        /// </summary>
        bool OpenMenuItem(string name);
    }

    public interface IUIProgressScreen
    {
        void Show(Process process);
    }

    public interface IUIProjectsScreenController
    {
        List<DropdownItem> ProfileMenuItems { get; }
    }
}
