// Stand-in for the Unity engine (UnityEngine.Scripting): not Unity's code, only the members this project calls.
namespace UnityEngine.Scripting
{
    public class PreserveAttribute : System.Attribute { }
}
