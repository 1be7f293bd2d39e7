/*
 * Holds the project's audio tracks in insertion order and saves them to and loads them from a
 * Hashtable under one list key. Add, Remove and FromJson notify listeners through the public
 * UnityAction fields after the list has changed.
 */
using TelneMex.Models.AudioTrack;
using TelneMex.Utils.Text;
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace TelneMex.Audio
{
    [System.Serializable]
    public class AudioTracksData
    {
        /// <summary>
        /// Items exposes this list directly, so enumerating it while Add or Remove runs will fail.
        /// </summary>
        private readonly IList<AudioTrack> _item = new List<AudioTrack>();

        public IEnumerable<AudioTrack> Items
        {
            get { return _item; }
        }

        public int Count
        {
            get { return _item.Count; }
        }

        public AudioTrack this[int key]
        {
            get { return _item[key]; }
        }

        private const string _AUDIO_TRACK_DATA_LIST_KEY = "TracksList";

        public UnityAction<AudioTrack>      TrackWasAddedAction;
        public UnityAction<AudioTrack, int> TrackWasRemovedAction;

        /// <summary>
        /// The result maps "TracksList" to a list of each track's own ToJson output, in list order.
        /// </summary>
        public Hashtable ToJson()
        {
            var root = new Hashtable();

            var tracks = Items.Select(track => track.ToJson()).ToList();

            root.Add(_AUDIO_TRACK_DATA_LIST_KEY, tracks);

            return root;
        }

        /// <summary>
        /// Appends to the existing tracks without clearing them, and a root without the key changes
        /// nothing; each entry must be a Dictionary&lt;string, object&gt;, or the cast throws.
        /// </summary>
        public void FromJson(Hashtable root)
        {
            if (!root.Contains(_AUDIO_TRACK_DATA_LIST_KEY))
                return;

            var tracks = (List<object>) root[_AUDIO_TRACK_DATA_LIST_KEY];

            var maxEnd = 0f;

            foreach (var d in tracks)
            {
                var trackRoot = JsonUtils.FromDictionary((Dictionary<string, object>) d);

                var track = new AudioTrack(trackRoot);
                _item.Add(track);

                var end = track.Offset + track.Duration;
                if (end > maxEnd)
                    maxEnd = end;

                // The added event fires once per loaded track, in list order.
                if (TrackWasAddedAction != null)
                    TrackWasAddedAction(track);
            }
        }

        public void Add([NotNull] AudioTrack track)
        {
            _item.Add(track);

            if (TrackWasAddedAction != null)
                TrackWasAddedAction(track);
        }

        public void Remove([NotNull] AudioTrack track)
        {
            // A track not in the list gives index -1 and RemoveAt throws; duplicates are found by
            // IndexOf, so only the first match is removed.
            var index = _item.IndexOf(track);

            _item.RemoveAt(index);

            // Listeners receive the index the track had before removal, which is now held by the
            // next track.
            if (TrackWasRemovedAction != null)
                TrackWasRemovedAction(track, index);
        }
    }
}
