namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Values are grouped in ranges, so new types belong in the range of their group.
    /// </summary>
    public enum AssetTypes: byte
    {
        Undefined = 0, //0-49 Reserved for 3D-Objects and Functional Objects
        Empty = 1, //Unity Empty GO

        Light = 2,
        TextObject = 3,
        TriggerZone = 4,
        SnapField = 5,
        Button = 6,
        Slider = 7,
        Knob = 8,
        
        ReflectionProbe = 9,
        
        Model3d = 10,
        Avatar = 11,
        Prototype = 12,
        UnityBundle = 13,
        Toggle = 14,
        AvatarBody = 15,
        AvatarMask = 16,
        AvatarAnimation = 17,
        AssetTemplateModel = 18,
        AssetContainer = 19,
        
        
        Image = 50, //50-79 reserved for File-Types
        Text = 51,
        Audio = 52,
        Video = 53,
        Script = 54,
        ImageSequence = 55,

        Material = 80, //80-119 Unity Assets (not stored in AssetBundle)
        ProceduralMaterial = 81,
        
        
        /// <summary>
        /// Texture sits in the 120-149 range, not with the file types.
        /// </summary>
        SkyBox =  120, //120-149 Additional Functionalities - All of these are Placeable and NoMeshRenderer, and contain a NoInteraction component
        Texture = 121,
    }
}
