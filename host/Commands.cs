// The start's typed commands (one per line, `#` starts a comment); they do only what a player can do:
//   wait SECONDS                        run frames
//   hold THROTTLE BRAKE STEER SECONDS   hold the dashboard pedals and steer, then release; STEER (-1..1) goes
//                                       through the control chosen in Pause: the wheel, the arrow buttons
//                                       (pressed by its sign) or the device tilt (Input.acceleration.x = STEER / 2)
//   goto NAME                           put the bus at the named object's pose, run one frame
//   goto stop                           the same at the stop the GPS leads to
//   key KEYCODE                         press a key for one frame
//   click NAME [N]                      press the active button with that name (or path end), or flip a toggle;
//                                       N picks the Nth match (from 1) in hierarchy order, top to bottom, as the
//                                       screen lists cards filled from one prefab; a lock overlay over it, or a
//                                       locked one, prints `locked:` and nothing runs
//   tap X Y                             a finger taps the screen point (GUI buttons; y runs up from the bottom)
//   drag NAME DX DY SECONDS             a finger moves by DX, DY pixels over the named UI object (its pointer
//                                       down/drag/up handlers run; Input's touch 0 moves)
//   pinch SPREAD SECONDS                two fingers move apart by SPREAD pixels (together when negative)
//   show                                print the screen: active Texts, Toggles, Sliders (each in hierarchy order,
//                                       top to bottom, so the Nth same-named card is the one `click NAME N`
//                                       presses), and the bus
//   quit                                quit the application (Application.Quit); the game's own quit ends it too
// For tests alone (the program refuses it): call [Name/]Component.Method [args], a public method of the first
// active component of that type (on the named object).
// Commands.Run returns everything printed while the command ran (Debug.Log lines too); it also goes to Console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Host
{
	public class Commands
	{
		readonly bool allowCall;

		/// <summary>Commands as the program takes them; a test passes allowCall to drive the game's internals.</summary>
		public Commands(bool allowCall = false)
		{
			this.allowCall = allowCall;
		}

		/// <summary>Set once the application has quit (the `quit` command or the game's own Quit).</summary>
		public bool Quit { get { return Application.HasQuit; } }

		/// <summary>Runs one command line; returns what it printed.</summary>
		public string Run(string line)
		{
			StringWriter captured = new StringWriter();
			TextWriter original = Console.Out;
			Console.SetOut(new Tee(original, captured));
			try
			{
				Execute(line);
			}
			catch (Exception e)
			{
				PrintError(e);
			}
			finally
			{
				Console.Out.Flush();
				Console.SetOut(original);
			}
			return captured.ToString();
		}

		static void PrintError(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			// The first stack line outside the runtime's own code says where the game failed.
			string[] lines = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
			string first = lines.FirstOrDefault(l => !l.StartsWith("at System.")) ?? lines.FirstOrDefault() ?? "";
			if (first.StartsWith("at Host.Commands.")) first = "";   // a bad command, not a game fault
			Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + (first.Length > 0 ? " (" + first + ")" : ""));
		}

		void Execute(string line)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			List<string> words = Split(line.Trim());
			if (words.Count == 0) return;
			string cmd = words[0].ToLowerInvariant();
			List<string> args = words.Skip(1).ToList();
			switch (cmd)
			{
				case "call":
					if (!allowCall) throw new ArgumentException("call is for tests alone: use the scene's buttons, toggles, keys, pedals and fingers");
					Call(args);
					break;
				case "wait": Frames(Num(args, 0), null); break;
				case "hold":
					if (args.Count < 4) throw new ArgumentException("usage: hold THROTTLE BRAKE STEER SECONDS");
					Hold(Num(args, 0), Num(args, 1), Num(args, 2), Num(args, 3));
					break;
				case "goto": Goto(string.Join(" ", args)); break;
				case "key":
					if (args.Count < 1) throw new ArgumentException("usage: key KEYCODE");
					Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true));
					Step();
					break;
				case "click":
					int n;
					if (args.Count > 1 && int.TryParse(args[args.Count - 1], out n)) args.RemoveAt(args.Count - 1);
					else n = 1;
					Click(string.Join(" ", args), n);
					break;
				case "tap":
					if (args.Count < 2) throw new ArgumentException("usage: tap X Y");
					Tap(Num(args, 0), Num(args, 1));
					break;
				case "drag":
					if (args.Count < 4) throw new ArgumentException("usage: drag NAME DX DY SECONDS");
					Drag(args[0], Num(args, 1), Num(args, 2), Num(args, 3));
					break;
				case "pinch":
					if (args.Count < 2) throw new ArgumentException("usage: pinch SPREAD SECONDS");
					Pinch(Num(args, 0), Num(args, 1));
					break;
				case "show": Show(); break;
				case "quit": Application.Quit(); break;
				default: throw new ArgumentException("unknown command '" + cmd + "'");
			}
		}

		static float Num(List<string> args, int i)
		{
			if (i >= args.Count) throw new ArgumentException("missing number");
			return float.Parse(args[i], CultureInfo.InvariantCulture);
		}

		/// <summary>Words split on spaces; "double quotes" keep spaces.</summary>
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line)
			{
				if (ch == '"') { quoted = !quoted; any = true; continue; }
				if (char.IsWhiteSpace(ch) && !quoted)
				{
					if (any) words.Add(cur.ToString());
					cur.Clear();
					any = false;
					continue;
				}
				cur.Append(ch);
				any = true;
			}
			if (any) words.Add(cur.ToString());
			return words;
		}

		// ------------------------------------------------------------ frames

		/// <summary>One frame; an exception from a game script is printed and the run goes on.</summary>
		static void Step()
		{
			try { Engine.Step(); }
			catch (Exception e) { PrintError(e); }
		}

		/// <summary>How many frames of 0.02 s make `seconds` (at least one).</summary>
		static int FrameCount(float seconds)
		{
			return Mathf.Max(1, Mathf.RoundToInt(seconds / 0.02f));
		}

		/// <summary>Frames for `seconds` of unscaled time (0.02 s each); before each, perFrame runs.</summary>
		static void Frames(float seconds, Action perFrame)
		{
			int frames = FrameCount(seconds);
			for (int i = 0; i < frames && !Application.HasQuit; i++)
			{
				if (perFrame != null) perFrame();
				Step();
			}
		}

		/// <summary>The dashboard pedals go through InterfaceManager (brake lights) when it is up; the steering
		/// through the control type the player chose.</summary>
		static void SetInputs(float throttle, float brake, float steer)
		{
			if (GameData.instance == null) throw new InvalidOperationException("no GameData");
			InterfaceManager im = GameData.instance.curPlayer != null ? InterfaceManager.instance : null;
			if (im != null)
			{
				im.UpdateThrottle(throttle);
				im.UpdateBrake(brake);
			}
			else
			{
				GameData.instance.UpdateThrottle(throttle);
				GameData.instance.UpdateBrake(brake);
			}
			Account.ControlType control = Account.instance != null ? Account.instance.myControlType : Account.ControlType.SteeringWheel;
			if (im != null && control == Account.ControlType.Arrows)
			{
				// A finger on the arrow of the steer's sign, off the other.
				Pointer(im.LeftArrow.gameObject, steer < 0);
				Pointer(im.RightArrow.gameObject, steer > 0);
			}
			else if (control == Account.ControlType.Tilt) Input.SetAcceleration(new Vector3(steer / 2f, 0f, 0f));
			else GameData.instance.UpdateSteerInput(steer);
		}

		static void Hold(float throttle, float brake, float steer, float seconds)
		{
			try
			{
				Frames(seconds, () => SetInputs(throttle, brake, steer));
			}
			finally
			{
				SetInputs(0, 0, 0);
			}
		}

		// ------------------------------------------------------------ call

		static Type FindType(string name)
		{
			Type best = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
				{
					if (!typeof(Component).IsAssignableFrom(t)) continue;
					if (t.FullName == name) return t;
					if (t.Name == name && (best == null || a.GetName().Name.StartsWith("Assembly"))) best = t;
				}
			}
			return best;
		}

		static void Call(List<string> args)
		{
			Invoke(args, true);
		}

		/// <summary>Calls [Name/]Component.Method with text arguments; returns what it returned.</summary>
		static object Invoke(List<string> args, bool print = false)
		{
			if (args.Count == 0) throw new ArgumentException("usage: call [Name/]Component.Method [args]");
			string target = args[0];
			string objectName = null;
			int slash = target.LastIndexOf('/');
			if (slash >= 0)
			{
				objectName = target.Substring(0, slash);
				target = target.Substring(slash + 1);
			}
			int dot = target.LastIndexOf('.');
			if (dot <= 0) throw new ArgumentException("expected Component.Method, got '" + target + "'");
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			Type type = FindType(typeName);
			if (type == null) throw new ArgumentException("no component type '" + typeName + "'");

			Component comp = null;
			foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(type))
			{
				Component c = o as Component;
				if (c == null) continue;
				if (objectName == null || c.gameObject.name == objectName || Path(c.transform).EndsWith(objectName)) { comp = c; break; }
			}
			if (comp == null) throw new ArgumentException("no active " + typeName + (objectName != null ? " on '" + objectName + "'" : ""));

			List<string> values = args.Skip(1).ToList();
			MethodInfo method = null;
			object[] parsed = null;
			string lastError = null;
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName))
			{
				ParameterInfo[] ps = m.GetParameters();
				int required = ps.Count(p => !p.IsOptional);
				if (values.Count < required || values.Count > ps.Length) continue;
				try
				{
					object[] a = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						a[i] = i < values.Count ? Parse(values[i], ps[i].ParameterType) : ps[i].DefaultValue;
					method = m;
					parsed = a;
					break;
				}
				catch (Exception e) { lastError = e.Message; }
			}
			if (method == null)
				throw new ArgumentException("no public " + typeName + "." + methodName + " taking " + values.Count + " argument(s)" + (lastError != null ? ": " + lastError : ""));
			object result = method.Invoke(comp, parsed);
			if (print && method.ReturnType != typeof(void)) Console.WriteLine("=> " + Describe(result));
			return result;
		}

		static object Parse(string s, Type t)
		{
			if (t == typeof(string)) return s;
			if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(double)) return double.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(long)) return long.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(bool)) return s == "1" || bool.Parse(s);
			if (t.IsEnum) return Enum.Parse(t, s, true);
			throw new ArgumentException("cannot pass a " + t.Name + " from text");
		}

		static string Describe(object o)
		{
			if (o == null) return "null";
			if (o is UnityEngine.Object uo) return uo == null ? "null (destroyed)" : uo.name + " (" + o.GetType().Name + ")";
			if (o is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
			if (o is System.Collections.ICollection col) return o.GetType().Name + " (" + col.Count + ")";
			return o.ToString();
		}

		// ------------------------------------------------------------ goto

		static void Goto(string name)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("usage: goto NAME");
			GameObject target;
			if (name == "stop")
			{
				// The stop the GPS leads to.
				BusStop stop = MissionManager.instance != null ? MissionManager.instance.GetCurrentBusStop() : null;
				if (stop == null) throw new ArgumentException("no stop to go to");
				target = stop.gameObject;
			}
			else
			{
				target = SceneBuilder.FindObject(name);
				if (target == null)
					foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
						if (t.gameObject.name == name) { target = t.gameObject; break; }
			}
			if (target == null) throw new ArgumentException("no object named '" + name + "'");
			BusPlayer bus = (GameData.instance != null ? GameData.instance.curPlayer as BusPlayer : null) ?? UnityEngine.Object.FindObjectOfType<BusPlayer>();
			if (bus == null) throw new InvalidOperationException("no bus in the game");
			// The bus keeps its speed, turned to the new heading, as if it had driven there.
			Rigidbody body = bus.GetComponent<Rigidbody>();
			Quaternion turn = target.transform.rotation * Quaternion.Inverse(bus.transform.rotation);
			if (body != null)
			{
				body.velocity = turn * body.velocity;
				body.angularVelocity = Vector3.zero;
			}
			bus.transform.position = target.transform.position;
			bus.transform.rotation = target.transform.rotation;
			// Driving there would have moved the active blocks along (WorldManager checks every 12 fixed steps).
			if (GameData.instance != null && GameData.instance.GameStarted && WorldManager.instance != null && GameData.instance.curPlayer == bus)
				WorldManager.instance.SetWorld();
			Step();
			Console.WriteLine("bus at " + Vec(bus.transform.position) + " (" + name + ")");
		}

		// ------------------------------------------------------------ click

		static bool Named(Component c, string name)
		{
			return c.gameObject.name == name || Path(c.transform).EndsWith("/" + name);
		}

		/// <summary>Where a transform stands in the hierarchy, top to bottom: its root's place among the active roots, then each sibling index.</summary>
		static string HierarchyOrder(Transform t, List<Transform> roots)
		{
			string order = "";
			for (; t.parent != null; t = t.parent)
				for (int i = 0; i < t.parent.childCount; i++)
					if (t.parent.GetChild(i) == t) order = "." + i.ToString("D5") + order;
			return roots.IndexOf(t).ToString("D5") + order;
		}

		/// <summary>The active components of that type in hierarchy order, top to bottom.</summary>
		static IEnumerable<T> InHierarchyOrder<T>() where T : Component
		{
			List<Transform> roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(r => r.parent == null).ToList();
			return UnityEngine.Object.FindObjectsOfType<T>().OrderBy(c => HierarchyOrder(c.transform, roots), StringComparer.Ordinal);
		}

		/// <summary>The nth (from 1) active match of that name in hierarchy order.</summary>
		static T NthNamed<T>(string name, int n) where T : Component
		{
			return InHierarchyOrder<T>().Where(c => Named(c, name)).ElementAtOrDefault(n - 1);
		}

		/// <summary>Presses the nth button (or flips the nth toggle) of that name as a tap would, unless a lock overlay lies over it or it is locked.</summary>
		static void Click(string name, int n)
		{
			Selectable s = NthNamed<Button>(name, n) ?? (Selectable)NthNamed<Toggle>(name, n);
			if (s == null) throw new ArgumentException("no active button or toggle '" + name + "'" + (n > 1 ? " number " + n : ""));
			// Unity's UI raycast stops at the topmost graphic: an active overlay over the button takes the press.
			if (!s.interactable || SceneBuilder.OverlaysOver(s).Any(o => o != null && o.activeInHierarchy)) Console.WriteLine("locked: " + name);
			else if (s is Button b) b.onClick.Invoke();
			else if (s is Toggle t) t.isOn = !t.isOn;
			Step();
		}

		// ------------------------------------------------------------ fingers

		static readonly Vector2 ScreenCentre = new Vector2(Screen.width / 2f, Screen.height / 2f);

		static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
		{
			return new Touch { fingerId = id, position = position, deltaPosition = delta, deltaTime = 0.02f, phase = phase };
		}

		/// <summary>A finger taps the screen point: down for one frame, lifted the next.</summary>
		static void Tap(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Input.SetTouches(Finger(0, p, Vector2.zero, TouchPhase.Began));
			Step();
			Input.SetTouches(Finger(0, p, Vector2.zero, TouchPhase.Ended));
			Step();
			Input.SetTouches();
		}

		/// <summary>The first object from go up its parents with a handler of type T, as the event system looks for one.</summary>
		static T Handler<T>(GameObject go) where T : class
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
					if (mb is T h && mb.enabled) return h;
			return null;
		}

		/// <summary>A finger goes down on (or lifts from) the object: its pointer handlers run.</summary>
		static void Pointer(GameObject go, bool down)
		{
			PointerEventData e = new PointerEventData(null) { position = ScreenCentre };
			if (down) Handler<IPointerDownHandler>(go)?.OnPointerDown(e);
			else Handler<IPointerUpHandler>(go)?.OnPointerUp(e);
		}

		/// <summary>One finger from the screen's centre, moved by (dx, dy) over the named UI object in even steps.</summary>
		static void Drag(string name, float dx, float dy, float seconds)
		{
			GameObject go = UnityEngine.Object.FindObjectsOfType<RectTransform>().Where(r => Named(r, name)).Select(r => r.gameObject).FirstOrDefault();
			if (go == null) throw new ArgumentException("no active UI object '" + name + "'");
			Vector2 p = ScreenCentre, d = new Vector2(dx, dy) / FrameCount(seconds);
			Input.SetTouches(Finger(0, p, Vector2.zero, TouchPhase.Began));
			Pointer(go, true);
			Step();
			Frames(seconds, () =>
			{
				p += d;
				Input.SetTouches(Finger(0, p, d, TouchPhase.Moved));
				Handler<IDragHandler>(go)?.OnDrag(new PointerEventData(null) { position = p, delta = d });
			});
			Input.SetTouches(Finger(0, p, Vector2.zero, TouchPhase.Ended));
			Pointer(go, false);
			Step();
			Input.SetTouches();
		}

		/// <summary>Two fingers either side of the centre move apart by spread pixels in all (together when negative).</summary>
		static void Pinch(float spread, float seconds)
		{
			Vector2 d = new Vector2(spread / 2f / FrameCount(seconds), 0f), a = ScreenCentre - new Vector2(150f, 0f), b = ScreenCentre + new Vector2(150f, 0f);
			Frames(seconds, () =>
			{
				a -= d;
				b += d;
				Input.SetTouches(Finger(0, a, -d, TouchPhase.Moved), Finger(1, b, d, TouchPhase.Moved));
			});
			Input.SetTouches();
		}

		// ------------------------------------------------------------ show

		/// <summary>Hierarchy path of a transform, root first.</summary>
		public static string Path(Transform t)
		{
			string p = t.gameObject.name;
			for (Transform x = t.parent; x != null; x = x.parent) p = x.gameObject.name + "/" + p;
			return p;
		}

		static string Vec(Vector3 v)
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#})", v.x, v.y, v.z);
		}

		static void Show()
		{
			foreach (Text t in InHierarchyOrder<Text>())
			{
				if (!t.enabled) continue;
				Console.WriteLine(Path(t.transform) + ": " + (t.text ?? "").Replace("\n", "\\n"));
			}
			foreach (Toggle t in InHierarchyOrder<Toggle>())
				Console.WriteLine(Path(t.transform) + ": [" + (t.isOn ? "x" : " ") + "]" + (t.interactable ? "" : " (locked)"));
			foreach (Slider s in InHierarchyOrder<Slider>())
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1:0.##} of {2:0.##}..{3:0.##}", Path(s.transform), s.value, s.minValue, s.maxValue));
			GameData gd = GameData.instance;
			if (gd == null) return;
			string line = string.Format(CultureInfo.InvariantCulture, "bus: speed {0:0.#} km/h, fuel {1:0.#}/{2:0.#}, health {3:0.#}/{4:0.#} (bus health {5:0.#}), happiness {6:0.##}",
				gd.Speed, gd.Fuel, gd.MaxFuel, gd.Health, gd.MaxHealth, gd.BusHealth, gd.Happiness);
			if (gd.curPlayer != null)
			{
				PassengerManager pm = gd.curPlayer.GetComponent<PassengerManager>();
				if (pm != null) line += string.Format(CultureInfo.InvariantCulture, " (passengers {0:0.##})", pm.GlobalPassengerHappiness);
				if (gd.curPlayer is BusPlayer bp) line += ", " + bp.TotalPassengersInBus() + " on board";
				line += ", at " + Vec(gd.curPlayer.transform.position) + ", block " + (gd.curBlock != null ? gd.curBlock.name : "-")
					+ ", traffic " + UnityEngine.Object.FindObjectsOfType<NPC>().Length;
			}
			else line += ", not driving";
			Console.WriteLine(line);
		}

		/// <summary>Writes to two writers (the console and the capture of one command).</summary>
		class Tee : TextWriter
		{
			readonly TextWriter a, b;
			public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
			public override Encoding Encoding { get { return a.Encoding; } }
			public override void Write(char value) { a.Write(value); b.Write(value); }
			public override void Write(string value) { a.Write(value); b.Write(value); }
			public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
			public override void Flush() { a.Flush(); b.Flush(); }
		}
	}
}
