/*
 * Moves and turns the parent of a transform so that the child lands on the target's world pose,
 * while the child's own local position and rotation stay unchanged.
 */
using UnityEngine;

public class TransformHelpers
{
	// From https://answers.unity3d.com/questions/176236/change-parents-without-changing-child-world-positi.html
	static public void AdjustParentTransform(Transform selectedTransform, Transform targetTransform, bool useScale = false)
	{
		// A parent is required, because only the parent is moved.
		var selectedTransformParent = selectedTransform.parent;
		if (selectedTransformParent == null)
		{
			Debug.LogError("[AdjustParentTransform] Selected object has no parent.");
			return;
		}

		// Scaled first: the pivot below reads the parent's new scale.
		if (useScale)
		{
			// Example: a target world scale of 2 and a child local scale of 0.5 give the parent a
			// local scale of 4.
			var selectedLocalScale = selectedTransform.localScale;
			var targetScale = targetTransform.lossyScale;

			var targetLocalScale = new Vector3()
			{
				x = targetScale.x / selectedLocalScale.x,
				y = targetScale.y / selectedLocalScale.y,
				z = targetScale.z / selectedLocalScale.z,
			};
			selectedTransformParent.localScale = targetLocalScale;
		}

		// The parent's rotation is chosen so that parentRotation times childLocalRotation equals
		// the target rotation.
		var invLocalRot = Quaternion.Inverse(selectedTransform.localRotation);
		var targetRot = targetTransform.rotation * invLocalRot;

		// The child's offset, negated and scaled into world units, is turned into the target's
		// frame; mapping it through the target without scale gives the spot where the parent must
		// sit so that the child ends up on the target.
		var localWorldTranslation = -selectedTransform.localPosition;
		localWorldTranslation.Scale(selectedTransformParent.lossyScale);
		var rotatedLocalWorldTranslation = invLocalRot * localWorldTranslation;

		var pivot = targetTransform.TransformPointUnscaled(rotatedLocalWorldTranslation);

		selectedTransformParent.position = pivot;
		selectedTransformParent.rotation = targetRot;
	}
}
