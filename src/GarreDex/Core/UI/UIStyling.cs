/*
 * Defines the style flags that the element factory methods take to choose the look of buttons,
 * containers, dropdowns, labels, tables, text fields, toggles and windows. It also holds string
 * constants for window part names and transition names, and an icon lookup interface. Most enums
 * carry [Flags], so their values can be OR-ed together. HelpButtonStyles has no [Flags], even
 * though its values are powers of two. Some members are unions of other members, so setting one of
 * them sets several bits at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace GarreDex.Core.UI
{
    [Flags]
    public enum ButtonStyles
    {
        Default = 0,
        Text = 1,
        Primary = 2,
        Secondary = 4,
        Icon = 8,
        IconSolid = 16,
        Small = 32,
        Medium = 64,
        Large = 128,
        Minimized = 256,
        Confirm = 512,
        Warning = 1024,
        Error = 2048,
        MarginTop = 4096,
        MarginRight = 8192,
        MarginBottom = 16384,
        MarginLeft = 32768,
        /// <summary>
        /// 20480 is 4096 + 16384, that is MarginTop plus MarginBottom, so
        /// HasFlag(MarginTopAndBottom) holds only when both are set.
        /// </summary>
        MarginTopAndBottom = 20480,
        /// <summary>
        /// 40960 is 8192 + 32768, MarginRight plus MarginLeft.
        /// </summary>
        MarginLeftAndRight = 40960,
        MarginTopHalf = 65536,
        MarginRightHalf = 131072,
        MarginBottomHalf = 262144,
        MarginLeftHalf = 524288,
        /// <summary>
        /// 327680 is 65536 + 262144, the top and bottom half margins together.
        /// </summary>
        MarginTopAndBottomHalf = 327680,
        /// <summary>
        /// 655360 is 131072 + 524288, the right and left half margins together.
        /// </summary>
        MarginLeftAndRightHalf = 655360,
        Toolbar = 1048576,
        Menu = 2097152,
        IconAndLabel = 4194304,
        Banner = 8388608,
        BannerSquared = 16777216,
        BannerSelectionEntry = 33554432,
        IconCaptionSubCaption = 67108864,
        DontApplySizeStyle = 134217728,
        SmallMargin = 536870912,
        /// <summary>
        /// 1073741824 is 2^30, the highest positive bit an int-backed enum can hold, so a further
        /// flag would need the sign bit.
        /// </summary>
        IconNoTint = 1073741824
    }

    [Flags]
    public enum ContainerStyles
    {
        Default = 0,
        PaddingTop = 1,
        PaddingRight = 2,
        PaddingBottom = 4,
        PaddingLeft = 8,
        /// <summary>
        /// 15 is 1 + 2 + 4 + 8, all four padding sides; HasFlag(Padding) is true only when every
        /// side is set.
        /// </summary>
        Padding = 15,
        MarginTop = 16,
        MarginRight = 32,
        MarginBottom = 64,
        MarginLeft = 128,
        /// <summary>
        /// 240 is 16 + 32 + 64 + 128, all four margin sides.
        /// </summary>
        Margin = 240,
        BorderTop = 256,
        BorderRight = 512,
        BorderBottom = 1024,
        BorderLeft = 2048,
        /// <summary>
        /// 3840 is 256 + 512 + 1024 + 2048, all four border sides.
        /// </summary>
        Border = 3840,
        Centered = 4096,
        Horizontal = 8192,
        CenteredBothAxes = 16384
    }

    [Flags]
    public enum DropdownStyles
    {
        None = 0,
        /// <summary>
        /// Here Default is 1 rather than 0, so None means no style, and Default is a bit that
        /// combines with others, for example Default | Dropup = 5.
        /// </summary>
        Default = 1,
        Fancy = 2,
        Dropup = 4,
        NodeEditor = 8,
        NodeEditorCentered = 16,
        NodeEditorMargin = 32,
        Inspector = 64
    }

    public enum HelpButtonStyles
    {
        Default = 0,
        Flow = 1,
        Subpage = 2,
        Window = 4
    }

    [Flags]
    public enum IconStyles
    {
        Default = 0,
        Primary = 1,
        Secondary = 2,
        Confirm = 4,
        Warning = 8,
        Error = 16,
    }

    /// <summary>
    /// Icons are stored by name as Sprites through Add, then read back either as a Sprite or as a
    /// Texture2D; GetIconNames lists the stored names.
    /// </summary>
    public interface IIconProvider
    {
        void Add(string name, Sprite icon);

        Sprite GetIconSpriteByName(string name);

        Texture2D GetIconByName(string name);

        List<string> GetIconNames();
    }

    [Flags]
    public enum InfoBoxStyles
    {
        Default = 0,
        Info = 1,
        Primary = 2,
        /// <summary>
        /// Secondary is 4, a bit of its own, so HasFlag(Secondary) does not match Info or Primary.
        /// </summary>
        Secondary = 4,
        Confirm = 8,
        Warning = 16,
        Error = 32
    }

    [Flags]
    public enum LabelStyles
    {
        None = 0,
        Default = 1,
        WindowTitle = 2,
        SectionTitle = 4,
        Label = 8,
        LabelFancy = 32,
        MediumSizeText = 64,
        NodeEditor = 128
    }

    [Flags]
    public enum ScrollViewStyles
    { 
        None = 0,
        Default = 1,
        Framed = 2
    }

    [Flags]
    public enum SliderStyles
    {
        None = 0,
        Default = 1,
    }

    [Flags]
    public enum TableEntryStyles
    {
        None = 0,
        Default = 1,
        DraggableTable = 2,
        NoPadding = 4,
        NoCellMargin = 8,
    }

    [Flags]
    public enum TableLabelStyles
    {
        None = 0,
        Default = 1
    }

    [Flags]
    public enum TableStyles
    {
        None = 0,
        Default = 1,
        OnlyEntries = 2,
        HiddenScrollbars = 4,
    }

    [Flags]
    public enum TextFieldStyles
    {
        None = 0,
        /// <summary>
        /// As in the dropdown styles, Default is its own bit, so it combines with the others, for
        /// example Default | Password = 17.
        /// </summary>
        Default = 1,
        Fancy = 2,
        NotEmpty = 4,
        Email = 8,
        Password = 16,
        Inspector = 32,
        NoBorder = 64,
        NoMargin = 128,
        NodeEditor = 256,
        NodeEditorMargin = 512,
        FolderName = 1024,
        ListEntry = 2048
    }

    [Flags]
    public enum ToggleStyles
    {
        None = 0,
        Default = 1,
        Fancy = 2,
        Left = 3,
        NodeEditor = 4,
    }

    [Flags]
    public enum ToggleSwitchStyles
    {
        None = 0,
        Default = 1,
        NodeEditor = 2,
        NodeEditorMargin = 3,
        Inspector = 4,
    }

    /// <summary>
    /// Names of a window's header, title, content and footer parts, usable for name queries on the
    /// window's element tree.
    /// </summary>
    public static class UIWindowElementNames
    {
        public const string HEADER = "header";

        public const string TITLE = "title";

        public const string CONTENT = "content";

        public const string FOOTER = "footer";
    }

    public static class UIWindowTransitions
    {
        public const string TopSideTransition = "top-side-transition";

        public const string BottomSideTransition = "bottom-side-transition";

        public const string LeftSideTransition = "left-side-transition";

        public const string RightSideTransition = "right-side-transition";
    }

    [Flags]
    public enum WindowStyles
    {
        Default = 0, // centered
        Padding = 1, // outer padding
        Header = 2, // has header
        Footer = 4, // has footer
        NoContentContainer = 8, // container does not contain content, but contains header, content and footer. Use this if window should become bigger than window space.
        Horizontal = 16, // list content elements horizontal
        Compact = 32, // for save page dialog (smaller than typical dialog)
        HeaderPadding = 64, // adds an outer padding before the header
        FotterPadding = 128, // adds an outer padding after the footer
        DarkenedBlockingLayer = 512, // show inactive background layers darkened
        OnlyBlock = 1024 // only block input from other document but no style
    }
}
