// Stand-in for the spine-csharp runtime's AnimationState and TrackEntry: entries play for their animation's
// duration, fire their timed events and Complete (each loop when looping); queued entries follow.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public float timeScale = 1f;

        internal bool loop;
        internal double trackTime;
        internal bool advanced;
        internal bool completed;
        internal double startAfter;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            this.loop = loop;
        }

        public Animation Animation { get; private set; }

        public event AnimationState.TrackEntryDelegate Complete;

        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnComplete()
        {
            if (Complete != null)
            {
                Complete(this);
            }
        }

        internal void OnEvent(Event e)
        {
            if (Event != null)
            {
                Event(this, e);
            }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        private const double Epsilon = 1e-5;

        private readonly SkeletonData data;
        private readonly List<TrackEntry> current = new List<TrackEntry>();
        private readonly List<List<TrackEntry>> queued = new List<List<TrackEntry>>();

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        /// <summary>
        /// Only Complete is offered in this stub; spine-csharp's AnimationState and TrackEntry also
        /// raise Start, Interrupt, End and Dispose, and AnimationState also raises Event.
        /// </summary>
        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Track(trackIndex);
            TrackEntry entry = new TrackEntry(data.FindAnimation(animationName), loop);
            // The old entry and its queued entries are simply dropped here, with no mixing and no
            // Interrupt or End events, unlike spine-csharp, which interrupts the current entry and
            // disposes the queue.
            current[trackIndex] = entry;
            queued[trackIndex].Clear();
            return entry;
        }

        // A delay of zero or less starts the entry when the one before it completes (its current loop for a
        // looping entry), plus the delay; a positive delay counts from the start of the entry before it.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            Track(trackIndex);
            TrackEntry entry = new TrackEntry(data.FindAnimation(animationName), loop);
            List<TrackEntry> queue = queued[trackIndex];
            TrackEntry last = queue.Count > 0 ? queue[queue.Count - 1] : current[trackIndex];
            if (last == null)
            {
                entry.trackTime = -Math.Max(0f, delay);
                current[trackIndex] = entry;
                return entry;
            }
            entry.startAfter = delay;
            if (delay <= 0f)
            {
                // No mix duration is taken off here, unlike spine-csharp, where a delay of zero or
                // less makes the mix end at the previous entry's completion rather than start
                // there.
                double duration = last.Animation.Duration;
                double end = duration;
                if (last.loop && duration > 0f)
                {
                    end = duration * (1 + Math.Floor(Math.Max(0.0, last.trackTime) / duration));
                }
                else if (last.trackTime > end)
                {
                    end = last.trackTime;
                }
                entry.startAfter += end;
            }
            queue.Add(entry);
            return entry;
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < current.Count ? current[trackIndex] : null;
        }

        internal void Update(float delta)
        {
            for (int i = 0; i < current.Count; i++)
            {
                TrackEntry entry = current[i];
                if (entry == null)
                {
                    continue;
                }
                Advance(i, entry, delta * entry.timeScale);
                if (current[i] == entry && queued[i].Count > 0 && entry.trackTime + Epsilon >= queued[i][0].startAfter)
                {
                    current[i] = queued[i][0];
                    queued[i].RemoveAt(0);
                }
            }
        }

        private void Track(int trackIndex)
        {
            while (current.Count <= trackIndex)
            {
                current.Add(null);
                queued.Add(new List<TrackEntry>());
            }
        }

        // Fires the events and completions the entry passes between its old and new track time (times within
        // Epsilon of the new one count as passed, so sums of frame times land on them). Stops as soon as a
        // handler replaces the entry.
        private void Advance(int trackIndex, TrackEntry entry, float delta)
        {
            double lo = entry.advanced ? entry.trackTime + Epsilon : double.NegativeInfinity;
            entry.trackTime += delta;
            entry.advanced = true;
            double hi = entry.trackTime + Epsilon;
            float duration = entry.Animation.Duration;
            List<Event> events = entry.Animation.events;
            if (!entry.loop || duration <= 0f)
            {
                if (entry.completed)
                {
                    return;
                }
                bool ends = hi >= duration;
                for (int e = 0; e < events.Count; e++)
                {
                    float time = events[e].Time;
                    if (time >= lo && (time < hi || (ends && time <= duration)))
                    {
                        entry.OnEvent(events[e]);
                        if (current[trackIndex] != entry)
                        {
                            return;
                        }
                    }
                }
                if (ends)
                {
                    entry.completed = !entry.loop;
                    Completed(trackIndex, entry);
                }
                return;
            }
            int first = double.IsNegativeInfinity(lo) ? 0 : Math.Max(0, (int)Math.Floor(lo / duration));
            int last = (int)Math.Floor(hi / duration);
            for (int cycle = first; cycle <= last; cycle++)
            {
                for (int e = 0; e < events.Count; e++)
                {
                    double time = (double)cycle * duration + events[e].Time;
                    if (time >= lo && time < hi)
                    {
                        entry.OnEvent(events[e]);
                        if (current[trackIndex] != entry)
                        {
                            return;
                        }
                    }
                }
                if (cycle < last && (double)(cycle + 1) * duration > lo)
                {
                    if (!Completed(trackIndex, entry))
                    {
                        return;
                    }
                }
            }
        }

        private bool Completed(int trackIndex, TrackEntry entry)
        {
            entry.OnComplete();
            if (current[trackIndex] != entry)
            {
                return false;
            }
            if (Complete != null)
            {
                Complete(entry);
            }
            return current[trackIndex] == entry;
        }
    }
}
