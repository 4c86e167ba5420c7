// Stand-in for the Unity engine (UnityEngine.Rendering enums): not Unity's code, only the members this project calls.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum ReflectionProbeMode { Baked, Realtime }
    public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
    public enum TextureDimension { Tex2D = 2 }
    public enum RenderQueue { Geometry = 2000, Transparent = 3000 }
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
