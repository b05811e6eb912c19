// Stand-in for Unity Timeline (not Unity Timeline): exposed references, playable graphs with resolvers, script playables and tracks holding clips.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public struct PropertyName : IEquatable<PropertyName>
    {
        readonly string id;
        public PropertyName(string name) { id = name ?? ""; }
        public static implicit operator PropertyName(string name) => new PropertyName(name);
        public bool Equals(PropertyName other) => (id ?? "") == (other.id ?? "");
        public override bool Equals(object other) => other is PropertyName p && Equals(p);
        public override int GetHashCode() => (id ?? "").GetHashCode();
    }

    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool idValid);
                if (idValid) return value as T;
            }
            return defaultValue as T;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Plain construction through new(); Unity's CreateInstance needs no public parameterless
        /// constructor and also runs the new object's Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject { }

    public class PlayableBehaviour { }

    internal sealed class PlayableNode
    {
        internal int inputCount;
        internal PlayableBehaviour behaviour;
    }

    internal sealed class GraphData
    {
        internal IExposedPropertyTable resolver;
    }

    public struct Playable
    {
        internal readonly PlayableNode node;
        internal Playable(PlayableNode node) { this.node = node; }
        public int GetInputCount() => node == null ? 0 : node.inputCount;
    }

    public struct PlayableGraph
    {
        readonly GraphData data;
        PlayableGraph(GraphData data) { this.data = data; }
        public static PlayableGraph Create() => new PlayableGraph(new GraphData());
        public IExposedPropertyTable GetResolver() => data?.resolver;
        public void SetResolver(IExposedPropertyTable resolver) => Valid().resolver = resolver;
        internal GraphData Valid() => data ?? throw new InvalidOperationException("The PlayableGraph is invalid; make it with PlayableGraph.Create().");
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        readonly PlayableNode node;
        ScriptPlayable(PlayableNode node) { this.node = node; }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            graph.Valid();
            if (inputCount < 0) throw new ArgumentOutOfRangeException(nameof(inputCount));
            // The behaviour is only constructed; Unity also calls its OnPlayableCreate, a callback
            // the empty PlayableBehaviour here lacks.
            return new ScriptPlayable<T>(new PlayableNode { inputCount = inputCount, behaviour = new T() });
        }

        public void SetInputCount(int value)
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
            Node().inputCount = value;
        }
        public int GetInputCount() => node == null ? 0 : node.inputCount;
        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.node);
        PlayableNode Node() => node ?? throw new InvalidOperationException("The ScriptPlayable is invalid; make it with ScriptPlayable<T>.Create().");
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        public enum MediaType { Animation, Audio, Texture, Video, Script, Hybrid, Group }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        internal readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaTypeAttribute : Attribute
    {
        internal readonly TimelineAsset.MediaType mediaType;
        public TrackMediaTypeAttribute(TimelineAsset.MediaType mt) { mediaType = mt; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        internal readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        internal readonly Color color;
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    public class TimelineClip
    {
        public Object asset;
        public string displayName;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => clips.AsReadOnly();

        // Like Timeline, a track whose class names clip types (TrackClipType) accepts only those.
        public TimelineClip CreateClip<T>() where T : ScriptableObject, new()
        {
            var allowed = (TrackClipTypeAttribute[])Attribute.GetCustomAttributes(GetType(), typeof(TrackClipTypeAttribute), true);
            if (allowed.Length > 0 && !Array.Exists(allowed, a => a.inspectedType != null && a.inspectedType.IsAssignableFrom(typeof(T))))
                throw new InvalidOperationException("Clips of type " + typeof(T).Name + " are not permitted on tracks of type " + GetType().Name);
            var clip = new TimelineClip { asset = CreateInstance<T>(), displayName = typeof(T).Name };
            clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            graph.Valid();
            if (inputCount < 0) throw new ArgumentOutOfRangeException(nameof(inputCount));
            return new Playable(new PlayableNode { inputCount = inputCount });
        }
    }
}
