/*
 * Set comparisons over string tag sets, covering equality, containment and overlap. Each uses the
 * sets' own Contains and therefore their comparers.
 */
using System.Collections.Generic;

namespace GarreDex.Core.Misc
{
    public static class TagsUtility
    {
        public static bool IsEqual(HashSet<string> tags1, HashSet<string> tags2)
        {
            // Equal sizes plus every tag of tags1 being in tags2 means the sets are equal, since a
            // set holds no duplicates.
            if (tags1.Count != tags2.Count)
            {
                return false;
            }

            foreach (var tag in tags1)
            {
                if (tags2.Contains(tag) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsContainedIn(HashSet<string> containerTags, HashSet<string> tags)
        {
            // A smaller container cannot hold every tag; an empty tags set is contained in any
            // container.
            if (containerTags.Count < tags.Count)
            {
                return false;
            }

            foreach (var tag in tags)
            {
                if (containerTags.Contains(tag) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool HasOverlap(HashSet<string> tags1, HashSet<string> tags2)
        {
            // Stops at the first shared tag; an empty set on either side gives false.
            foreach (var tag in tags1)
            {
                if (tags2.Contains(tag))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
