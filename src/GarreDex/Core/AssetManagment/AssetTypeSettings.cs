using System;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Flag values can be combined with bitwise OR; every value is a single bit.
    /// </summary>
    [Flags]
    public enum AssetTypeSettings : ushort
    {
        /// <summary>
        /// Zero means no flag is set, so testing HasFlag(Nothing) is always true.
        /// </summary>
        Nothing                       = 0b00000000, // No placing settings
        NoSlot                        = 0b00000001, // Used to indicate that only one such object can exist in the scene at the time.(Default value) Use for Lightmaps, Cubemaps and Skybox.
        FixedSlot                     = 0b00000010, // Used to indicate that there exist one fixed point in the scene to place the asset on. Use for SwitchPopup, ContextPopup and contextual top bar.
        DynamicSlot                   = 0b00000100, // Used to indicate that the asset can be placed anywhere without a specific starting position. Has no specific Slot so is not compatible with NoPlacingSlot. Can us
        Placable                      = 0b00001000, // Used to indicate that the asset can add/change some aspect of object on which placed. Just some visual change at first.
        Appliable                     = 0b00010000, // Used to indicate that the asset can add/change some aspect of object on which applied.
        AppliableViaSpecialFeature    = 0b00100000, // Used to indicate that the asset can be set via something like a menu and is used in that way
        Slot                          = 0b01000000,
        HardwareSize                  = 0b10000000,
        BasicSettings                 = 0b100000000,
        ContainerAsset                = 0b1000000000,
    }
}
