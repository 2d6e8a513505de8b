using UnityEngine;

/// This class demonstrates bending objects (head, torso, spine, ...) to make them look in a certain direction.
/// The approach is to rotate a transform about an axis perpendicular to both the object's default direction and its target direction, and then apply
/// extra twist to smoothly rotate upvector towards a reference direction. We use quaternions and spherical interpolation to do the math stuff.
/// Additionally, we might want to override/blend in an animation to direct flow of time (i.e. so a head in a walk clip stops wriggling about).
/// Note that the bending is done in LateTick(), after all animations have been evaluated.
///

public class HeadLookController : MonoBehaviour {
    /// A parent reference frame, but not a parent of origNode
    private Transform m_rootNode = null;
    /// List of bones to be affected
    [SerializeField]
    private BendingSegment[] m_segments = null;
    /// A target which the head is to look at.
    private Transform m_target = null;
    /// Direction of the head lookAt axis
    [SerializeField]
    private Vector3 m_headLookVector = Vector3.forward;
    /// HUp direction
    [SerializeField]
    private Vector3 m_headUpVector = Vector3.up;

    /// <summary>
    /// Sign of the blend direction: positive fades m_effect up toward 1, negative fades it down
    /// toward 0; zero leaves m_effect where it is.
    /// </summary>
    private float m_smoothDirection = 0f;
    /// Smooth enabling this bendy man (affects direction of lerp)
    [SerializeField]
    private float m_enableDisableSmooth = 2.2f;
    /// How much is this man involved outside of animation control
    private float m_effect = 1f;

    [System.Serializable]
    public class NonAffectedJoints {
        public Transform m_joint;
        public float m_effect;
    }

    [System.Serializable]
    public class BendingSegment {
        /// Segment's first bone
        public Transform m_firstTransform = null;
        /// Segment's last bone (for optimization at recalculation)
        public Transform m_lastTransform = null;

        /// How attractive is pointed direction to bones?
        public float m_bendingMultiplier = 0.6f;
        ///< Bones rotation threshold (angle from direction point to bone will be never more that this)
        public float m_maxAngleDifference = 30f;
        ///< Angle below which direction changes are ignored
        public float m_thresholdAngleDifference = 0.0f;
        /// Max possible angle of bending
        public float m_maxBendingAngle = 80f;
        /// How fast this transforms will react on changes in direction vector? 
        public float m_responsiveness = 5f;
        /// How much the original (bind) rotations of the joints override the animation, 0-1
        public float m_overrideAnimation;

        /// <summary>
        /// Smoothed horizontal and vertical bend angles in degrees, lerped toward the clamped
        /// target each LateTick.
        /// </summary>
        internal float m_angleH = 0f;
        internal float m_angleV = 0f;
        /// <summary>
        /// Number of bones from m_lastTransform up to m_firstTransform inclusive; every array and
        /// loop over the chain uses it.
        /// </summary>
        internal int m_chainLength;

        // ( bones' direction when binded, twisting )
        internal Vector3 m_dirUp = Vector3.zero;
        /// <summary>
        /// Look and up directions expressed in the space of m_firstTransform's parent, captured at
        /// Init.
        /// </summary>
        internal Vector3 m_referenceLookDir = Vector3.zero;
        internal Vector3 m_referenceUpDir = Vector3.zero;

        /// All bones start rotations
        internal Quaternion[] m_origRotations = null;
    }

