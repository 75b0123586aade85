// Stand-in for Unity's Object.Instantiate (UnityEngine): a deep copy of a GameObject hierarchy, with inner references pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

internal static class Cloner {
	internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
		if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
		// A ScriptableObject or any other object that is neither a GameObject nor a Component
		// comes back as the same instance in this stub, where Unity returns a copy.
		if (srcGo == null) return original;
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		GameObject copy = CopyTree(srcGo, null, map);
		copy.name = srcGo.name + "(Clone)";
		foreach (KeyValuePair<Object, Object> p in map) if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
		if (position.HasValue) copy.transform.position = position.Value;
		if (rotation.HasValue) copy.transform.rotation = rotation.Value;
		Engine.Track(copy);
		if (copy.activeInHierarchy) Engine.Activated(copy);
		return map[original];
	}

	static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
		GameObject go = new GameObject(src.name, false);
		Transform t = new Transform { go = go, localPosition = src.transform.localPosition, localRotation = src.transform.localRotation, localScale = src.transform.localScale };
		go.components.Add(t);
		go.tag = src.tag; go.layer = src.layer;
		if (!src.activeSelf) go.SetActive(false);
		if (parent != null) t.SetParent(parent, false);
		map[src] = go; map[src.transform] = t;
		foreach (Component c in src.components) {
			if (c is Transform || c.destroyed) continue;
			Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
			go.Attach(copy);
			map[c] = copy;
		}
		foreach (Transform ch in src.transform.children) CopyTree(ch.gameObject, t, map);
		return go;
	}

	static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
		if (src is Behaviour) ((Behaviour)dst).isEnabled = ((Behaviour)src).isEnabled;
		for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
			bool engine = t.Assembly == typeof(Cloner).Assembly;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsInitOnly || (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				f.SetValue(dst, Copy(f.GetValue(src), map, engine));
			}
		}
	}

	static object Copy(object v, Dictionary<Object, Object> map, bool engine) {
		if (v == null) return null;
		Object o = v as Object;
		if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
		Type t = v.GetType();
		if (t.IsArray) {
			Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map, engine), i);
			return b;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
			IList l = (IList)Activator.CreateInstance(t);
			foreach (object e in (IList)v) l.Add(Copy(e, map, engine));
			return l;
		}
		if (!engine && t.IsClass && t != typeof(string) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)) {
			object c = RuntimeHelpers.GetUninitializedObject(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(c, Copy(f.GetValue(v), map, engine));
			return c;
		}
		// Any other value, such as a Dictionary or an instance of a class without [Serializable],
		// is shared with the original here; Unity does not serialize such fields, so its clone
		// keeps what the field initializer made.
		return v;
	}
}

}
