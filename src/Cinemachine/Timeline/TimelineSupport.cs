/*
 * Defines a Timeline track that binds to a CinemachineBrain and holds CinemachineShot clips. When
 * the graph is built, the track renames each clip after its resolved virtual camera and returns a
 * CinemachineMixer playable sized to the track's inputs.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

// Support for Unity Timeline
namespace Cinemachine.Timeline
{
    internal sealed class CinemachineShotPlayable : PlayableBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera;
    }

    [
    TrackClipType(typeof(CinemachineShot)),
    TrackMediaType(TimelineAsset.MediaType.Script),
    TrackBindingType(typeof(CinemachineBrain)),
    TrackColor(0.53f, 0f, 0.08f) // mars red
    ]
    [Serializable]
    public class CinemachineTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            // Name each shot clip after the virtual camera it resolves to
            foreach (var c in GetClips())
            {
                var shot = (CinemachineShot)c.asset;
                var vcam = shot.VirtualCamera.Resolve(graph.GetResolver());
                // A reference that does not resolve in this graph leaves the clip's current
                // display name unchanged.
                if (vcam != null)
                    c.displayName = vcam.Name;
            }
            var scriptPlayable = ScriptPlayable<CinemachineMixer>.Create(graph);
            scriptPlayable.SetInputCount(inputCount);
            return scriptPlayable;
        }
    }
}
