// The example plays Unity's part for MainController: it builds what the scene holds, calls Awake and Start,
// turns a typed line into a button handler, and draws the screen as text.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the object tree that MainController expects, sets its public fields to those objects, and
/// then calls its non-public Awake and Start as Unity would on load. After that, Run turns one text
/// line into a cell toggle, an import pick, a batch of FixedUpdate calls or a reflective call of a
/// public MainController method. Screen renders the resulting state as text. Tests read the cells,
/// items and buttons straight from the readonly fields.
/// </summary>
public class Scene
{
    public readonly MainController Controller;
    public readonly GameObject Panel;
    /// <summary>
    /// Row-major grid of 75 rows by 50 columns: cell (row, col) sits at index row * 50 + col, so
    /// row 3, column 4 is 154.
    /// </summary>
    public readonly Toggle[] Cells = new Toggle[75 * 50];
    public readonly Button[] Buttons;
    public readonly Text[] ItemNames = new Text[12];
    public readonly Image[] ItemPictures = new Image[12];
    public readonly Button[] ItemButtons = new Button[12];

    public Scene()
    {
        GameObject root = new GameObject("MainController");
        Controller = root.AddComponent<MainController>();
        Panel = Child(Child(root, "View"), "Panel");
        // Cells are added as Panel's children in index order, so a depth-first walk of Panel meets
        // the toggles in the same order as Cells.
        for (int i = 0; i < Cells.Length; i++)
        {
            GameObject cell = Child(Panel, "Slay");
            cell.AddComponent<Image>();
            Cells[i] = cell.AddComponent<Toggle>();
        }

        Controller.ImportPanel = Child(root, "ImportPanel");
        Controller.AboutPanel = Child(root, "AboutPanel");
        Controller.Content = Child(Controller.ImportPanel, "Content");
        for (int i = 0; i < 12; i++)
        {
            // 每项：名字 Text 2i，按钮 Image 2i，图片 Image 2i+1，按钮上的文字 Text 2i+1
            GameObject item = Child(Controller.Content, "Item");
            // The children are created in the order Name, Button, Picture, with the button's Text
            // placed under Button; that order gives the depth-first numbering in the comment
            // above.
            ItemNames[i] = Child(item, "Name").AddComponent<Text>();
            GameObject button = Child(item, "Button");
            button.AddComponent<Image>();
            ItemButtons[i] = button.AddComponent<Button>();
            ItemPictures[i] = Child(item, "Picture").AddComponent<Image>();
            Child(button, "Text").AddComponent<Text>();
        }
        // Both panels start hidden, and pick is handled and items are listed only while
        // ImportPanel is shown.
        Controller.ImportPanel.SetActive(false);
        Controller.AboutPanel.SetActive(false);

        // Each assignment sets the controller field and also yields the button, so Buttons keeps
        // this order, which Screen and the tests use when listing shown buttons.
        Buttons = new[] {
            Controller.RunButton = MakeButton(root, "RunButton"),
            Controller.RunOneStepButton = MakeButton(root, "RunOneStepButton"),
            Controller.StopButton = MakeButton(root, "StopButton"),
            Controller.PreviousStepButton = MakeButton(root, "PreviousStepButton"),
            Controller.NextStepButton = MakeButton(root, "NextStepButton"),
            Controller.RandomButton1 = MakeButton(root, "RandomButton1"),
            Controller.RandomButton2 = MakeButton(root, "RandomButton2") };
        // 运行后才出现停止按钮，单步后才出现上一步、下一步
        Controller.StopButton.gameObject.SetActive(false);
        Controller.PreviousStepButton.gameObject.SetActive(false);
        Controller.NextStepButton.gameObject.SetActive(false);
        // Screen prints ShowSteps followed by WholeSteps, so these start values read as 0/0.
        Controller.WholeSteps = MakeText(root, "WholeSteps", "0");
        Controller.ShowSteps = MakeText(root, "ShowSteps", "0/");
        Controller.SpeedText = MakeText(root, "SpeedText", "4");

        // Awake comes before Start, as in Unity, and both run only after every field above is set.
        Send("Awake");
        Send("Start");
    }

