// The start: does the host's part that Unity would do (loads the build's scenes and prefabs, see Host), then runs
// frames and reads commands from standard input:
//   frames N              run N frames
//   Type.Method [args]    call a handler on the scene's object of that type (what a tap on the button wired to it does),
//                         or a static one of the device stand-ins Input and Time; a word "x,y,z" is a Vector3
//   Type.field            print a value (a dotted path: Type.field.member, array items as field[2])
//   click NAME [N]        press the (Nth, in hierarchy order) active button of that GameObject name (the name may hold
//                         spaces; its Inspector wiring runs)
//   set NAME VALUE        move that GameObject's slider, switch its toggle (True/False) or type into its input field
//   tap                   a touch / mouse press on the screen for one frame
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Host.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit") { Application.Quit(); break; }
			try { Console.WriteLine(Run(line)); }
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		}
		return 0;
	}

	public static string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words[0] == "frames") { Engine.Frames(int.Parse(words[1])); return "ok: frame " + Time.frameCount; }
		if (words[0] == "click") return words.Length > 2 && int.TryParse(words[^1], out int n) ? Click(string.Join(" ", words[1..^1]), n) : Click(string.Join(" ", words.Skip(1)), 1);
		if (words[0] == "set") return Set(words[1], string.Join(" ", words.Skip(2)));
		if (words[0] == "tap") { Input.SetTouch(new Vector2(Screen.width / 2f, Screen.height / 2f)); Engine.Frame(); Input.ClearTouches(); Engine.Frame(); return "ok"; }
		int dot = words[0].IndexOf('.');
		if (dot < 0) return "unknown command: " + words[0];
		Type type = Host.FindType(words[0].Substring(0, dot));
		if (type == null) return "unknown type: " + words[0].Substring(0, dot);
		string path = words[0].Substring(dot + 1);
		object target = Host.SceneObject(type);
		MethodInfo method = words.Length > 1 || !path.Contains('.') && !path.Contains('[') ? FindMethod(type, path, words.Length - 1) : null;
		if (method != null)
		{
			if (target == null && !method.IsStatic) return "no " + type.Name + " in the scene";
			if (method.IsStatic && type != typeof(Input) && type != typeof(Time)) return "static calls reach only Input and Time";
			ParameterInfo[] ps = method.GetParameters();
			object[] values = ps.Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
			object result = method.Invoke(method.IsStatic ? null : target, values);
			bool started = result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && mb.StartCoroutine(routine) != null;
			Engine.Frame();
			return method.ReturnType == typeof(void) || started ? "ok" : Show(result);
		}
		return Show(Host.Read(type, target, path));
	}

	// A press on the Nth active button of that name (the rows of a list share one), counted in the order the scene
	// holds them (their place in the hierarchy, so N is the row as the list shows it): its whole Inspector wiring runs.
	static string Click(string name, int n)
	{
		List<GameObject> order = new List<GameObject>();
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Engine.Tree(root.gameObject, order);
		UnityEngine.UI.Button button = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Where(b => b.name == name).OrderBy(b => order.IndexOf(b.gameObject)).ElementAtOrDefault(n - 1);
		if (button == null) return "no active " + name + (n > 1 ? " " + n : "");
		button.Press();
		Engine.Frame();
		return "ok";
	}

	// Moves a slider, switches a toggle (True/False) or types into an input field.
	static string Set(string name, string value)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) return "no active " + name;
		if (go.GetComponent<UnityEngine.UI.Slider>() is UnityEngine.UI.Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
		else if (go.GetComponent<UnityEngine.UI.Toggle>() is UnityEngine.UI.Toggle toggle) toggle.isOn = bool.Parse(value);
		else go.GetComponent<TMPro.TMP_InputField>().text = value;
		Engine.Frame();
		return "ok";
	}

	static MethodInfo FindMethod(Type type, string name, int argc)
	{
		const BindingFlags all = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
		return type.GetMethods(all).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
	}

	static object Convert(string word, Type t)
	{
		if (t == typeof(string)) return word;
		if (t.IsEnum) return Enum.Parse(t, word);
		if (t == typeof(Vector3)) { float[] v = word.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(v[0], v[1], v[2]); }
		return System.Convert.ChangeType(word, t, CultureInfo.InvariantCulture);
	}

	public static string Show(object value)
	{
		if (value == null) return "null";
		if (value is string s) return s;
		if (value is UnityEngine.Object o) return o ? o.name : "null";
		if (value is IFormattable f && !(value is Enum)) return f.ToString(null, CultureInfo.InvariantCulture);
		if (value is System.Collections.IEnumerable list)
			return "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]";
		Type t = value.GetType();
		Type own = t.GetMethod("ToString", Type.EmptyTypes).DeclaringType;
		if (t.IsPrimitive || t.IsEnum || !t.IsSerializable || (own != typeof(object) && own != typeof(ValueType))) return value.ToString();
		return JsonUtility.ToJson(value);
	}
}
