// The player's commands, as the example reads them: taps and presses on buttons and on the screen,
// waiting, typing, toggles, calls of a scene handler that no button of this example wires, and
// printing what the scene shows and what is saved.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

/// <summary>
/// Reads one command line at a time and drives the scene through EngineHost. Between lines it keeps
/// only one piece of state: the button held by "press" until the next "release".
/// </summary>
public static class Commands
{
    /// <summary>
    /// Holds the button picked by the last "press", or null when that press named no button or
    /// nothing is held. "release" reads it and clears it, so a second "release" invokes no handler.
    /// </summary>
    static Button pressed;

    /// <summary>Runs one command line; false on "quit".</summary>
    public static bool Run(string line)
    {
        // Splits into at most three words, so the third keeps its inner spaces: "type NameInput
        // Big Bob" puts "Big Bob" in the field. RemoveEmptyEntries drops runs of spaces.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line does nothing and keeps the session running.
        if (words.Length == 0) return true;
        // arg is null for a one-word command. Commands that need it then throw in the parse or the
        // lookup, and Program prints the line with the message.
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                // Invariant culture makes "0.5" parse the same on every locale. The seconds are
                // handed to EngineHost.Run.
                EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                // An optional third word picks among buttons that share a name, counting from 1:
                // "click SelectANewColor 3" presses the third colour button found.
                Click(arg, words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "press":
                // The pointer goes down at the screen centre, with the named button as the pressed
                // object. With no name, nothing is pressed, and "release" only lifts the pointer.
                pressed = arg == null ? null : FindButton(arg, 1);
                EngineHost.PointerDown(ScreenPoint(null), pressed ? pressed.gameObject : null);
                break;
            case "release":
                EngineHost.PointerUp();
                Button released = pressed;
                pressed = null;
                // The button's click runs inside the frame that follows the lift, as a release
                // over it would. If the press found no button, null is passed and the frame runs
                // with no handler.
                EngineHost.Frame(released ? released.onClick.Invoke : null);
                break;
            case "tap":
                // Taps the upper quarter, the lower quarter or the centre with no object under the
                // pointer, then runs one frame.
                EngineHost.PointerDown(ScreenPoint(arg), null);
                EngineHost.PointerUp();
                EngineHost.Frame();
                break;
            case "type":
                // Sets the text directly. With no third word the field is cleared.
                Find<InputField>(arg).text = words.Length > 2 ? words[2] : "";
                break;
            case "toggle":
                // Any third word other than "on", or none at all, switches the toggle off.
                Find<Toggle>(arg).isOn = words.Length > 2 && words[2] == "on";
                break;
            case "call":
                Call(arg, words.Length > 2 ? words[2] : null);
                break;
            case "show":
                Show();
                break;
            case "prefs":
                foreach (string entry in PlayerPrefs.Describe()) Console.WriteLine(entry);
                break;
            default:
                // Unknown words are reported but still return true, so the loop goes on.
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    /// <summary>Presses and releases the n-th active button of that name, which becomes the selected object.</summary>
    public static void Click(string name, int n = 1)
    {
        // FindButton throws before any pointer event when fewer than n enabled buttons carry the
        // name.
        Button button = FindButton(name, n);
        // Unlike "press", this always presses over the found button and always runs its onClick.
        EngineHost.PointerDown(ScreenPoint(null), button.gameObject);
        EngineHost.PointerUp();
        EngineHost.Frame(button.onClick.Invoke);
    }

    static Vector3 ScreenPoint(string half)
    {
        // Worked example with a screen height of 800: "top" gives 600, "bottom" gives 200, and
        // anything else, null included, gives 400. x is always the middle of the width.
        float y = half == "top" ? Screen.height * 0.75f : half == "bottom" ? Screen.height * 0.25f : Screen.height * 0.5f;
        return new Vector3(Screen.width / 2f, y, 0);
    }

    static Button FindButton(string name, int n)
    {
        // Matches on the object name and the enabled flag. n counts in the order FindObjectsOfType
        // returns.
        Button[] buttons = Object.FindObjectsOfType(typeof(Button)).Cast<Button>().Where(b => b.name == name && b.enabled).ToArray();
        // The message reads, for example, "no active button GoToPlay #2".
        if (buttons.Length < n) throw new ArgumentException("no active button " + name + (n > 1 ? " #" + n : ""));
        return buttons[n - 1];
    }

    static T Find<T>(string name) where T : Component
    {
        // Takes the first component of type T with that name. Unlike FindButton, the enabled flag
        // is not checked.
        T found = Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(c => c.name == name);
        if (found == null) throw new ArgumentException("no active " + typeof(T).Name + " " + name);
        return found;
    }

    /// <summary>Calls a public method of the first active component of that type, as a scene's event would.</summary>
    public static void Call(string target, string arg)
    {
        // The target reads "TypeName.MethodName", e.g. "Manager.Restart".
        string[] parts = target.Split('.');
        // Compares the runtime type's short name, not a namespace-qualified one. The first
        // component found wins.
        Component component = Object.FindObjectsOfType(typeof(Component)).Cast<Component>().FirstOrDefault(c => c.GetType().Name == parts[0]);
        if (component == null) throw new ArgumentException("no active " + parts[0]);
        // Takes the first public method of that name with no parameters when arg is null, or with
        // one parameter when arg is given. First throws when none fits.
        MethodInfo method = component.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
        // Converts the text to the parameter's type with invariant culture, so "3" reaches an int
        // parameter as 3.
        object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        try
        {
            // Reflection wraps an exception thrown by the method itself. Only the inner exception
            // is logged, so a failing handler does not end the command loop.
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    static void Show()
    {
        // Prints the scene, then every Text (empty ones included), each non-empty TextMesh, each
        // Image with a sprite, and the names of enabled buttons.
        Console.WriteLine("scene: " + EngineHost.ActiveScene);
        foreach (Text text in Object.FindObjectsOfType(typeof(Text)).Cast<Text>())
        {
            Console.WriteLine(text.name + ": " + text.text);
        }
        foreach (TextMesh text in Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>().Where(t => t.text != ""))
        {
            Console.WriteLine(text.name + ": " + text.text);
        }
        // The implicit bool check skips Images that have no sprite.
        foreach (Image image in Object.FindObjectsOfType(typeof(Image)).Cast<Image>().Where(i => i.sprite))
        {
            Console.WriteLine(image.name + ": sprite " + image.sprite.name);
        }
        Console.WriteLine("buttons: " + string.Join(", ", Object.FindObjectsOfType(typeof(Button)).Cast<Button>().Where(b => b.enabled).Select(b => b.name)));
    }
}
