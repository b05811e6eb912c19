// Stand-in for Cinemachine (not Cinemachine): a virtual camera that keeps the main camera over its Follow target, timeline shot types and vector helpers.
using UnityEngine;
using UnityEngine.Playables;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public string Name => name;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform Follow;

        // Moves the main camera to Follow's x and y; the camera keeps its own z.
        void LateUpdate()
        {
            Camera cam = Camera.main;
            if (Follow == null || cam == null) return;
            Vector3 target = Follow.position;
            cam.transform.position = new Vector3(target.x, target.y, cam.transform.position.z);
        }
    }

    public class CinemachineBrain : MonoBehaviour { }
}

namespace Cinemachine.Timeline
{
    public sealed class CinemachineShot : PlayableAsset
    {
        public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;
    }

    public sealed class CinemachineMixer : PlayableBehaviour { }
}

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        // A vector counts as zero when its squared length is below this.
        const float Epsilon = 1e-4f;

        public static bool AlmostZero(this Vector3 v) => v.sqrMagnitude < Epsilon;

        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
        {
            float sqr = planeNormal.sqrMagnitude;
            if (sqr < Epsilon) return vector;
            return vector - planeNormal * (Vector3.Dot(vector, planeNormal) / sqr);
        }

        public static float SignedAngle(this Vector3 from, Vector3 to, Vector3 refNormal)
        {
            if (from.AlmostZero() || to.AlmostZero()) return 0f;
            float cos = Vector3.Dot(from, to) / Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            float angle = Mathf.Acos(Mathf.Clamp(cos, -1f, 1f)) * Mathf.Rad2Deg;
            return Vector3.Dot(Vector3.Cross(from, to), refNormal) < 0f ? -angle : angle;
        }
    }
}