    // Measures the angle between two vectors, but only in a given plane.
    private static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis) {
        // Project A and B onto the plane of roation
        dirA -= Vector3.Project(dirA, axis);
        // After projection both vectors lie in the plane normal to axis, so the angle is measured
        // in that plane only.
        dirB -= Vector3.Project(dirB, axis);
        float angle = Vector3.Angle(dirA, dirB);
        // Determine the sign of the rotation
        return angle * (Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -1 : 1);
    }

    /// Needs to be called before usage
    /// Stores initial directions of bones
    public virtual void Init() {
        // Without an explicit root the controller's own transform serves as the reference frame.
        if (m_rootNode == null) {
            m_rootNode = transform;
        }

        IsEnabled = true;

        // Every segment needs m_firstTransform with a parent; a root-level first bone throws on
        // .parent.rotation.
        foreach (BendingSegment segment in m_segments) {
            // Quaterion of parent's Transform rotation
            Quaternion parentRotationInv = Quaternion.Inverse(segment.m_firstTransform.parent.rotation);

            // (Reference - reference to this specific HeadLook controller - not animation context)

            // The reference direction is this twisted by parent's back rotation
            segment.m_referenceLookDir = parentRotationInv * m_rootNode.rotation * m_headLookVector.normalized;
            // The calculation of quaternion being twisted up
            segment.m_referenceUpDir = (parentRotationInv * m_rootNode.rotation) * m_headUpVector.normalized;
            // Bindings to calculation of direction of its first and last bones
            segment.m_angleH = 0.0f;
            segment.m_angleV = 0.0f;

            segment.m_dirUp = segment.m_referenceUpDir;

            // Walks upward from the last bone; if m_firstTransform is not an ancestor, the walk
            // stops at the hierarchy root and the chain covers everything up to it.
            segment.m_chainLength = 1;
            Transform t = segment.m_lastTransform;
            while (t != (segment.m_firstTransform) && t != t.root) {
                segment.m_chainLength++;
                t = t.parent;
            }

            // Index 0 holds the topmost bone, index m_chainLength-1 the last bone, so LateTick can
            // walk parents from the last bone downward.
            segment.m_origRotations = new Quaternion[segment.m_chainLength];
            t = segment.m_lastTransform;
            for (int i = (segment.m_chainLength - 1); i >= 0; i--) {
                segment.m_origRotations[i] = t.localRotation;
                t = t.parent;
            }
        }
    }

    /// This function is called each frame
    public virtual void Tick() {
        if (!IsEnabled) {
            return;
        }
        // Smooth intensity of how much the bendy man affects the joints
        if (m_smoothDirection > 0.0f && m_effect < 1.0f) {
            // Exponential approach: with smoothing 2.2 and a 0.016 s frame, m_effect 0.5 rises by
            // 0.5*2.2*0.016, about 0.018; the snap at 0.99 stops it crawling forever.
            m_effect += (1.0f - m_effect) * m_smoothDirection * Time.deltaTime;
            if (m_effect >= 0.99f) {
                m_effect = 1.0f;
            }
        } else if (m_smoothDirection < 0.0f && m_effect > 0.0f) {
            // Multiplying by m_effect itself makes the fade-out exponential toward 0, so the snap
            // at 0.01 is what ends it.
            m_effect += m_effect * m_smoothDirection * Time.deltaTime;
            if (m_effect <= 0.01f) {
                m_effect = 0.0f;
                // The target is dropped only once fully faded, so bones keep tracking it while
                // blending out.
                m_target = null;
            }
        }
    }

    /// Bending is done here after all animations have been evaluated.
    /// This is not physics stuff, therefore we don't need frame rate independence. 
    /// It's a frame rate dependent smoothing
    public void LateTick() {
        if (!IsEnabled) {
            return;
        }
        // A null target skips bending entirely, so the root-forward fallback below is never used
        // from here.
        if (m_target == null) {
            return;
        }

        foreach (BendingSegment segment in m_segments) {
            Transform t = segment.m_lastTransform;

            // If this man should override animations :
            if (segment.m_overrideAnimation != 0) {
                // The more is animation overriden - the more localRotation shall depend on 
                // the original rotation of the bones (rather than current animation frame)
                for (int i = (segment.m_chainLength - 1); i >= 0; i--) {
                    // Blends each bone back toward its Init pose before bending, scaled by the
                    // overall effect so a fading controller also releases the override.
                    t.localRotation = Quaternion.Slerp(t.localRotation, segment.m_origRotations[i], segment.m_overrideAnimation * m_effect);
                    t = t.parent;
                }
            }

            // Obtain quaternions
            Quaternion parentRotation = segment.m_firstTransform.parent.rotation;
            Quaternion parentRotationInv;

            parentRotationInv = Quaternion.Inverse(parentRotation);

            // Look at target or, if none set, the root's forward direction
            Vector3 currentLookDir = m_rootNode.forward;
            // If this man has target - look where the target is...
            if (m_target) {
                currentLookDir = (m_target.position - segment.m_lastTransform.position).normalized;
            }

            // Converts the world look direction into the parent's space, where the reference
            // directions were stored.
            Vector3 targetLookDir = parentRotationInv * currentLookDir;

            // Angles between first's look direction and target direction. (Is not Z bound)
            float headLookHDeltaAngle = AngleAroundAxis(segment.m_referenceLookDir, targetLookDir, segment.m_referenceUpDir);
            Vector3 headLookVCross = Vector3.Cross(segment.m_referenceUpDir, targetLookDir);
            Vector3 headLookVProj = targetLookDir - Vector3.Project(targetLookDir, segment.m_referenceUpDir);
            float headLookVDeltaAngle = AngleAroundAxis(headLookVProj, targetLookDir, headLookVCross);

            // Dead zone: with threshold 5 and delta 12, 7 degrees remain; deltas under 5 become 0.
            float tmpLookH = Mathf.Max(0.0f, Mathf.Abs(headLookHDeltaAngle) - segment.m_thresholdAngleDifference) * Mathf.Sign(headLookHDeltaAngle);
            float tmpLookV = Mathf.Max(0.0f, Mathf.Abs(headLookVDeltaAngle) - segment.m_thresholdAngleDifference) * Mathf.Sign(headLookVDeltaAngle);

            // Takes the larger of the scaled angle and the excess over m_maxAngleDifference, so
            // the bone never trails the target by more than that. E.g. delta 70, multiplier 0.6,
            // max 30: max(42, 40) = 42.
            headLookHDeltaAngle = (Mathf.Max(Mathf.Abs(tmpLookH) * Mathf.Abs(segment.m_bendingMultiplier), Mathf.Abs(headLookHDeltaAngle) - segment.m_maxAngleDifference) * Mathf.Sign(headLookHDeltaAngle)) * Mathf.Sign(segment.m_bendingMultiplier);
            headLookVDeltaAngle = (Mathf.Max(Mathf.Abs(tmpLookV) * Mathf.Abs(segment.m_bendingMultiplier), Mathf.Abs(headLookVDeltaAngle) - segment.m_maxAngleDifference) * Mathf.Sign(headLookVDeltaAngle)) * Mathf.Sign(segment.m_bendingMultiplier);

            // Hard limit on how far this segment can bend regardless of the above.
            headLookHDeltaAngle = Mathf.Clamp(headLookHDeltaAngle, -segment.m_maxBendingAngle, segment.m_maxBendingAngle);
            headLookVDeltaAngle = Mathf.Clamp(headLookVDeltaAngle, -segment.m_maxBendingAngle, segment.m_maxBendingAngle);

            Vector3 referenceLookVDir = Vector3.Cross(segment.m_referenceUpDir, segment.m_referenceLookDir);

            // Time-based smoothing toward the target angles; responsiveness 5 at 0.016 s closes
            // about 8% of the gap each frame.
            segment.m_angleH = Mathf.Lerp(segment.m_angleH, headLookHDeltaAngle, Time.deltaTime * segment.m_responsiveness);
            segment.m_angleV = Mathf.Lerp(segment.m_angleV, headLookVDeltaAngle, Time.deltaTime * segment.m_responsiveness);

            // Final forward direction
            Vector3 mixLookDir = Quaternion.AngleAxis(segment.m_angleH, segment.m_referenceUpDir) * Quaternion.AngleAxis(segment.m_angleV, referenceLookVDir) * segment.m_referenceLookDir;

            // Final up direction - do some twisting and orthonormalization thing
            Vector3 mixUp = segment.m_referenceUpDir;
            Vector3.OrthoNormalize(ref mixLookDir, ref mixUp);
            Vector3 mixLookDir2 = mixLookDir;
            // The up vector is smoothed separately at a fixed rate so twist lags the look
            // direction slightly.
            segment.m_dirUp = Vector3.Slerp(segment.m_dirUp, mixUp, Time.deltaTime * 5.0f);
            Vector3.OrthoNormalize(ref mixLookDir2, ref segment.m_dirUp);

            // Target world space rotation
            Quaternion targetWorldLookDir = parentRotation * Quaternion.LookRotation(mixLookDir2, segment.m_dirUp);

            // Ahh... finally we can see where these bones want to look
            Quaternion blendIKRotation = targetWorldLookDir * Quaternion.Inverse(parentRotation * Quaternion.LookRotation(segment.m_referenceLookDir, segment.m_referenceUpDir));

            // Twist and bend the bone chain
            // ( Multiply it by a quaternion which is identity at the beginning and full targetWorld at 1.0f ) 
            // ( with intensity passed as the last argument )
            blendIKRotation = Quaternion.Slerp(Quaternion.identity, blendIKRotation, m_effect / segment.m_chainLength);

            // From last to first
            t = segment.m_lastTransform;
            // Applied in world space from the last bone upward.
            for (int i = 0; i < segment.m_chainLength; i++) {
                t.rotation = blendIKRotation * t.rotation;
                t = t.parent;
            }
        }
    }

    /// Set new target direction
    public void SetTarget(Transform target) {
        // A null target starts the fade-out but keeps the old target until m_effect reaches 0.
        if (target == null) {
            // If target was null - disable this
            m_smoothDirection = -m_enableDisableSmooth;
        }
        else {
            // Otherwise - enable it and set its target target
            m_smoothDirection = m_enableDisableSmooth;
            m_target = target;
        }
    }

    public bool IsEnabled { get; set; }
}
