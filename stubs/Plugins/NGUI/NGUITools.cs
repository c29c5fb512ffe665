// Stand-in for NGUI's NGUITools: adding children (prefab instances keep the prefab's name),
// activating and destroying objects.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null)
		{
			go.name = prefab.name;
			if (parent != null) Attach(parent, go);
		}
		return go;
	}

	/// <summary>A new empty child named after T (without a leading "UI") carrying a new T.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		string name = typeof(T).Name;
		if (name.StartsWith("UI")) name = name.Substring(2);
		GameObject go = new GameObject(name);
		if (parent != null) Attach(parent, go);
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
	}

	/// <summary>
	/// Activating an object whose children are all inactive activates them too, down the tree, as
	/// NGUI's compatibility mode does.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) return;
		foreach (Transform child in t) Activate(child);
	}

	/// <summary>Destroys at the end of the frame; an object is taken off its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		if (obj is GameObject) ((GameObject)obj).transform.parent = null;
		Object.Destroy(obj);
	}
}
