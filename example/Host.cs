// The host's part of Unity for this game: registers the build's scenes and the prefabs that src loads from
// Resources, fills the Inspector references of the components it creates, and applies the data that Unity keeps in
// scenes and prefabs (JSON files in Data/, one per component type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
	public static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "Data");

	// Registers everything, loads scene 0 and runs frames until the menu has started.
	public static void Start()
	{
		Engine.RegisterScene(0, () => new GameObject("Test").AddComponent<Test>());
		Engine.RegisterScene(1, MenuScene.Build);
		Prefabs.Register();
		TrackScene.Register();
		SceneManager.LoadScene(0);
		Engine.Frames(10);
	}

	// The data of a component type, from Data/<Type>.json, applied as Unity applies the serialised values.
	public static T Apply<T>(T component) where T : Component
	{
		string file = Path.Combine(DataFolder, component.GetType().Name + ".json");
		if (File.Exists(file)) JsonUtility.FromJsonOverwrite(File.ReadAllText(file), component);
		return component;
	}

	public static T Load<T>(string name) => JsonUtility.FromJson<T>(File.ReadAllText(Path.Combine(DataFolder, name + ".json")));

	// Inspector references: a null serialised reference gets the scene's existing object of that type, else a new blank one.
	public static void Fill(GameObject root)
	{
		foreach (Component c in root.GetComponentsInChildren<Component>(true))
			if (c != null && !(c.GetType().Namespace ?? "").StartsWith("UnityEngine"))
				FillObject(c, c.gameObject, 0);
	}

	static void FillObject(object owner, GameObject where, int depth)
	{
		if (depth > 3) return;
		for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
			{
				if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector))) continue;
				Type ft = f.FieldType;
				object value = f.GetValue(owner);
				if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if ((value as UnityEngine.Object) == null) f.SetValue(owner, Blank(ft, f.Name, where));
				}
				else if (value != null && ft.IsClass && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute)) && !(value is IEnumerable))
					FillObject(value, where, depth + 1);
				else if (value is Array a && ft.GetElementType().IsClass && ft.GetElementType().IsDefined(typeof(SerializableAttribute)))
					foreach (object item in a) if (item != null) FillObject(item, where, depth + 1);
			}
	}

	// Every object has a Transform, so a Transform reference gets a point of its own rather than an arbitrary one.
	static UnityEngine.Object Blank(Type type, string name, GameObject where)
	{
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			UnityEngine.Object found = type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type) ? null : UnityEngine.Object.FindObjectOfType(type);
			if (found != null || type.IsAbstract) return found;
			var go = new GameObject(name);
			go.transform.SetParent(where.transform, false);
			return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.AddComponent(type);
		}
		if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
		var blank = (UnityEngine.Object)Activator.CreateInstance(type);
		blank.name = name;
		return blank;
	}

	public static Type FindType(string name) =>
		typeof(PersistentData).Assembly.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name);

	// The scene's object of a type: an active one first, else one on an inactive object.
	public static object SceneObject(Type type) =>
		!typeof(Component).IsAssignableFrom(type) ? null : UnityEngine.Object.FindObjectOfType(type) ?? Engine.SceneComponents(type, true).FirstOrDefault();

	// Reads a dotted path such as "vehicles[0].owned" from a type's object (or its static members).
	public static object Read(Type type, object target, string path)
	{
		object value = target;
		foreach (string part in path.Split('.'))
		{
			string name = part;
			int index = -1;
			int open = part.IndexOf('[');
			if (open >= 0) { name = part.Substring(0, open); index = int.Parse(part.Substring(open + 1, part.Length - open - 2)); }
			const BindingFlags any = Fields | BindingFlags.Static | BindingFlags.FlattenHierarchy;
			FieldInfo f = type.GetField(name, any);
			PropertyInfo p = f == null ? type.GetProperty(name, any) : null;
			if (f == null && p == null) throw new MissingMemberException(type.Name, name);
			value = f != null ? f.GetValue(value) : p.GetValue(value);
			if (index >= 0) value = ((IList)value)[index];
			if (value == null) return null;
			type = value.GetType();
		}
		return value;
	}
}
