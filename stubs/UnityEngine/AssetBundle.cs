// Stand-in for the Unity engine (UnityEngine.AssetBundle): not Unity's code, only the members this project calls. A plain bundle that holds no assets.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            int frame = Time.frameCount;
            var bundle = new AssetBundle();
            return new AssetBundleCreateRequest(() => Time.frameCount > frame) { assetBundle = bundle };
        }
        public Object LoadAsset(string name) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(System.Func<bool> ready) : base(ready, null) { }
        public AssetBundle assetBundle { get; internal set; }
    }
}
