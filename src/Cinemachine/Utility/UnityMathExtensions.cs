using UnityEngine;

namespace Cinemachine.Utility
{
    /// <summary>Quaternion helpers, for cross-platform stability</summary>
    public static class UnityQuaternionExtensions
    {
        /// <summary>
        /// A slerp operation that preserves up-ness
        /// </summary>
        public static Quaternion SlerpWithReferenceUp(Quaternion qA, Quaternion qB, float t, Vector3 up)
        {
            // Project the rotations into the plane being used for up
            Vector3 q1 = qA * Vector3.forward;
            // Both forward vectors are flattened onto the plane normal to up, so the local frame
            // below can be built from qA's heading.
            Vector3 q2 = qB * Vector3.forward;
            Vector3 a = q1.ProjectOntoPlane(up);
            Vector3 b = q2.ProjectOntoPlane(up);

            // Degenerate cases
            if (a.AlmostZero() || b.AlmostZero())
                return Quaternion.Slerp(qA, qB, t);

            // Make a local frame around up
            Quaternion qLocal = Quaternion.LookRotation(a, up);
            // Expressing qA and qB relative to this frame makes euler y a yaw about up.
            Quaternion inv = Quaternion.Inverse(qLocal);
            Quaternion qALocal = inv * qA;
            Quaternion qBLocal = inv * qB;

            // Interpolate the three axes as euler angles
            Vector3 eA = qALocal.eulerAngles;
            Vector3 eB = qBLocal.eulerAngles;
            // LerpAngle takes the short way round, so 350 to 10 at t = 0.5 gives 0, not 180.
            Vector3 e = new Vector3(
                Mathf.LerpAngle(eA.x, eB.x, t),
                Mathf.LerpAngle(eA.y, eB.y, t),
                Mathf.LerpAngle(eA.z, eB.z, t));

            // This maps the blend back out of the up-aligned frame.
            return qLocal * Quaternion.Euler(e);
        }

        public static Quaternion Normalized(this Quaternion q)
        {
            // Vector4.normalized returns zero below its epsilon, so a near-zero quaternion comes
            // back as all zeros.
            Vector4 r = new Vector4(q.x, q.y, q.z, q.w).normalized;
            return new Quaternion(r.x, r.y, r.z, r.w);
        }

        /// <summary>
        /// Get the two-axis rotation needed to get from one orientation to another.  Two-axis
        /// rotations are rotations where one axes is constrained.  For example, a pan-tilt or
        /// an aim-and-roll.
        /// </summary>
        /// <param name="orient">The first orientation</param>
        /// <param name="lookAtDir">The second orientation, expressed as a lookAt direction 
        /// vector.  Need not be normalised.</param>
        /// <param name="worldUp">The up direction, in the same space as the orientations</param>
        public static Vector2 GetCameraRotationToTarget(
            this Quaternion orient, Vector3 lookAtDir, Vector3 worldUp)
        {
            // A zero direction defines no rotation, so the result is (0, 0).
            if (lookAtDir.AlmostZero())
                return Vector2.zero;
            // In orient's local space the current forward is Vector3.forward, so both angles are
            // relative to it.
            Quaternion toLocal = Quaternion.Inverse(orient);
            Vector3 up = toLocal * worldUp;
            lookAtDir = toLocal * lookAtDir;

            // Work out what the pan-tilt should be so that we are looking down the Z axis
            float pan = 0;
            Vector3 flatDir = lookAtDir.ProjectOntoPlane(up);
            if (!flatDir.AlmostZero())
            {
                Vector3 flatFront = Vector3.forward.ProjectOntoPlane(up);
                if (flatFront.AlmostZero())
                {
                    // We're looking down the up axis - special case
                    if (Vector3.Dot(flatFront, up) > 0)
                        flatFront = Vector3.down.ProjectOntoPlane(up);
                    else
                        flatFront = Vector3.up.ProjectOntoPlane(up);
                }
                // Pan is the signed angle about up from the flattened forward to the flattened
                // target.
                pan = flatFront.SignedAngle(flatDir, up);
            }

            Quaternion panRotation = Quaternion.AngleAxis(pan, up);
            // Tilt is measured after pan, about the panned right axis, so the two angles are
            // independent.
            float tilt = (panRotation * Vector3.forward).SignedAngle(
                lookAtDir, panRotation * Vector3.right);
            // x is tilt and y is pan, the order ApplyCameraRotation reads them.
            return new Vector2(tilt, pan);
        }

        /// <summary>
        /// Apply a camera rotation from gimbals to an initial orientation in world space
        /// </summary>
        /// <param name="orient">The initial orientation</param>
        /// <param name="rot">The gimbal axes rotations, see CinemachineOrbitalTransposer.Heading.</param>
        /// <param name="worldUp">The world up</param>
        /// <returns>The final orientation</returns>
        public static Quaternion ApplyCameraRotation(
            this Quaternion orient, Vector2 rot, Vector3 worldUp)
        {
            // rot.x multiplies on the right, turning about orient's own right axis. rot.y
            // multiplies on the left, turning about worldUp in world space.
            Quaternion tilt = Quaternion.AngleAxis(rot.x, Vector3.right);
            return Quaternion.AngleAxis(rot.y, worldUp) * orient * tilt;
        }
    }

    /// <summary>
    /// Rect extensions for inflating and deflating in either direction, versus the
    /// built-in Expand method which inflates only.
    /// </summary>
    public static class UnityRectExtensions
    {
        /// <summary>
        /// Return the Rect inflated by delta.x on each side (so a total increase in the Rect's
        /// width of 2*delta.x, and likewise for height.  If delta is negative,
        /// it will be deflated.
        /// </summary>
        /// <param name="r">The Rect to inflate</param>
        /// <param name="delta">The amount to inflate the Rect on each side</param>
        /// <returns>The inflated Rect</returns>
        public static Rect Inflated(this Rect r, Vector2 delta)
        {
            // Rect(0, 0, 10, 4) inflated by (1, -1) gives Rect(-1, 1, 12, 2).
            return new Rect(r.xMin - delta.x, r.yMin - delta.y,
                r.width + delta.x * 2, r.height + delta.y * 2);
        }
    }
}
