// Stand-in for the Unity engine (humanoid avatar types): not Unity's code, only the members this project calls.
namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand, LeftToes, RightToes,
        LeftThumbProximal = 24, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal, RightThumbProximal, RightThumbIntermediate, RightThumbDistal,
        RightIndexProximal, RightIndexIntermediate, RightIndexDistal, RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal,
        RightRingProximal, RightRingIntermediate, RightRingDistal, RightLittleProximal, RightLittleIntermediate, RightLittleDistal, UpperChest
    }

    public struct HumanLimit { public bool useDefaultValues; }
    public struct HumanBone { public string humanName, boneName; public HumanLimit limit; }
    public struct SkeletonBone { public string name; public Vector3 position; public Quaternion rotation; public Vector3 scale; }
    public struct HumanDescription { public HumanBone[] human; public SkeletonBone[] skeleton; }
    public class Avatar : Object { }
    public static class AvatarBuilder
    {
        /// <summary>
        /// Ignores both arguments and returns an empty Avatar; Unity builds the humanoid bone
        /// mapping from the description's bones and skeleton.
        /// </summary>
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription) => new Avatar();
    }
}
