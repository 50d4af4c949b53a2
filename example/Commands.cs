// The host's input device and screen: typed commands that run frames, press buttons, tap, drag, press keys, and print what is shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every command that feeds input to the game advances it with Host.Step, so what the command sets
/// is seen by the frame that runs and any effect can be printed by a later "screen".
/// </summary>
public static class Commands
{
    // Runs one command line (echoed with "> "); false after "quit"
    public static bool Run(string line)
    {
        Console.WriteLine("> " + line);
        // Splitting on spaces and tabs with empty entries dropped turns "  tap   10  20" into
        // ["tap","10","20"], and a blank line into no tokens, which is skipped as a no-op.
        string[] a = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return true;
        }
        // n has the same length as a, so n[i] is the number parsed from a[i]; n[0] stays 0 because
        // the loop below starts after the command name.
        float[] n = new float[a.Length];
        bool numbers = true;
        for (int i = 1; i < a.Length; ++i)
        {
            // The &= does not short-circuit, so every argument is still parsed after one fails.
            // Any argument that is not a number, such as "right" or a key name, makes numbers
            // false. InvariantCulture makes "0.5" parse on any locale.
            numbers &= float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
        }
        switch (a[0])
        {
            case "wait":
                // Each break in this switch falls through to the "bad arguments" message after it.
                if (a.Length != 2 || !numbers) break;
                Host.Run(n[1]);
                return true;
            case "press":
                if (a.Length < 2) break;
                // Everything after the key is joined again with single spaces, so "press
                // LevelIcon.X Level 3" looks for an object named "Level 3". Runs of spaces or tabs
                // inside the name collapse to one space.
                Press(a[1], (a.Length > 2) ? string.Join(" ", a, 2, a.Length - 2) : null);
                return true;
            case "tap":
                // tap parses its two coordinates on its own because an optional fourth token
                // "right" would have made numbers false.
                if (a.Length < 3 || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out n[1])
                    || !float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out n[2])) break;
                // Only the exact token "right" picks button 1; any other fourth token leaves
                // button 0.
                int button = (a.Length > 3 && a[3] == "right") ? 1 : 0;
                Host.mousePosition = new Vector3(n[1], n[2], 0);
                // Press and release are stepped apart, so there is one frame with the button held
                // and a later frame with it up.
                Host.SetMouseButton(button, true);
                Host.Step();
                Host.SetMouseButton(button, false);
                Host.Step();
                return true;
            case "drag":
                // Four numbers give a drag over 0.5 s; a fifth number sets the duration; any
                // non-numeric token is rejected.
                if (a.Length < 5 || a.Length > 6 || !numbers) break;
                Drag(new Vector3(n[1], n[2], 0), new Vector3(n[3], n[4], 0), (a.Length > 5) ? n[5] : 0.5f);
                return true;
            case "key":
                if (a.Length != 2) break;
                // Press, step, release, step: one frame sees the key held and the next sees it
                // released.
                Host.SetButton(a[1], true);
                Host.Step();
                Host.SetButton(a[1], false);
                Host.Step();
                return true;
            case "hold":
            case "release":
                if (a.Length != 2) break;
                // hold leaves the button down across later commands until a matching release.
                Host.SetButton(a[1], a[0] == "hold");
                Host.Step();
                return true;
            case "type":
                // The raw line is used instead of the tokens so the spacing inside the text
                // survives. Trim then Substring(4) drops the word "type", and the second Trim
                // drops the separator. A bare "type" sets empty text.
                TypeText(line.Trim().Substring(4).Trim());
                return true;
            case "mic":
                if (a.Length != 2 || !numbers) break;
                // Only stores the level; no frame is run, so a following wait or step is what lets
                // the game read it.
                Host.micLevel = n[1];
                return true;
            case "screen":
                PrintScreen();
                return true;
            case "quit":
                // false is what ends Program's read loop.
                return false;
            default:
                Console.WriteLine("unknown command: " + a[0]
                    + " (wait S, press Type.Method [arg], tap X Y [right], drag X1 Y1 X2 Y2 [S], key NAME, hold NAME,"
                    + " release NAME, type TEXT, mic LEVEL, screen, quit)");
                return true;
        }
        // Reached only through a break above, so only a known command with the wrong arguments
        // gets here.
        Console.WriteLine("bad arguments: " + line);
        return true;
    }

    // Clicks the live button wired to Type.Method; an arg picks, among several such buttons, the one whose
    // object has that name.
    static void Press(string key, string arg)
    {
        // sButtons keeps entries from every scene built since RegisterAll; the mButton != null
        // test drops buttons whose objects have been destroyed, using Unity's overloaded null
        // check.
        List<Scenes.ButtonWire> wires = Scenes.sButtons.FindAll(w => w.mKey == key && w.mButton != null
            && (arg == null || w.mButton.gameObject.name == arg));
        if (wires.Count == 0)
        {
            Console.WriteLine("press: no such button " + key + ((arg != null) ? " " + arg : string.Empty));
            return;
        }
        // Among several live matches, the first registered one that is active in the hierarchy
        // wins.
        Scenes.ButtonWire wire = wires.Find(w => w.mButton.gameObject.activeInHierarchy);
        if (wire == null)
        {
            Console.WriteLine("press: " + key + " is not active");
            return;
        }
        // A button that is not interactable is refused here, as a real click on it would do
        // nothing.
        if (!wire.mButton.interactable)
        {
            Console.WriteLine("press: " + key + " is not interactable");
            return;
        }
        // The listeners are called directly rather than through a pointer event, and one frame is
        // then stepped so the handler's effects run before the next command.
        wire.mButton.onClick.Invoke();
        Host.Step();
    }

    /// <summary>
    /// The mouse goes down at from, moves in a straight line over one frame per 1/60 s, and goes up
    /// at to. For seconds 0.5 that is 30 moves of 1/30 of the way each, and the last one, i ==
    /// frames, lands exactly on to.
    /// </summary>
    static void Drag(Vector3 from, Vector3 to, float seconds)
    {
        Host.mousePosition = from;
        Host.SetMouseButton(0, true);
        Host.Step();
        // Math.Max keeps at least one move, so a zero or negative duration still reaches the end
        // point before release.
        int frames = Math.Max(1, (int)Math.Round(seconds * 60));
        for (int i = 1; i <= frames; ++i)
        {
            Host.mousePosition = from + (to - from) * ((float)i / frames);
            Host.Step();
        }
        Host.SetMouseButton(0, false);
        Host.Step();
    }

    // Into the open text field
    static void TypeText(string text)
    {
        // Only the first active InputField in Host.AllObjects order gets the text. It is assigned
        // directly and no frame is stepped.
        foreach (GameObject go in Host.AllObjects)
        {
            InputField field = go.GetComponent<InputField>();
            if (field != null && go.activeInHierarchy)
            {
                field.text = text;
                return;
            }
        }
        Console.WriteLine("type: no open text field");
    }

    /// <summary>
    /// Returns " @(x,y)" in rounded screen pixels, the same space that Host.mousePosition uses, so
    /// a printed point can be passed to tap. Returns nothing when there is no main camera.
    /// </summary>
    static string At(Vector3 world)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return string.Empty;
        }
        Vector3 p = cam.WorldToScreenPoint(world);
        return " @(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")";
    }

    static bool OnScreen(Vector3 world)
    {
        // With no main camera p is (0,0), which passes the inclusive bounds, so every object then
        // counts as on screen.
        Vector3 p = (Camera.main != null) ? Camera.main.WorldToScreenPoint(world) : Vector3.zero;
        return p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height;
    }

    /// <summary>
    /// Gives only the direct parent's name and the object's own name, not the full hierarchy.
    /// </summary>
    static string PathOf(GameObject go)
    {
        Transform parent = go.transform.parent;
        return (parent != null) ? parent.name + "/" + go.name : go.name;
    }

    // What is shown: scene and states, texts, sliders and level icons on screen, the map's centre and balls, the
    // shooter's queue, the buttons one can press
    public static void PrintScreen()
    {
        // A snapshot of active objects is taken once and shared by all three passes, so the output
        // lines follow Host.AllObjects order.
        List<GameObject> live = new List<GameObject>(Host.AllObjects).FindAll(go => go.activeInHierarchy);
        StringBuilder head = new StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (GameObject go in live)
        {
            // For each state machine, every active child that carries a state is appended, giving
            // for example "scene Game, GameLogic state Ready".
            if (go.GetComponent<LogicStateMachine>() == null)
            {
                continue;
            }
            for (int i = 0; i < go.transform.childCount; ++i)
            {
                Transform child = go.transform.GetChild(i);
                if (child.gameObject.activeSelf && child.GetComponent<LogicStateBase>() != null)
                {
                    head.Append(", " + go.name + " state " + child.name);
                }
            }
        }
        Console.WriteLine(head.ToString());

        // Maps each ball to its key in a map's mBallDic so balls print under that key. A ball in
        // no map falls back to its object name. If two maps hold one ball, the later map wins.
        Dictionary<Ball, string> slots = new Dictionary<Ball, string>();
        List<string> queue = new List<string>();
        foreach (GameObject go in live)
        {
            GameMap map = go.GetComponent<GameMap>();
            if (map != null)
            {
                foreach (KeyValuePair<string, Ball> kvp in map.mBallDic)
                {
                    slots[kvp.Value] = kvp.Key;
                }
            }
            Shooter shooter = go.GetComponent<Shooter>();
            // Queue entries are collected in array order, skipping inactive slots and slots that
            // have no sprite yet.
            if (shooter != null && shooter.m_ShootingQueue != null)
            {
                foreach (GameObject q in shooter.m_ShootingQueue)
                {
                    SpriteRenderer sr = q.GetComponent<SpriteRenderer>();
                    if (q.activeInHierarchy && sr != null && sr.sprite != null)
                    {
                        queue.Add(sr.sprite.name);
                    }
                }
            }
        }

        foreach (GameObject go in live)
        {
            Text text = go.GetComponent<Text>();
            TextMesh mesh = go.GetComponent<TextMesh>();
            InputField field = go.GetComponent<InputField>();
            Dropdown dropdown = go.GetComponent<Dropdown>();
            // Precedence: a visible Text (enabled and alpha above 0.01), else a TextMesh, else an
            // InputField's text, else the selected Dropdown option. A hidden Text falls through to
            // the others. An object with none of these gives null and prints nothing.
            string s = (text != null && text.enabled && text.color.a > 0.01f) ? text.text : (mesh != null) ? mesh.text : (field != null) ? field.text
                : (dropdown != null && dropdown.options.Count > 0) ? dropdown.options[dropdown.value].text : null;
            // (a level icon's number is on its "level" line)
            bool iconNumber = go.transform.parent != null && go.transform.parent.GetComponent<LevelIcon>() != null;
            if (!string.IsNullOrEmpty(s) && !iconNumber && OnScreen(go.transform.position))
            {
                // Newlines are escaped as \n so each item stays on one output line.
                Console.WriteLine("text " + PathOf(go) + " \"" + s.Replace("\n", "\\n") + "\"" + At(go.transform.position));
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null && OnScreen(go.transform.position))
            {
                // The value is printed with two decimals and a dot on any locale.
                Console.WriteLine("slider " + PathOf(go) + " " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + At(go.transform.position));
            }
            LevelIcon icon = go.GetComponent<LevelIcon>();
            if (icon != null && OnScreen(go.transform.position))
            {
                // A locked icon is drawn see-through (LevelIcon.UpdateLevelState)
                Console.WriteLine("level " + icon.levelNumber + ((go.GetComponent<SpriteRenderer>().color.a < 1) ? " locked" : " open")
                    + (icon.stars.gameObject.activeSelf ? " " + icon.stars.sprite.name : string.Empty) + At(go.transform.position));
            }
            // The centre is printed only while its sprite renderer is enabled. Balls below are
            // printed whether or not they are on screen.
            if (go.GetComponent<BallCenter>() != null && go.GetComponent<SpriteRenderer>().enabled)
            {
                Console.WriteLine("center" + At(go.transform.position));
            }
            Ball ball = go.GetComponent<Ball>();
            if (ball != null)
            {
                string slot;
                if (!slots.TryGetValue(ball, out slot))
                {
                    slot = go.name;
                }
                Console.WriteLine("ball " + slot + " " + Ball.EnumName(ball.mBallType) + " " + Ball.EnumName(ball.mColorType)
                    + (ball.mSelected ? " selected" : string.Empty) + At(go.transform.position));
            }
        }
        if (queue.Count > 0)
        {
            Console.WriteLine("queue " + string.Join(" ", queue));
        }

        // Each distinct key of a live wired button is listed once, in registration order. Several
        // buttons sharing a key need press's name argument to tell them apart.
        List<string> buttons = new List<string>();
        foreach (Scenes.ButtonWire w in Scenes.sButtons)
        {
            if (w.mButton != null && w.mButton.gameObject.activeInHierarchy && !buttons.Contains(w.mKey))
            {
                buttons.Add(w.mKey);
            }
        }
        // This line is printed even when no button is live, as a bare "buttons ".
        Console.WriteLine("buttons " + string.Join(" ", buttons));
    }
}
