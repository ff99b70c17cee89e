/*
 * Keeps other transforms moving with this one. Each attached transform's world offset and relative
 * rotation are captured when it is attached, and LateUpdate reapplies them whenever this object
 * moves. Unity's hasChanged flags decide which side moved. If only an attached transform moved,
 * its offsets are captured again instead, so it can be repositioned by hand. The component
 * switches itself off while nothing is attached, and attaching switches it back on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    /// <summary>
    /// Makes same actions on attached transform to be made on this object.
    /// </summary>
    [DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Actions/Object Attachment")]
    public class ObjectAttachment : MonoBehaviour
    {
        /// <summary>
        /// Holds one attached transform and its offsets. Because this is a struct, copies taken
        /// from the list must be written back after a change.
        /// </summary>
        private struct AttachmentInfo
        {
            public Transform attachedTransform;
            public Vector3 translationDelta;
            public Quaternion rotationDelta;

            /// <summary>
            /// A struct constructor must assign every field before it may call an instance method,
            /// hence the placeholder values. Clearing hasChanged stops the next LateUpdate from
            /// treating the attach itself as a move.
            /// </summary>
            public AttachmentInfo(Transform attachedTransform, Transform transform)
            {
                this.attachedTransform = attachedTransform;
                translationDelta = Vector3.zero;
                rotationDelta = Quaternion.identity;
                UpdateDeltas(transform);
                attachedTransform.hasChanged = false;
            }

            public void UpdateDeltas(Transform transform)
            {
                // The offset is in world space and is not rotated with this object, so turning
                // this object turns attached ones in place rather than swinging them around it.
                translationDelta = attachedTransform.position - transform.position;
                // Rotation that maps this object's rotation onto the attached one's. LateUpdate
                // applies it as transform.rotation * delta, and that product reproduces the attached
                // rotation relative to this object as captured here.
                rotationDelta = Quaternion.Inverse(transform.rotation) * attachedTransform.rotation;
            }
        }

        List<AttachmentInfo> attachments = new List<AttachmentInfo>(8);

        private void LateUpdate()
        {
            if (attachments.Count > 0)
            {
                // Example: this object at (0,0,0) and an attached one at (2,0,0) give delta
                // (2,0,0); moving this object to (1,0,0) puts the attached one at (3,0,0). If both
                // moved in the same frame, the attached one's own move is overwritten.
                if (transform.hasChanged)
                {
                    attachments.ForEach(t =>
                    {
                        t.attachedTransform.position = transform.position + t.translationDelta;
                        t.attachedTransform.rotation = transform.rotation * t.rotationDelta;
                        // Clearing the flag keeps this forced move from being read on a later
                        // frame as the attached object moving by itself.
                        t.attachedTransform.hasChanged = false;
                    });
                    transform.hasChanged = false;
                }
                else
                {
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        var attachment = attachments[i];
                        if (attachment.attachedTransform.hasChanged)
                        {
                            attachment.UpdateDeltas(transform);
                            attachment.attachedTransform.hasChanged = false;
                            // The list indexer returns a copy, so the updated struct has to be
                            // stored back.
                            attachments[i] = attachment;
                        }
                    }
                }
            }
            else
            {
                enabled = false;
            }
        }

        public void AttachObject(Transform attachedTransform)
        {
            // Attaching the same transform twice keeps the offsets captured the first time.
            if (!attachments.Exists(t => t.attachedTransform == attachedTransform))
            {
                attachments.Add(new AttachmentInfo(attachedTransform, transform));
            }
            enabled = true;
        }

        public void DetachObject(Transform attachedTransform)
        {
            // The detached transform stays where it is; it just stops following.
            attachments.RemoveAll(t => t.attachedTransform == attachedTransform);
            if (attachments.Count == 0)
                enabled = false;
        }
    }
}
