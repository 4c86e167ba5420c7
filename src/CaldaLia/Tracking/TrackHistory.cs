/*
 * Keeps a list of visited worlds, each a guid with its link; IsTracklistEmpty checks the list's
 * count each time it is read.
 */
using System;
using System.Collections.Generic;

namespace CaldaLia.Tracking
{
    /// <summary>
    /// The worlds visited, newest first.
    /// </summary>
    public class TrackHistory
    {
        public class TrackEntry
        {
            public Guid Guid;
            public string Link;
        }

        public List<TrackEntry> TrackList = new List<TrackEntry>();

        public bool IsTracklistEmpty => TrackList.Count == 0;
    }
}