    // 一行命令：处理函数名加参数，或 cell R C、pick I、tick N；不认识的行返回 false
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ');
        // Each word after the first becomes its value if it is a non-negative int, and -1
        // otherwise; cell 3 x gives [3, -1].
        int[] numbers = words.Skip(1).Select(word => int.TryParse(word, out int number) && number >= 0 ? number : -1).ToArray();
        // One bad or missing argument makes the whole line unnumbered, and so unfit for every
        // numeric branch.
        bool numbered = numbers.Length > 0 && numbers.All(number => number >= 0);
        if (words[0] == "cell" && numbered && numbers.Length == 2 && numbers[1] < 50)
        {
            // XOR with true flips the toggle, so repeating the same cell line draws the cell and
            // then erases it.
            Cells[numbers[0] * 50 + numbers[1]].isOn ^= true;
            return true;
        }
        // Only items whose parent GameObject is shown count, so a pick of an item hidden by the
        // current tab is not handled here.
        if (words[0] == "pick" && numbered && numbers.Length == 1
            && Controller.ImportPanel.activeSelf && ItemButtons[numbers[0]].transform.parent.gameObject.activeSelf)
        {
            ItemButtons[numbers[0]].onClick.Invoke();
            return true;
        }
        if (words[0] == "tick" && numbered && numbers.Length == 1)
        {
            for (int i = 0; i < numbers[0]; i++)
            {
                Send("FixedUpdate");
            }
            return true;
        }
        // DeclaredOnly keeps inherited public members of MonoBehaviour and Component from being
        // called by name.
        MethodInfo handler = typeof(MainController).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // parameter is null both when no handler was found and when the handler takes no
        // parameters, which is why the first branch also checks handler.
        Type parameter = handler?.GetParameters().FirstOrDefault()?.ParameterType;
        if (handler != null && parameter == null && words.Length == 1)
        {
            // An exception thrown inside the handler arrives wrapped in TargetInvocationException,
            // which is why Program.cs prints InnerException.
            handler.Invoke(Controller, null);
        }
        else if (parameter == typeof(int) && numbered && numbers.Length == 1)
        {
            handler.Invoke(Controller, new object[] { numbers[0] });
        }
        else if (parameter == typeof(string) && words.Length > 1)
        {
            // A string handler gets the rest of the trimmed line after the first space, spaces
            // included: rule x = 2, y = 1 passes x = 2, y = 1.
            handler.Invoke(Controller, new object[] { line.Trim().Split(' ', 2)[1] });
        }
        else
        {
            return false;
        }
        return true;
    }

    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine($"steps {Controller.ShowSteps.text}{Controller.WholeSteps.text}  speed {Controller.SpeedText.text}  zoom x{Panel.transform.localScale.x}");
        screen.AppendLine("panels: " + Shown(Controller.ImportPanel, Controller.AboutPanel));
        screen.AppendLine("buttons: " + Shown(Buttons.Select(button => button.gameObject).ToArray()));
        // Items appear only while the import panel is shown and their item object is active; a
        // missing sprite prints as empty brackets.
        for (int i = 0; i < 12 && Controller.ImportPanel.activeSelf; i++)
        {
            if (ItemButtons[i].transform.parent.gameObject.activeSelf)
            {
                screen.AppendLine($"  pick {i}: {ItemNames[i].text} [{ItemPictures[i].sprite?.name}]");
            }
        }
        for (int row = 0; row < 75; row++)
        {
            screen.AppendLine(new string(Cells.Skip(row * 50).Take(50).Select(cell => cell.isOn ? '#' : '.').ToArray()));
        }
        return screen.ToString();
    }

    // Unity 按名字调用 MonoBehaviour 的 Awake、Start、FixedUpdate
    private void Send(string message)
    {
        // Only non-public instance methods are searched, so the message has to be declared
        // non-public on MainController.
        typeof(MainController).GetMethod(message, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Controller, null);
    }

    private static string Shown(params GameObject[] objects)
    {
        string shown = string.Join(" ", objects.Where(shownObject => shownObject.activeSelf).Select(shownObject => shownObject.name));
        return shown == "" ? "none" : shown;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Setting parent appends to the parent's children list, so siblings keep their creation
        // order.
        child.transform.parent = parent.transform;
        return child;
    }

    private static Button MakeButton(GameObject root, string name)
    {
        GameObject button = Child(root, name);
        button.AddComponent<Image>();
        return button.AddComponent<Button>();
    }

    private static Text MakeText(GameObject root, string name, string text)
    {
        Text label = Child(root, name).AddComponent<Text>();
        label.text = text;
        return label;
    }
}
