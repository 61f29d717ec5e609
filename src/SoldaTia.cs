/*
 * Static helpers shared across the game. Three mobile shaders are looked up lazily and cached.
 * Other helpers walk hierarchies to set layers, activation or a callback, and run frame- or
 * time-delayed callbacks through ManagedCoroutine. There are also helpers that map world points
 * onto the UI camera, rebind skinned meshes to another skeleton, make random rolls and vectors,
 * and tick UIHook, UIStretch and ScaleBetweenTransforms components under a parent. A set of easing
 * curves takes start b, change c and normalized time t. The shader getters and SetShader both go
 * through FindShaders, which fills only the cache fields that are still null.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public static partial class SoldaTia
{
	/// <summary>
	/// Stays null until FindShaders resolves it. Shader.Find gives null for an unknown name, so
	/// while it is null the getter retries the lookup on every access.
	/// </summary>
	private static Shader _unlit;
	public static Shader Shader_Unlit
	{
		get
		{
			if(_unlit == null)
				FindShaders();
			return _unlit;
		}
	}

	private static Shader _vertexLit_directional;
	public static Shader Shader_VertexLitDirectional
	{
		get
		{
			if(_vertexLit_directional == null)
				FindShaders();
			return _vertexLit_directional;
		}
	}

	private static Shader _transparent_alpha_blended;
	public static Shader Shader_TransparentAlphaBlended
	{
		get
		{
			if(_transparent_alpha_blended == null)
				FindShaders();
			return _transparent_alpha_blended;
		}
	}

	/// <summary>
	/// delayDelegate is what DoDelayed invokes; genericDelegate is applied to each node by
	/// DoRecursively.
	/// </summary>
	public delegate void delayDelegate();
	public delegate void genericDelegate(GameObject go);

	public enum EasingMode
	{
		None,
		EaseInOutQuad,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutCubic,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutQuart,
		EaseInQuart,
		EaseOutQuart,
		EaseInOutExpo,
		EaseInExpo,
		EaseOutExpo,
		EaseInOutBounce,
		EaseInBounce,
		EaseOutBounce,
		EaseInBack,
		EaseOutBack,
		EaseOutElastic
	}

	public struct MoveContainer
	{
		public Vector3 startPos;
		public Vector3 endPos;
		public GameObject obj;
	}

	public enum ShaderType
	{
		UNLIT,
		VERTEXLIT_DIRECTIONAL,
		TRANSPARENT_ALPHA_BLENDED
	}

	/// <summary>
	/// Animation layers, as the enemy classes set them by hand: attacks play on layer 3.
	/// </summary>
	public enum AnimationLayerStates
	{
		Attack = 3
	}

	/// <summary>
	/// Each lookup runs only while its field is null, so repeat calls are cheap once all three are
	/// found.
	/// </summary>
	public static void FindShaders()
	{
		if(_unlit == null)
			_unlit = Shader.Find("Mobile/Unlit (Supports Lightmap)");
		if(_vertexLit_directional == null)
			_vertexLit_directional = Shader.Find("Mobile/VertexLit (Only Directional Lights)");
		if(_transparent_alpha_blended == null)
			_transparent_alpha_blended = Shader.Find("Mobile/Particles/Alpha Blended");
	}

	public static void SetLayerRecursively(Transform obj, int aLayer)
	{
		obj.gameObject.layer = aLayer;
		// The parameterless GetComponentsInChildren skips descendants on inactive GameObjects, so
		// those keep their old layer. DoRecursively and SetActiveRecursively walk childCount
		// instead and do reach them.
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		for(int i = 0; i < children.Length; i++)
		{
		    children[i].gameObject.layer=aLayer;
		}
	}

	public static void SetLayerRecursively(GameObject obj, int aLayer)
	{
		obj.layer = aLayer;
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		for(int i = 0; i < children.Length; i++)
		{
		    children[i].gameObject.layer=aLayer;
		}
	}

	/// <summary>
	/// Multiplies the reciprocals of every ancestor's localScale, leaving out obj's own. Example: a
	/// parent at (2,2,2) under a grandparent at (0.5,1,4) gives (1, 0.5, 0.125).
	/// </summary>
	public static Vector3 GetParentScale(GameObject obj)
	{
		Vector3 scale = Vector3.one;
		Transform tform = null;
		if(obj.transform.parent)
		{
			tform = obj.transform.parent;
		}
		while(tform)
		{
			scale.x *= (1/tform.localScale.x);
			scale.y *= (1/tform.localScale.y);
			scale.z *= (1/tform.localScale.z);
			tform = tform.parent;
		}
		return scale;
	}

	/// <summary>
	/// Depth-first, with each parent handled before its children. A null delegate still walks the
	/// whole tree, doing nothing.
	/// </summary>
	public static void DoRecursively(GameObject go, genericDelegate methodToUse)
	{
		if(methodToUse != null)
			methodToUse(go);
		for(int i = 0; i < go.transform.childCount; i++)
			DoRecursively(go.transform.GetChild(i).gameObject, methodToUse);
	}


	/// <summary>
	/// An int argument picks this overload, so DoDelayed(f, 2) waits two frames. With frames of 0
	/// or less, no frame is yielded before the call.
	/// </summary>
	public static void DoDelayed(delayDelegate methodToUse, int frames)
	{
		ManagedCoroutine.Create(delayRoutine(methodToUse, frames));
	}

	private static IEnumerator delayRoutine(delayDelegate method, int frames)
	{
		int i = 0;
		while(i < frames)
		{
			yield return null;//yield for all necessary frames
			i++;
		}
		if(method != null)
			method();
	}

	/// <summary>
	/// A float argument picks this overload, so DoDelayed(f, 2f) waits two seconds. WaitForSeconds
	/// counts scaled time, so a zero timeScale stalls it.
	/// </summary>
	public static void DoDelayed(delayDelegate methodToUse, float seconds)
	{
		ManagedCoroutine.Create(delayRoutine(methodToUse, seconds));
	}

	private static IEnumerator delayRoutine(delayDelegate method, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if(method != null)
			method();
	}

	/// <summary>
	/// Without Constants.Instance the point comes back unchanged. Otherwise it is taken to the main
	/// camera's viewport. Each axis is passed through AI.FuzzyLogic.Defuzzify with that camera
	/// rect's width or height, then shifted by the rect's origin. The UI camera turns the result
	/// back into a world point.
	/// </summary>
	public static Vector3 WorldToInterfacePoint(Vector3 worldPos)
	{
		if(Constants.Instance)
		{
			worldPos = Constants.Instance.mainCam.WorldToViewportPoint(worldPos);
			worldPos.x = AI.FuzzyLogic.Defuzzify(worldPos.x, 0, Constants.Instance.mainCam.rect.width) + Constants.Instance.mainCam.rect.x;
			worldPos.y = AI.FuzzyLogic.Defuzzify(worldPos.y, 0, Constants.Instance.mainCam.rect.height) + Constants.Instance.mainCam.rect.y;
			worldPos = Constants.Instance.uiCamera.cachedCamera.ViewportToWorldPoint(worldPos);
			// Depth is replaced by the UI camera's z plus half its far clip distance, whatever the
			// input depth was.
			worldPos.z = Constants.Instance.uiCamera.transform.position.z + (Constants.Instance.uiCamera.cachedCamera.farClipPlane / 2.0f);
			return worldPos;
		}
		return worldPos;
	}

	/// <summary>
	/// Depth-first search that includes the start transform itself. It returns the first match in
	/// child order, or null when no name matches.
	/// </summary>
	public static Transform FindChildByName(string ThisName, Transform ThisGObj)
    {
		if(ThisGObj.name == ThisName)
		{
			return ThisGObj.transform;
		}
		foreach(Transform child in ThisGObj)
		{
			Transform found = FindChildByName(ThisName, child);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Doubling, rounding and halving snaps to steps of 0.5. For example, 1.3 gives 2.6, then 3,
	/// then 1.5. Ties go away from zero: 1.25 gives 1.5 and -1.25 gives -1.5.
	/// </summary>
	public static float RoundToNearestHalf(float x)
	{
		return Convert.ToSingle(System.Math.Round(x * 2, System.MidpointRounding.AwayFromZero))/2;
	}

	// Multiplies each individual axis of a Vector3 by another Vector3's axis values
	public static Vector3 MemberwiseVector3Multiply(Vector3 left, Vector3 right)
	{
		Vector3 ret;
		ret.x = left.x*right.x;
		ret.y = left.y*right.y;
		ret.z = left.z*right.z;
		return ret;
	}

	/// <summary>
	/// Sets the root first, then recurses through childCount, so inactive children are reached as
	/// well.
	/// </summary>
	public static void SetActiveRecursively(GameObject g, bool active)
	{
		g.SetActive(active);

		for (int i = 0; i < g.transform.childCount; ++i)
		{
			SetActiveRecursively(g.transform.GetChild(i).gameObject, active);
		}
	}

	// Constructs a GameObject with a new Transform and creates a bone hierarchy recursively to match a given root game object
	public static GameObject ProcessBonedObject(SkinnedMeshRenderer thisRenderer, GameObject rootObj, bool useLightProbes = true, Transform lightProbeAnchor = null)
	{
		// First, we create a parent container for this bone hierarchy
		GameObject bonedObj = new GameObject(thisRenderer.gameObject.name);
		bonedObj.transform.parent = rootObj.transform;
		bonedObj.layer = rootObj.layer;

		// Then, we create a bone hierarchy matching the root object's hierarchy
		bonedObj.AddComponent(typeof(SkinnedMeshRenderer));
		SkinnedMeshRenderer newRend = (SkinnedMeshRenderer)bonedObj.GetComponent(typeof(SkinnedMeshRenderer));
		// Bones are matched by name anywhere under rootObj and keep the source renderer's index
		// order, so the mesh's bone weights still map to the same slots. A name with no match
		// leaves a null entry.
		Transform[] bones = new Transform[thisRenderer.bones.Length];
		for(int i = 0; i < thisRenderer.bones.Length; i++)
		{
			bones[i] = FindChildByName(thisRenderer.bones[i].name, rootObj.transform);
		}
		newRend.bones = bones;

		// Then we attach the skeletal mesh to the root object's bone hierarchy
		newRend.sharedMesh = thisRenderer.sharedMesh;
		newRend.sharedMaterials = thisRenderer.sharedMaterials;
		newRend.useLightProbes = useLightProbes;
		newRend.lightProbeAnchor = lightProbeAnchor;
		// When quality settings limit skinning to one bone, this renderer is set to two bones.
		if(QualitySettings.blendWeights == BlendWeights.OneBone)
			newRend.quality = SkinQuality.Bone2;
		return bonedObj;
	}

	public static Vector3 ComponentWiseMultiply(Vector3 a, Vector3 b)
	{
		// Gives the same result as MemberwiseVector3Multiply.
		return new Vector3(a.x*b.x, a.y*b.y, a.z*b.z);
	}

	public static void DestroyGameObjects(GameObject[] objs)
	{
		for(int i = 0; i < objs.Length; i++)
		{
			// Destroy is deferred by Unity until after the current frame's update, so the objects
			// are still reachable during this frame.
			GameObject.Destroy(objs[i]);
		}
	}

	public static void SetShader(GameObject[] objs, ShaderType shader)
	{
		// A null array is ignored. Each element uses the default useSharedMaterial of true.
		if(objs != null)
			for(int i = 0; i < objs.Length; i++)
				SetShader(objs[i], shader);
	}

	public static void SetShader(GameObject obj, ShaderType shader, bool useSharedMaterial = true)
	{
		if(obj == null)
			return;
		Renderer rend = obj.GetComponent<Renderer>();
		if(!rend)
		{
			// Falls back to the first renderer found in the children; only that one renderer is
			// changed.
			rend = obj.GetComponentInChildren<Renderer>();
		}
		if(!rend)
			return;
		FindShaders();
		switch(shader)
		{
		case ShaderType.UNLIT:
			// sharedMaterial changes the material every renderer using it sees. material first
			// gives this renderer its own instance, so only this object changes.
			if(useSharedMaterial)
			{
				if(rend.sharedMaterial.shader != _unlit)
					rend.sharedMaterial.shader = _unlit;
			}
			else
			{
				if(rend.material.shader != _unlit)
					rend.material.shader = _unlit;
			}
				break;
		case ShaderType.VERTEXLIT_DIRECTIONAL:
			if(useSharedMaterial)
			{
				if(rend.sharedMaterial.shader != _vertexLit_directional)
					rend.sharedMaterial.shader = _vertexLit_directional;
			}
			else
			{
				if(rend.material.shader != _vertexLit_directional)
					rend.material.shader = _vertexLit_directional;
			}
			break;
		case ShaderType.TRANSPARENT_ALPHA_BLENDED:
			if(useSharedMaterial)
			{
				if(rend.sharedMaterial.shader != _transparent_alpha_blended)
					rend.sharedMaterial.shader = _transparent_alpha_blended;
			}
			else
			{
				if(rend.material.shader != _transparent_alpha_blended)
					rend.material.shader = _transparent_alpha_blended;
			}
			break;
		}
	}

	public static void AttachToGameObject(GameObject attachee, GameObject attachTo, Vector3 localPos, Vector3 localEulerRot)
	{
		AttachToGameObject(attachee, attachTo, localPos, Quaternion.Euler(localEulerRot));
	}

	public static void AttachToGameObject(GameObject attachee, GameObject attachTo, Vector3 localPos, Quaternion localRot)
	{
		attachee.transform.parent = attachTo.transform;
		attachee.transform.localPosition = localPos;
		attachee.transform.localRotation = localRot;
	}


	// Attempts to figure out the middle point between the start position and the end position and performs the
	// GetArcHeight method to calculate the current height of the object along a bell curve height function
	// in accordance to the current position of the object
	public static float GetArcHeight(Vector3 startPos, Vector3 endPos, Vector3 currentPos, float maxY, float startY, float endY)
	{
		// This is the midpoint of the segment, the same as (startPos+endPos)/2.
		Vector3 middlePos = startPos + Vector3.Normalize(endPos-startPos)*(Vector3.Distance(startPos, endPos)/2);
		return GetArcHeight(startPos, endPos, middlePos, currentPos, maxY, startY, endY);
	}

	public static float GetArcHeight(Vector3 startPos, Vector3 endPos, Vector3 center, Vector3 currentPos, float maxY, float startY, float endY)
	{
		// The half is chosen by straight-line distance from startPos, not by projecting onto the
		// start-to-end line.
		bool secondHalfOfArc = (Vector3.Distance(startPos, currentPos) >= Vector3.Distance(startPos, center));
		if(!secondHalfOfArc)
		{
			Vector3 curPosSolo = currentPos;
			curPosSolo.y = startPos.y;
			curPosSolo.y = AI.FuzzyLogic.IsItMax(Vector3.Distance(startPos, curPosSolo), 0, Vector3.Distance(startPos, center), true);
			// In the first half the height rises from startY to maxY with EaseOutQuad, slowing
			// near the top. The IsItMax result serves as the easing time.
			curPosSolo.y = Ease(EasingMode.EaseOutQuad, startY, (maxY-startY), curPosSolo.y);
			return curPosSolo.y;
		}
		else
		{
			Vector3 curPosSolo = currentPos;
			curPosSolo.y = startPos.y;
			curPosSolo.y = AI.FuzzyLogic.IsItMax(Vector3.Distance(center,curPosSolo), 0, Vector3.Distance(center, endPos), true);
			// In the second half the height falls from maxY to endY with EaseInQuad, speeding up
			// toward the end.
			curPosSolo.y = Ease(EasingMode.EaseInQuad, maxY, (endY-maxY), curPosSolo.y);
			return curPosSolo.y;
		}
	}

	public static Vector3 RandomVector3(Vector3 symmetricExtents)
	{
		// Each component is drawn on its own from the range from minus to plus its extent.
		return Vector3.right*UnityEngine.Random.Range(-symmetricExtents.x, symmetricExtents.x) +
				Vector3.up*UnityEngine.Random.Range(-symmetricExtents.y, symmetricExtents.y) +
				Vector3.forward*UnityEngine.Random.Range(-symmetricExtents.z, symmetricExtents.z);
	}

	// takes a successChance for a given action (0.0 - 1.0), generates a random number and compares it to the
	// success chance to determine if the action succeeds or not.
	private static int max;
	public static bool RollForSuccess(float successChance)
	{
		// The chance is clamped first, so values above 1 act as 1 and negative values act as 0.
		successChance = Mathf.Clamp(successChance, 0.0f, 1.0f);
		max = Int32.MaxValue - 1;
		// The integer Range excludes max. A draw passes when it is at most max times the chance,
		// so 0.25 passes for roughly the lowest quarter of draws. The static max is reassigned on
		// every call.
		return UnityEngine.Random.Range(0, max) <= (max*successChance);
	}

	public static void UpdateUIHooks(GameObject parent)
	{
		UIHook[] hooks = parent.GetComponentsInChildren<UIHook>();
		if(hooks != null && hooks.Length > 0)
		{
			// Insertion sort by updateOrder. Each hook goes before the first entry with a strictly
			// greater order, so equal orders keep their hierarchy order. For example, orders 2,1,2
			// become [2], then [1,2], then [1,2,2].
			List<UIHook> updateOrderSoFar = new List<UIHook>();
			for(int i = 0; i < hooks.Length; i++)
			{
				if(updateOrderSoFar.Count > 0)
				{
					int higherOrderPos;
					bool foundPos = false;
					for(higherOrderPos = 0; higherOrderPos < updateOrderSoFar.Count; higherOrderPos++)
					{
						if(updateOrderSoFar[higherOrderPos].updateOrder > hooks[i].updateOrder)
						{
							// we got one left to update... need to move it before the one we just found
							updateOrderSoFar.Insert(higherOrderPos, hooks[i]);
							foundPos = true;
							break;
						}
					}
					if(!foundPos)
					{
						updateOrderSoFar.Add(hooks[i]);
					}
				}
				else
				{
					updateOrderSoFar.Add(hooks[i]);
				}
			}

			// Hooks tick in ascending updateOrder.
			for(int i = 0; i < updateOrderSoFar.Count; i++)
				updateOrderSoFar[i].Tick();
		}
	}

	public static void UpdateUIStretches(GameObject parent)
	{
		UIStretch[] stretches = parent.GetComponentsInChildren<UIStretch>();
		for(int i = 0; i < stretches.Length; i++)
		{
			// No ordering here; stretches tick in the order GetComponentsInChildren returns them.
			stretches[i].Tick();
		}
	}

	public static void UpdateScaleBetweenTransforms(GameObject parent)
	{
		ScaleBetweenTransforms[] trans = parent.GetComponentsInChildren<ScaleBetweenTransforms>();
		if(trans != null && trans.Length > 0)
		{
			for(int i = 0; i < trans.Length; i++)
			{
				trans[i].Tick();
			}
		}
	}

	// Obviously I was lazy; x < n, so not super efficient... but this works and almost never takes any noticeable amount of time with < 20 things.
	public static T[] SortItemsByDistance<T>(T[] items, Vector3 point) where T : Component
	{
		// Empty or null input returns null, not an empty array.
		if(items == null || items.Length < 1) {return null;}
		T[] sortedItems = new T[items.Length];
    T swap = default(T);
    T temp = default(T);
    // Each item walks the output slots and swaps into any slot that is empty or farther away,
    // carrying the displaced item onward. Distances 5,2,8 give [5], then [2,5], then [2,5,8]. A
    // null item ends its walk at once, so nulls leave trailing empty slots.
    for(int x = 0; x < items.Length; x++)
    {
      swap = items[x];
      for(int y = 0; y < sortedItems.Length; y++)
      {
        if(swap == null) {break;}
        if(sortedItems[y] == null || (swap.transform.position-point).magnitude < (sortedItems[y].transform.position-point).magnitude)
        {
          temp = sortedItems[y];
          sortedItems[y] = swap;
          swap = temp;
        }
      }
    }
		return sortedItems;
	}

	// Defines how an object will travel from a starting position to an ending position.  Currently supported:
	// Linear(none), Quad, Cubic, Quart, Expo, and Bounce (jump and three land bounces)
	public static float Ease(EasingMode easingMode, float start, float change, float time)
	{
		switch(easingMode)
		{
			// None is linear interpolation. The Back curves below use an overshoot of 1.70158.
			case EasingMode.None: return start + (change * time);
			case EasingMode.EaseInOutQuad: return EaseInOutQuad(start, change, time);
			case EasingMode.EaseInQuad: return EaseInQuad(start, change, time);
			case EasingMode.EaseOutQuad: return EaseOutQuad(start, change, time);
			case EasingMode.EaseInOutCubic: return EaseInOutCubic(start, change, time);
			case EasingMode.EaseInCubic: return EaseInCubic(start, change, time);
			case EasingMode.EaseOutCubic: return  EaseOutCubic(start, change, time);
			case EasingMode.EaseInOutQuart: return EaseInOutQuart(start, change, time);
			case EasingMode.EaseInQuart: return EaseInQuart(start, change, time);
			case EasingMode.EaseOutQuart: return EaseOutQuart(start, change, time);
			case EasingMode.EaseInOutExpo: return EaseInOutExpo(start, change, time);
			case EasingMode.EaseInExpo: return EaseInExpo(start, change, time);
			case EasingMode.EaseOutExpo: return EaseOutExpo(start, change, time);
			case EasingMode.EaseInOutBounce: return EaseInOutBounce(start, change, time);
			case EasingMode.EaseInBounce: return EaseInBounce(start, change, time);
			case EasingMode.EaseOutBounce: return EaseOutBounce(start, change, time);
			case EasingMode.EaseInBack: return EaseInBack(start, change, time, 1.70158f);
			case EasingMode.EaseOutBack: return EaseOutBack(start, change, time, 1.70158f);
			case EasingMode.EaseOutElastic: return EaseOutElastic(start, change, time);
		}
		return EaseOutQuad(start, change, time);
	}

	// Quad: base^2
	private static float EaseInOutQuad(float b, float c, float t)
	{
		// Time is doubled so each half is its own quad curve. For example, t=0.5 becomes 1 and
		// then 0 after the decrement, giving -c/2*(-1)+b, which is b+c/2.
		t *= 2;
		if(t < 1)
			return c / 2*t*t + b;
		t--;
		return -c / 2 * (t*(t-2) - 1) + b;
	}

	private static float EaseInQuad (float b, float c, float t)
	{
		return c*t*t + b;
	}

	private static float EaseOutQuad (float b, float c, float t)
	{
		return -c *t*(t-2) + b;
	}

	// Cubic: base^3
	private static float EaseInOutCubic(float b, float c, float t)
	{
		t *= 2;
		if(t < 1)
			return c / 2*t*t*t + b;
		t -= 2f;
		return (c/2*(t*t*t + 2f) + b);
	}

	private static float EaseInCubic (float b, float c, float t)
	{
		return c*t*t*t + b;
	}

	private static float EaseOutCubic (float b, float c, float t)
	{
		// Shifting t to t-1 makes the cubic end flat: t=1 gives b+c and t=0 gives b.
		t--;
		return c*(t*t*t + 1) + b;
	}

	// Quart: base^4
	private static float EaseInQuart (float b, float c, float t)
	{
		return c*t*t*t*t + b;
	}

	private static float EaseOutQuart (float b, float c, float t)
	{
		// Same shift as EaseOutCubic with a fourth power: t=0 gives b and t=1 gives b+c.
		t--;
		return -c * (t*t*t*t - 1) + b;
	}

	private static float EaseInOutQuart(float b, float c, float t)
	{
		t *= 2;
		if(t < 1)
			return c / 2*t*t*t*t + b;
		t -= 2f;
		return -c / 2 * (t*t*t*t - 2) + b;
	}

	// Expo: base^(10*n)
	private static float EaseInExpo (float b, float c, float t)
	{
		// At t=1 this is exactly b+c. At t=0 it is b + c*2^-10, a little above b.
		return c*Mathf.Pow(2, 10*(t-1)) + b;
	}

	private static float EaseOutExpo (float b, float c, float t)
	{
		// At t=0 this is exactly b. At t=1 it is b + c*(1-2^-10), a little short of b+c.
		return c*(-Mathf.Pow(2, -10*t) + 1) + b;
	}

	private static float EaseInOutExpo(float b, float c, float t)
	{
		t *= 2f;
		if(t < 1)
			return c/2*Mathf.Pow(2, 10*(t-1)) + b;
		t--;
		return c/2*(-Mathf.Pow(2, -10*t) + 2f) + b;
	}

	// Bounce: three bounces at landing
	private static float EaseInBounce (float b, float c, float t)
	{
		// Mirror image of EaseOutBounce, played backward in time.
		return c - EaseOutBounce(0, c, 1-t) + b;
	}

	private static float EaseOutBounce (float b, float c, float t)
	{
		// Four parabola pieces split at 1/2.75, 2/2.75 and 2.5/2.75. 7.5625 is 2.75 squared. Each
		// later bounce dips less, to .75, .9375 and .984375 of c. At t=1, (0.045455)^2 times
		// 7.5625 is about 0.015625, and adding .984375 gives b+c.
		if(t < 0.363636f)
			return c*(7.5625f*t*t) + b;
		else if(t < 0.727272f)
		{
			t -= 0.545454f;
			return c*(7.5625f*t*t + .75f) + b;
		}
		else if(t < 0.90909f)
		{
			t -= 0.818181f;
			return c*(7.5625f*t*t + .9375f) + b;
		}
		else
		{
			t -= 0.954545f;
			return c*(7.5625f*t*t + .984375f) + b;
		}
	}

	private static float EaseInOutBounce(float b, float c, float t)
	{
		// The first half plays EaseInBounce over c/2. The second half plays EaseOutBounce over
		// c/2, starting from b+c/2.
		if(t < 0.5f)
			return EaseInBounce(0, c, t*2) * 0.5f + b;
		return EaseOutBounce(0, c, t*2 - 1) * 0.5f + c*0.5f + b;
	}

	private static float EaseInBack(float b, float c, float t)
	{
		return EaseInBack(b, c, t, 1.70158f);
	}

	private static float EaseInBack(float b, float c, float t, float s)
	{
		// For small t, (s+1)t-s is negative, so the value first dips below b before reaching b+c
		// at t=1.
		return c*t*t*((s+1)*t - s) + b;
	}

	private static float EaseOutBack(float b, float c, float t)
	{
		return EaseOutBack(b, c, t, 1.70158f);
	}

	private static float EaseOutBack(float b, float c, float t, float s)
	{
		t--;
		// After the shift, the value passes b+c before settling back to exactly b+c at t=1.
		return c*(t*t*((s+1)*t + s) + 1) + b;
	}

	private static float EaseOutElastic (float start, float change, float time)
	{
		float timeSquared = time*time;
		float timeQubed = timeSquared*time;
		// A fifth-degree polynomial. t=0 gives start, and at t=1 the coefficients sum to
		// 33-106+126-67+15=1, giving start+change.
		return start + change * (33 * timeQubed*timeSquared - 106 * timeSquared*timeSquared + 126 * timeQubed - 67 * timeSquared + 15 * time);
	}

	public static bool PlatformSupportsKeyboard()
	{
		switch(Application.platform)
		{
            // The Windows and OSX editors count as supporting a keyboard, so play mode in those
            // editors follows the desktop input paths.
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.FlashPlayer:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerX86:
				return true;
			default:
				return false;
		}
	}

	public static bool PlatformSupportsController()
	{
		switch(Application.platform)
		{
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.XBOX360:
			case RuntimePlatform.PS3:
			// Android counts for both controller and touch, and the WSA players count for
			// keyboard, controller and touch alike.
			case RuntimePlatform.Android:
			case RuntimePlatform.WiiPlayer:
			case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.FlashPlayer:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerX86:
				return true;
			default:
				return false;
		}
	}

	public static bool PlatformSupportsTouch()
	{
		switch(Application.platform)
		{
			case RuntimePlatform.Android:
			// IPhonePlayer appears only in this touch list.
			case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerX86:
				return true;
			default:
				return false;
		}
	}
}
