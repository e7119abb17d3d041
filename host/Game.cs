// The host's typed commands, the stand-in for mouse and keyboard (one a line):
//   press Type.Method   a button handler of a scene component, as its tk2dUIItem would call it
//   tap NAME | tap X Y  a tk2dUIItem by its object's name (or by a label beside it), or a tap at a world point
//   drag X1 Y1 X2 Y2    a drag in world units
//   key NAME            a key (Escape, Space, Menu)
//   type TEXT           text into the focused text input
//   pick PATH           the picture file chosen in the system file picker (stubs/Picker)
//   set NAME VALUE      a scrollbar (by its object's name) dragged to VALUE (0 to 1)
//   resize W H          the window's new size
//   wait N              N seconds of frames
//   show                the panels, popup message and stars count now showing and the texts of their active labels;
//                       on a puzzle, its pieces
//   quit
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    public const float Step = 1f / 30f;

    static Dictionary<FieldInfo, object> statics;

    /// Records the statics of the game and its plug-ins as their types first set them (once, before any use).
    public static void RecordStatics()
    {
        if (statics != null) return;
        statics = new Dictionary<FieldInfo, object>();
        foreach (Assembly a in new[] { typeof(SceneMain).Assembly, typeof(tk2dCamera).Assembly })
            foreach (Type t in a.GetTypes())
                if (!(t.Namespace ?? "").StartsWith("UnityEngine") && !t.ContainsGenericParameters)
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) statics[f] = Copy(f.GetValue(null));
                }
    }

    static object Copy(object v) => v is Array a ? a.Clone() : v is ICollection && v.GetType().IsGenericType ? Activator.CreateInstance(v.GetType(), v) : v;

    /// A fresh start of the program: the engine and the statics of the game and its plug-ins as at first.
    public static void Start()
    {
        RecordStatics();
        EngineLoop.Reset();
        foreach (var s in statics)
            if (!s.Key.IsInitOnly) s.Key.SetValue(null, Copy(s.Value));
            else if (s.Key.GetValue(null) is IList l && !(l is Array)) { l.Clear(); foreach (object o in (IList)s.Value) l.Add(o); }
            else if (s.Key.GetValue(null) is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in (IDictionary)s.Value) d.Add(e.Key, e.Value); }
        SceneBuilder.Register();
        SceneManager.LoadScene("SceneLoad");
        EngineLoop.Run(3, Step);
    }

    public static void Quit() => EngineLoop.Shutdown();

    public static string Command(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string rest = line.Trim().Substring(w[0].Length).Trim();
        try
        {
            switch (w[0])
            {
                case "press": Press(rest); break;
                case "tap" when w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out _): FingerGestures.SimulateTap(ToScreen(F(w[1]), F(w[2]))); break;
                case "tap": Tap(rest); break;
                case "drag": FingerGestures.SimulateDrag(ToScreen(F(w[1]), F(w[2])), ToScreen(F(w[3]), F(w[4])), 10); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                case "type": if (!tk2dUITextInput.SimulateTyping(rest)) return "no text input has focus\n"; break;
                case "pick": FilePicker.Choose(rest); break;
                case "set": Find<tk2dUIScrollbar>(w[1]).Value = F(w[2]); break;
                case "resize": Screen.SetResolution(int.Parse(w[1]), int.Parse(w[2]), false); break;
                case "wait": EngineLoop.Run(F(w[1]), Step); return "";
                case "show": return Show();
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + w[0] + "\n";
            }
        }
        catch (Exception e) when (!(e is TargetInvocationException))
        {
            return "cannot: " + e.Message + "\n";
        }
        EngineLoop.Run(1, Step);
        return "";
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static Vector2 ToScreen(float x, float y) => SceneMain.Instance.CameraGame.WorldToScreenPoint(new Vector3(x, y, 0));

    static void Press(string target)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        Type type = typeof(SceneMain).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
        UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(type, true);
        Component c = (Component)(found.FirstOrDefault(o => ((Component)o).gameObject.activeInHierarchy) ?? found.FirstOrDefault())
            ?? throw new ArgumentException("no " + typeName + " in the scene");
        MethodInfo m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new ArgumentException("no " + target);
        m.Invoke(c, m.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray());
    }

    /// A button by its object's name, else by a label on the same tile (as it is seen).
    static void Tap(string name)
    {
        tk2dUIItem item = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(i => i.name == name || i.transform.parent?.name == name)
            ?? UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(l => l.text == name && l.transform.parent != null)
                .Select(l => l.transform.parent.GetComponentInChildren<tk2dUIItem>()).FirstOrDefault(i => i != null)
            ?? throw new ArgumentException("no " + name + " showing");
        item.SimulateClick();
    }

    /// The active T on the object of that name (or on its child).
    static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(i => i.name == name || i.transform.parent?.name == name)
            ?? throw new ArgumentException("no " + name + " showing");

    public static string Show()
    {
        var sb = new StringBuilder();
        IEnumerable<NorvitiaMonoBehaviour> panels = UnityEngine.Object.FindObjectsOfType<NorvitiaPanel>().Where(p => p.IsActive);
        foreach (NorvitiaMonoBehaviour p in panels.Concat(UnityEngine.Object.FindObjectsOfType<PopupMessageBehaviour>()).Concat(UnityEngine.Object.FindObjectsOfType<StarsBehaviour>()))
        {
            Transform t = p is NorvitiaPanel panel ? panel.GetPanelTransform() : p.transform;
            if (t == null || !t.gameObject.activeInHierarchy) continue;
            sb.Append('[').Append(p.GetType().Name).Append("]\n");
            foreach (tk2dTextMesh label in t.GetComponentsInChildren<tk2dTextMesh>())
                if (!string.IsNullOrEmpty(label.text)) sb.Append("  ").Append(label.name).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
        }
        // the board: each piece's middle and the middle of its place, in world units (drag one to the other)
        Puzzle pz = SceneMain.Instance != null ? SceneMain.Instance.ThePuzzle : null;
        if (pz != null && pz.ArrayPieces != null && pz.PuzzleState != Puzzle.PUZZLE_STATE.NONE && pz.gameObject.activeInHierarchy)
        {
            sb.Append("[Puzzle] ").Append(pz.PuzzleState).Append(' ').Append(pz.puzzleWidth).Append('x').Append(pz.puzzleHeight).Append('\n');
            foreach (PuzzlePiece p in pz.ArrayPieces)
            {
                Vector3 c = p.SpritePiece.CurrentSprite.boundsData[0], at = p.transform.TransformPoint(c), place = pz.TransformPieces.TransformPoint(p.OriginalPosition + c);
                sb.Append(FormattableString.Invariant($"  piece {p.ArrayX},{p.ArrayY} at {at.x:0.#} {at.y:0.#} place {place.x:0.#} {place.y:0.#} turn {p.Rotation}{(p.IsLocked ? " locked" : "")}{(p.gameObject.activeInHierarchy ? "" : " hidden")}\n"));
            }
        }
        return sb.ToString();
    }
}
