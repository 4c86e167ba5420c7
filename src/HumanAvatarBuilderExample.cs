/*
 * Builds a humanoid Avatar at startup from the GameObject's own transform hierarchy and assigns it
 * to the Animator on the same object. A static table maps Unity body bones to joint names, and
 * each BoneMapping takes its joint name from that table. GetHumanBones turns the mappings into
 * HumanBone entries, while GetSkeletonBones records each transform's current local pose. Start
 * passes both to AvatarBuilder.BuildHumanAvatar, so the joint names in the mappings must match
 * transform names in the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

public class HumanAvatarBuilderExample : MonoBehaviour
{
    /// <summary>
    /// Pairs a body bone with the transform name it binds to. It is serializable, so the public
    /// array below shows in the Inspector, and values stored on the component replace these
    /// defaults.
    /// </summary>
    [System.Serializable]
    public struct BoneMapping
    {
        public HumanBodyBones bone;
        public string nameInSkeleton;

        /// <summary>
        /// Looks the name up in the static table, so a bone the table lacks throws
        /// KeyNotFoundException.
        /// </summary>
        public BoneMapping(HumanBodyBones bone)
        {
            this.bone = bone;
            this.nameInSkeleton = m_MixamoNames[bone];
        }
    }

    /// <summary>
    /// Bone-to-joint-name table. It holds more bones than the defaults below request, including
    /// fingers and toes.
    /// </summary>
    private static Dictionary<HumanBodyBones, string> m_MixamoNames;

    /// <summary>
    /// Default set of 20 mappings: hips, legs, feet, spine, chest, upper chest, neck, head,
    /// shoulders, arms and hands. Fingers and toes are left out.
    /// </summary>
    public BoneMapping[] boneMappings = new[]
    {
        new BoneMapping(HumanBodyBones.Hips),
        new BoneMapping(HumanBodyBones.LeftUpperLeg),
        new BoneMapping(HumanBodyBones.RightUpperLeg),
        new BoneMapping(HumanBodyBones.LeftLowerLeg),
        new BoneMapping(HumanBodyBones.RightLowerLeg),
        new BoneMapping(HumanBodyBones.LeftFoot),
        new BoneMapping(HumanBodyBones.RightFoot),
        new BoneMapping(HumanBodyBones.Spine),
        new BoneMapping(HumanBodyBones.Chest),
        new BoneMapping(HumanBodyBones.Neck),
        new BoneMapping(HumanBodyBones.Head),
        new BoneMapping(HumanBodyBones.LeftShoulder),
        new BoneMapping(HumanBodyBones.RightShoulder),
        new BoneMapping(HumanBodyBones.LeftUpperArm),
        new BoneMapping(HumanBodyBones.RightUpperArm),
        new BoneMapping(HumanBodyBones.LeftLowerArm),
        new BoneMapping(HumanBodyBones.RightLowerArm),
        new BoneMapping(HumanBodyBones.LeftHand),
        new BoneMapping(HumanBodyBones.RightHand),
        new BoneMapping(HumanBodyBones.UpperChest),
    };

    /// <summary>
    /// Runs once before the first instance is made, so the table is filled when the field
    /// initializer above calls BoneMapping.
    /// </summary>
    static HumanAvatarBuilderExample()
    {
        m_MixamoNames = new Dictionary<HumanBodyBones, string>
        {
            { HumanBodyBones.Hips, "mixamorig:Hips" },
            { HumanBodyBones.Spine, "mixamorig:Spine" },
            { HumanBodyBones.Chest, "mixamorig:Spine1" },
            { HumanBodyBones.UpperChest, "mixamorig:Spine2" },
            { HumanBodyBones.Neck, "mixamorig:Neck" },
            { HumanBodyBones.Head, "mixamorig:Head" },
            { HumanBodyBones.LeftShoulder, "mixamorig:LeftShoulder" },
            { HumanBodyBones.LeftUpperArm, "mixamorig:LeftArm" },
            { HumanBodyBones.LeftLowerArm, "mixamorig:LeftForeArm" },
            { HumanBodyBones.LeftHand, "mixamorig:LeftHand" },
            { HumanBodyBones.LeftThumbProximal, "mixamorig:LeftHandThumb1" },
            { HumanBodyBones.LeftThumbIntermediate, "mixamorig:LeftHandThumb2" },
            { HumanBodyBones.LeftThumbDistal, "mixamorig:LeftHandThumb3" },
            { HumanBodyBones.LeftIndexProximal, "mixamorig:LeftHandIndex1" },
            { HumanBodyBones.LeftIndexIntermediate, "mixamorig:LeftHandIndex2" },
            { HumanBodyBones.LeftIndexDistal, "mixamorig:LeftHandIndex3" },
            { HumanBodyBones.LeftMiddleProximal, "mixamorig:LeftHandMiddle1" },
            { HumanBodyBones.LeftMiddleIntermediate, "mixamorig:LeftHandMiddle2" },
            { HumanBodyBones.LeftMiddleDistal, "mixamorig:LeftHandMiddle3" },
            { HumanBodyBones.LeftRingProximal, "mixamorig:LeftHandRing1" },
            { HumanBodyBones.LeftRingIntermediate, "mixamorig:LeftHandRing2" },
            { HumanBodyBones.LeftRingDistal, "mixamorig:LeftHandRing3" },
            { HumanBodyBones.LeftLittleProximal, "mixamorig:LeftHandPinky1" },
            { HumanBodyBones.LeftLittleIntermediate, "mixamorig:LeftHandPinky2" },
            { HumanBodyBones.LeftLittleDistal, "mixamorig:LeftHandPinky3" },
            { HumanBodyBones.RightShoulder, "mixamorig:RightShoulder" },
            { HumanBodyBones.RightUpperArm, "mixamorig:RightArm" },
            { HumanBodyBones.RightLowerArm, "mixamorig:RightForeArm" },
            { HumanBodyBones.RightHand, "mixamorig:RightHand" },
            { HumanBodyBones.RightThumbProximal, "mixamorig:RightHandThumb1" },
            { HumanBodyBones.RightThumbIntermediate, "mixamorig:RightHandThumb2" },
            { HumanBodyBones.RightThumbDistal, "mixamorig:RightHandThumb3" },
            { HumanBodyBones.RightIndexProximal, "mixamorig:RightHandIndex1" },
            { HumanBodyBones.RightIndexIntermediate, "mixamorig:RightHandIndex2" },
            { HumanBodyBones.RightIndexDistal, "mixamorig:RightHandIndex3" },
            { HumanBodyBones.RightMiddleProximal, "mixamorig:RightHandMiddle1" },
            { HumanBodyBones.RightMiddleIntermediate, "mixamorig:RightHandMiddle2" },
            { HumanBodyBones.RightMiddleDistal, "mixamorig:RightHandMiddle3" },
            { HumanBodyBones.RightRingProximal, "mixamorig:RightHandRing1" },
            { HumanBodyBones.RightRingIntermediate, "mixamorig:RightHandRing2" },
            { HumanBodyBones.RightRingDistal, "mixamorig:RightHandRing3" },
            { HumanBodyBones.RightLittleProximal, "mixamorig:RightHandPinky1" },
            { HumanBodyBones.RightLittleIntermediate, "mixamorig:RightHandPinky2" },
            { HumanBodyBones.RightLittleDistal, "mixamorig:RightHandPinky3" },
            { HumanBodyBones.LeftUpperLeg, "mixamorig:LeftUpLeg" },
            { HumanBodyBones.LeftLowerLeg, "mixamorig:LeftLeg" },
            { HumanBodyBones.LeftFoot, "mixamorig:LeftFoot" },
            { HumanBodyBones.LeftToes, "mixamorig:LeftToeBase" },
            { HumanBodyBones.RightUpperLeg, "mixamorig:RightUpLeg" },
            { HumanBodyBones.RightLowerLeg, "mixamorig:RightLeg" },
            { HumanBodyBones.RightFoot, "mixamorig:RightFoot" },
            { HumanBodyBones.RightToes, "mixamorig:RightToeBase" },
        };
    }

    public void OnFootstep()
    {
    }

    /// <summary>
    /// Builds one HumanBone per mapping, in array order. The human name is the enum name as text
    /// and the bone name is the joint name, so LeftUpperArm is paired with mixamorig:LeftArm. Each
    /// bone uses the default muscle limits.
    /// </summary>
    private HumanBone[] GetHumanBones()
    {
        List<HumanBone> humanBones = new List<HumanBone>();
        for (int i = 0; i < boneMappings.Length; i++)
        {
            var boneMapping = boneMappings[i];
            humanBones.Add(new HumanBone
            {
                humanName = boneMapping.bone.ToString(),
                boneName = boneMapping.nameInSkeleton,
                limit = new HumanLimit { useDefaultValues = true },
            });
        }
        return humanBones.ToArray();
    }

    /// <summary>
    /// Covers this transform and its active descendants, which is what GetComponentsInChildren
    /// returns by default. It stores each transform's current local position, rotation and scale,
    /// so the pose at call time becomes the avatar's reference pose.
    /// </summary>
    private SkeletonBone[] GetSkeletonBones()
    {
        Transform[] transforms = GetComponentsInChildren<Transform>();
        SkeletonBone[] skeletonBones = new SkeletonBone[transforms.Length];
        for (int i = 0; i < transforms.Length; i++)
        {
            Transform t = transforms[i];
            skeletonBones[i] = new SkeletonBone
            {
                name = t.name,
                position = t.localPosition,
                rotation = t.localRotation,
                scale = t.localScale,
            };
        }
        return skeletonBones;
    }

    void Start()
    {
        // Requires an Animator on this object; without one, the assignment at the end fails.
        var controller = GetComponent<Animator>();
        Avatar avatar = AvatarBuilder.BuildHumanAvatar(gameObject, new HumanDescription
        {
            human = GetHumanBones(),
            skeleton = GetSkeletonBones(),
        });
        // Names the avatar after the object; for example, an object named Guard gives
        // Guard_NPC_Avatar.
        avatar.name = gameObject.name + "_NPC_Avatar";
        controller.avatar = avatar;
    }
}
