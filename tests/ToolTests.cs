/*
 * Exercises public helpers and small components on objects made through Play.Own, and loads the
 * scene only where its markers or speech bubble are needed. Make adds a named child with the given
 * components under a parent. Transforms, screen rects and physics helpers are checked against
 * numbers worked out by hand. The InputManager test also captures console output to see that
 * nothing is written.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Public calls: camera transition, world border, helpers, props, model import data, input
/// manager and the scrolling text.
/// </summary>
public class ToolTests
{
	/// <summary>
	/// Creates a named object with the given components and parents it without changing its local
	/// values.
	/// </summary>
	static GameObject Make(string name, Transform parent, params System.Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go;
	}

	[Fact]
	public void CameraTransitionGlidesToItsTargetAndFog()
	{
		CameraTransition transition = null;
		Transform target = null;
		Play.Own(() =>
		{
			transition = new GameObject("Camera", typeof(CameraTransition)).GetComponent<CameraTransition>();
			target = new GameObject("Target").transform;
			target.position = new Vector3(10, 0, 0);
			target.rotation = Quaternion.Euler(0, 90, 0);
		});
		RenderSettings.fogDensity = 0.1f;
		transition.m_TransformTarget = target;
		transition.m_Duration = 2;
		transition.m_FogTarget = 0.5f;
		// Halfway through two seconds, x is near 5 of 10, the heading near 45 of 90 degrees and
		// the fog near 0.3 between 0.1 and 0.5.
		Play.Do("wait 1");
		Assert.InRange(transition.transform.position.x, 4.7f, 5.1f);
		Assert.InRange(transition.transform.eulerAngles.y, 40, 50);
		Assert.InRange(RenderSettings.fogDensity, 0.28f, 0.32f);
		Assert.True(transition.IsInProgress());
		// After 2.1 seconds it sits exactly on the target with the target fog, and the transition
		// is over.
		Play.Do("wait 1.1");
		Assert.Equal(target.position, transition.transform.position);
		Assert.Equal(0.5f, RenderSettings.fogDensity);
		Assert.False(transition.IsInProgress());

		// A zero duration cuts to the target.
		target.position = new Vector3(0, 0, 10);
		// The target is set again to start a new transition.
		transition.m_TransformTarget = target;
		transition.m_Duration = 0;
		Play.Do("wait 0.1");
		Assert.Equal(target.position, transition.transform.position);
		Assert.False(transition.IsInProgress());
	}

	[Fact]
	public void WorldBorderTakesItsRadiiFromTheMarkersAndTheFlatPlayerDistance()
	{
		Play.Load();
		// The radii come from the scene's markers, 10 and 25.
		Assert.Equal(10, WorldBorder.ms_Instance.GetWorldRadiusMin());
		Assert.Equal(25, WorldBorder.ms_Instance.GetWorldRadiusMax());
		// At (9, 5, 12) the flat distance is √(81 + 144) = 15, and the height of 5 is ignored.
		GameManager.ms_Instance.m_Player.transform.position = new Vector3(9, 5, 12);
		Play.Do("wait 0.1");
		Assert.Equal(15, WorldBorder.ms_Instance.GetPlayerDistance());
	}

	[Fact]
	public void HelpersTransformFindPlaceAndReparent()
	{
		// Turned 90° about y around (1, 0, 0), the offset (1, 0, 0) becomes (0, 0, -1), which
		// gives (1, 0, -1).
		Assert.True(new Vector3(1, 0, -1) == MathHelpers.RotatePointAroundPivot(new Vector3(2, 0, 0), new Vector3(1, 0, 0), Quaternion.Euler(0, 90, 0)));
		// 190 wraps to -170, and -540 gives -180, so -180 itself is kept in the range.
		Assert.Equal((-170f, -180f), (MathHelpers.NormalizeAngle180(190), MathHelpers.NormalizeAngle180(-540)));

		Transform root = null, deep = null;
		RectTransform panel = null;
		Collider collider = null;
		Camera camera = null;
		Play.Own(() =>
		{
			root = new GameObject("Root", typeof(Rigidbody), typeof(GamePhysics)).transform;
			root.GetComponent<GamePhysics>().m_GravityCoeff = 2;
			deep = Make("Deep", Make("B", Make("A", root).transform).transform).transform;
			collider = deep.gameObject.AddComponent<SphereCollider>();
			Transform canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
			canvas.GetComponent<Canvas>().scaleFactor = 2;
			panel = (RectTransform)Make("Panel", canvas, typeof(RectTransform)).transform;
			panel.sizeDelta = new Vector2(100, 50);
			panel.position = new Vector3(0, 0, 10);
			camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		});
		// A gravity coefficient of 2 doubles the default -9.81 to -19.62.
		Assert.Equal(new Vector3(0, -19.62f, 0), Physics.gravity);
		// The root's rigidbody is found both from a collider two levels down and from the deepest
		// transform.
		Assert.Equal(root.GetComponent<Rigidbody>(), GamePhysics.GetRigidBody(collider));
		Assert.Equal(root.GetComponent<Rigidbody>(), deep.GetRootComponent<Rigidbody>());
		// FindInHierarchy searches below the root and includes the root only when asked; an empty
		// name finds nothing.
		Assert.Equal(deep, root.FindInHierarchy("Deep"));
		Assert.Null(root.FindInHierarchy("Root"));
		Assert.Equal(root, root.FindInHierarchy("Root", true));
		Assert.Null(root.FindInHierarchy(""));

		root.position = new Vector3(1, 0, 0);
		root.rotation = Quaternion.Euler(0, 90, 0);
		root.localScale = new Vector3(2, 2, 2);
		// Local (0, 0, 1) turned 90° about y is (1, 0, 0), and adding the position (1, 0, 0) gives
		// (2, 0, 0) with the scale of 2 ignored.
		Assert.True(new Vector3(2, 0, 0) == root.TransformPointUnscaled(new Vector3(0, 0, 1)));
		Assert.True(new Vector3(0, 0, 1) == root.InverseTransformPointUnscaled(new Vector3(2, 0, 0)));

		Rect rect = panel.GetScreenRect(camera);
		// The 100 by 50 panel measures 200 by 100 at the canvas scale factor of 2.
		Assert.Equal((860f, 490f, 200f, 100f), (rect.x, rect.y, rect.width, rect.height));
		panel.SetScreenPosition(new Vector3(300, 200, 0), camera);
		Assert.Equal(new Vector3(300, 200, 0), panel.position);

		Transform a = deep.parent.parent, target = new GameObject("Target").transform;
		target.position = new Vector3(5, 1, 5);
		target.rotation = Quaternion.Euler(0, 45, 0);
		deep.parent.localPosition = new Vector3(0, 0, 2);
		deep.parent.localRotation = Quaternion.Euler(0, 30, 0);
		// Moves A so that the child B, which is offset and turned 30° under it, lands on the
		// target at the target's 45° heading.
		TransformHelpers.AdjustParentTransform(deep.parent, target);
		Assert.True(target.position == deep.parent.position);
		Assert.Equal(45, deep.parent.eulerAngles.y, 2);
		// With its scale too: the child lands on the target at the target's scale.
		Transform scaled = Make("Scaled", new GameObject("Parent").transform).transform;
		scaled.parent.localScale = new Vector3(2, 2, 2);
		scaled.localPosition = new Vector3(1, 0, 0);
		target.localScale = new Vector3(3, 3, 3);
		TransformHelpers.AdjustParentTransform(scaled, target, true);
		Assert.True(target.position == scaled.position && target.lossyScale == scaled.lossyScale);
	}

	[Fact]
	public void PropsKickTorqueAnchorJointedPartsAndStripColliders()
	{
		Rigidbody spinner = null;
		Transform arm = null, hand = null, ragdoll = null;
		RemoveCollision remover = null;
		Play.Own(() =>
		{
			spinner = new GameObject("Spinner", typeof(Rigidbody), typeof(Rotate)).GetComponent<Rigidbody>();
			spinner.useGravity = false;
			spinner.transform.rotation = Quaternion.Euler(0, 90, 0);
			spinner.GetComponent<Rotate>().angularVelocity = new Vector3(0, 0, 2);
			ragdoll = new GameObject("Ragdoll").transform;
			arm = new GameObject("Arm", typeof(Rigidbody), typeof(SecondaryAnimationObject)).transform;
			arm.GetComponent<Rigidbody>().isKinematic = true;
			hand = Make("Hand", arm, typeof(Rigidbody), typeof(CharacterJoint)).transform;
			hand.GetComponent<CharacterJoint>().connectedBody = arm.GetComponent<Rigidbody>();
			arm.GetComponent<SecondaryAnimationObject>().m_Parts = new[] { hand };
			arm.GetComponent<SecondaryAnimationObject>().m_Parent = ragdoll;
			remover = new GameObject("Remover", typeof(BoxCollider), typeof(RemoveCollision)).GetComponent<RemoveCollision>();
			Make("Child", remover.transform, typeof(SphereCollider));
		});
		Play.Do("wait 0.1");
		// A local spin of (0, 0, 2) on a body turned 90° about y points along world +x.
		Assert.True(Vector3.right == spinner.angularVelocity.normalized);

		// The arm's body moves to a new empty anchor without children or the component, the hand
		// goes under the ragdoll, and the arm keeps no rigidbody.
		Rigidbody anchor = hand.GetComponent<CharacterJoint>().connectedBody;
		Assert.NotEqual(arm.gameObject, anchor.gameObject);
		Assert.Equal(0, anchor.transform.childCount);
		Assert.Null(anchor.GetComponent<SecondaryAnimationObject>());
		Assert.Equal(ragdoll, hand.parent);
		Assert.Null(arm.GetComponent<Rigidbody>());
		// Moved later, the arm carries the anchor to its new position.
		arm.position = new Vector3(1, 2, 3);
		Play.Do("wait 0.1");
		Assert.Equal(arm.position, anchor.transform.position);

		// Activating it strips both colliders, the child's included, and clears the flag again.
		Assert.Equal(2, remover.GetComponentsInChildren<Collider>().Length);
		remover.m_Activate = true;
		Play.Do("wait 0.1");
		Assert.Empty(remover.GetComponentsInChildren<Collider>());
		Assert.False(remover.m_Activate);
	}

	[Fact]
	public void ModelImportNodeGivesTheFirstOriginalNameOfARenamedTransform()
	{
		Host.Reset();
		var node = new GameObject("Model", typeof(ModelImportNode)).GetComponent<ModelImportNode>();
		node.m_RenamedTransforms = new[]
		{
			new ModelImportNode.RenameData { m_OriginalName = "Bone", m_ModifiedName = "Arm" },
			new ModelImportNode.RenameData { m_OriginalName = "Other", m_ModifiedName = "Arm" },
		};
		// With two entries for Arm the first wins, and a name with no entry is given back as it
		// is.
		Assert.Equal("Bone", node.GetTransformOriginalName("Arm"));
		Assert.Equal("Leg", node.GetTransformOriginalName("Leg"));
	}

	[Fact]
	public void InputManagerHandsOutControllersInOrderAndReleasedOnesFirst()
	{
		// Its frames run without error before any controller is asked for.
		var log = new System.IO.StringWriter();
		System.IO.TextWriter output = System.Console.Out;
		// Console output is captured while the manager starts and runs, and must stay empty.
		System.Console.SetOut(log);
		Play.Own(() => new GameObject("InputManager", typeof(InputManager)));
		System.Console.SetOut(output);
		Assert.Equal("", log.ToString());
		// Two controllers are available; the first one, released while the second is still free,
		// comes back before it.
		Assert.Equal(2, InputManager.GetNumAvailableControllers());
		var first = (StandardControllerInfo)InputManager.GetNextAvailableController();
		// Released while the second is still free, the first comes back before it.
		InputManager.ReleaseController(first);
		Assert.Same(first, InputManager.GetNextAvailableController());
		var second = (StandardControllerInfo)InputManager.GetNextAvailableController();
		// Action button 1 is enter on the first controller and e on the second, and a third
		// request gets null.
		Assert.Equal(("enter", "e"), (first.m_ActionButtons[1], second.m_ActionButtons[1]));
		Assert.Null(InputManager.GetNextAvailableController());

		Host.Reset();
		// On mobile only a single touch controller is offered.
		Host.Mobile = true;
		Assert.Equal(1, InputManager.GetNumAvailableControllers());
		Assert.IsType<TouchControllerInfo>(InputManager.GetNextAvailableController());
	}

	[Fact]
	public void ScrollingTextFillsVariablesKeepsOddBracesAndKeepsColourTagsWhole()
	{
		Play.Load();
		Play.Do("wait 0.1");
		// A copy of the scene's TextMeshPro bubble and a plain UI Text bubble built inactive are
		// driven through the same checks.
		GameObject pro = Object.Instantiate(Action.DialogLine.ms_DefaultSpeechBubble, Action.DialogLine.ms_DefaultSpeechBubble.transform.parent);
		pro.SetActive(true);
		GameObject plain = new GameObject("Plain", typeof(ContentSizeFitter), typeof(HorizontalLayoutGroup));
		plain.SetActive(false);
		Make("Text", Make("Frame", plain.transform, typeof(HorizontalLayoutGroup)).transform, typeof(Text), typeof(ScrollingText));
		plain.SetActive(true);
		foreach (GameObject bubble in new[] { pro, plain })
		{
			ScrollingText scrolling = bubble.GetComponentInChildren<ScrollingText>();
			Graphic graphic = scrolling.GetComponent<Graphic>();
			string Shown() => graphic is Text text ? text.text : ((TMP_Text)graphic).text;
			// Nested braces with a variable, an unmatched brace, and a colour tag running across a
			// line break.
			scrolling.SetText("{x {NUM_CATS}} {oops <color=#ff0000>red\nline</color>!");
			var seen = new List<string>();
			// Records every text shown while scrolling, for up to ten seconds, until the scroll
			// ends.
			Assert.True(Play.Until(() =>
			{
				if (scrolling.IsScrolling())
					seen.Add(Shown());
				return seen.Count > 0 && !scrolling.IsScrolling();
			}, 10));
			// NUM_CATS reads 2, the outer braces and the unmatched brace stay as written, and the
			// tag comes out whole.
			Assert.Equal("{x 2} {oops <color=#ff0000>red\nline</color>!", Shown());
			// Each partial step closes the open colour tag, and the braces are already filled
			// before the scroll reaches the tag.
			Assert.Contains("{x 2} {oops <color=#ff0000>r</color>", seen);
			Assert.Contains("{x 2} {oops <color=#ff0000>red\nli</color>", seen);
			Assert.Contains("{x 2} {o", seen);
		}
	}
}
