// Stand-in for the spine-csharp runtime's skeleton data: Skeleton, SkeletonData, Animation, EventData, Event.
using System.Collections.Generic;

namespace Spine
{
    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; private set; }

        public float Time { get; private set; }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        public float Duration { get; private set; }
    }

    // The animations a skeleton knows, as the host describes them. An animation the description does not
    // name lasts DefaultDuration and has no events.
    public class SkeletonData
    {
        public const float DefaultDuration = 1f;

        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string animationName)
        {
            string key = animationName ?? string.Empty;
            Animation animation;
            // An unknown name creates and keeps an animation of DefaultDuration with no events, so
            // this stub never returns null, unlike spine-csharp, whose FindAnimation returns null
            // for a name it does not have.
            if (!animations.TryGetValue(key, out animation))
            {
                animation = new Animation(key, DefaultDuration);
                animations[key] = animation;
            }
            return animation;
        }

        internal void AddAnimation(string animationName, float duration)
        {
            animations[animationName ?? string.Empty] = new Animation(animationName, duration);
        }

        internal void AddEvent(string animationName, string eventName, float time)
        {
            Animation animation = FindAnimation(animationName);
            int i = 0;
            while (i < animation.events.Count && animation.events[i].Time <= time)
            {
                i++;
            }
            animation.events.Insert(i, new Event(time, new EventData(eventName)));
        }
    }

    public class Skeleton
    {
        public float R = 1f;
        public float G = 1f;
        public float B = 1f;
        public float A = 1f;

        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
    }
}
