// Each job of MainController, run through the scene that the example builds and the handlers it calls.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests MainController through a fresh Scene per test, driving it only with the same text lines
/// that Program.cs accepts and checking cells, texts, buttons and scales afterwards. Boards are
/// compared as ascending lists of cell indices. Cleared gives each test a known empty board to draw
/// on.
/// </summary>
public class MainControllerTests
{
    /// <summary>
    /// Uses the same row-major layout as Scene.Cells, so At(34, 23) is 1723.
    /// </summary>
    private static int At(int row, int col) => row * 50 + col;

    /// <summary>
    /// Indices come out ascending, so expected arrays must be in ascending order too.
    /// </summary>
    private static int[] Live(Scene scene) => Enumerable.Range(0, 3750).Where(i => scene.Cells[i].isOn).ToArray();

    private static string[] ShownButtons(Scene scene) => scene.Buttons.Where(button => button.gameObject.activeSelf).Select(button => button.name).ToArray();

    private static string Steps(Scene scene) => scene.Controller.ShowSteps.text + scene.Controller.WholeSteps.text;

    /// <summary>
    /// Every custom board starts from ClearAll, and each cell line is asserted as accepted so that
    /// a bad coordinate fails here.
    /// </summary>
    private static Scene Cleared(params int[] cells)
    {
        Scene scene = new Scene();
        scene.Run("ClearAll");
        foreach (int cell in cells)
        {
            Assert.True(scene.Run($"cell {cell / 50} {cell % 50}"));
        }
        return scene;
    }

    [Fact]
    public void StartShowsTheDefaultPatternAndTheFirstTab()
    {
        Scene scene = new Scene();
        // classicArr[4]: x = 3, y = 5, "2o$b2o3$3o", placed as rule places it (row y - 1 from initY = 35, initX = 23)
        Assert.Equal(new[] { At(34, 23), At(34, 24), At(35, 24), At(35, 25), At(38, 23), At(38, 24), At(38, 25) }, Live(scene));
        string[] names = { "方块", "面包", "蜂巢", "大船", "小船", "花", "池塘", "蛇", "航空母舰", "独木舟", "芒果", "鸭子" };
        Assert.Equal(names, scene.ItemNames.Select(text => text.text));
        // When the image file is absent, Resources.Load gives null and this line throws.
        Assert.Equal(names, scene.ItemPictures.Select(image => image.sprite.name));
        Assert.Equal("0/0", Steps(scene));
        Assert.False(scene.Controller.ImportPanel.activeSelf);
    }

    [Fact]
    public void CellClicksDrawAndErase()
    {
        Scene scene = Cleared(At(3, 4));
        Assert.Equal(new[] { At(3, 4) }, Live(scene));
        scene.Run("cell 3 4");
        Assert.Empty(Live(scene));
    }

    [Fact]
    public void OneStepFollowsB3S23AtCornersEdgesAndMiddle()
    {
        // Blocks are still lifes, so after one step all four corner blocks show up again in full.
        int[] blocks = { At(0, 0), At(0, 1), At(1, 0), At(1, 1), At(0, 48), At(0, 49), At(1, 48), At(1, 49),
            At(73, 0), At(73, 1), At(74, 0), At(74, 1), At(73, 48), At(73, 49), At(74, 48), At(74, 49) };
        // 四角缺了角上一格的方块、贴着四边和在中间的加号、一个孤立细胞
        int[] corners = { At(0, 0), At(0, 49), At(74, 0), At(74, 49) };
        Scene scene = Cleared(blocks.Except(corners).Concat(new[] { At(0, 20), At(0, 21), At(0, 22), At(74, 30), At(74, 31), At(74, 32),
            At(20, 0), At(21, 0), At(22, 0), At(30, 49), At(31, 49), At(32, 49),
            At(44, 25), At(45, 24), At(45, 25), At(45, 26), At(46, 25), At(50, 10) }).ToArray());
        scene.Run("RunOneStep");
        // Edge blinkers turn a quarter and lose the cell that would fall off the board: row 0,
        // columns 20 to 22, becomes only (0,21) and (1,21), so nothing wraps. The plus becomes its
        // 3x3 ring, and the lone cell dies.
        int[] next = { At(0, 21), At(1, 21), At(73, 31), At(74, 31), At(21, 0), At(21, 1), At(31, 48), At(31, 49),
            At(44, 24), At(44, 25), At(44, 26), At(45, 24), At(45, 26), At(46, 24), At(46, 25), At(46, 26) };
        // Each corner L restores its block because the missing corner cell has exactly three live
        // neighbours; OrderBy matches the ascending order of Live.
        Assert.Equal(blocks.Concat(next).OrderBy(cell => cell), Live(scene));
        Assert.Equal("1/1", Steps(scene));
    }

    [Fact]
    public void RunGoesAtTheSetSpeedUntilStopped()
    {
        Scene scene = new Scene();
        scene.Run("BeginRun");
        Assert.Equal(new[] { "RunButton", "StopButton" }, ShownButtons(scene));
        // At the starting speed 4, twelve ticks bring no generation and the thirteenth brings the
        // first.
        scene.Run("tick 12");
        Assert.Equal("0/0", Steps(scene));
        scene.Run("tick 1");
        Assert.Equal("1/1", Steps(scene));
        // After SpeedUp, three more ticks are enough for the next generation.
        scene.Run("SpeedUp");
        scene.Run("tick 3");
        Assert.Equal("2/2", Steps(scene));
        scene.Run("StopRun");
        Assert.Equal(new[] { "RunButton", "RunOneStepButton", "PreviousStepButton", "NextStepButton", "RandomButton1", "RandomButton2" }, ShownButtons(scene));
        scene.Run("tick 100");
        Assert.Equal("2/2", Steps(scene));
    }

    [Fact]
    public void SpeedStepsBetweenOneFourAndTwenty()
    {
        Scene scene = new Scene();
        // Speed has the three levels 1, 4 and 20, and a press past either end leaves it unchanged.
        Assert.Equal(new[] { "20", "20", "4", "1", "1" }, new[] { "SpeedUp", "SpeedUp", "SpeedDown", "SpeedDown", "SpeedDown" }
            .Select(line => { scene.Run(line); return scene.Controller.SpeedText.text; }));
    }

    [Fact]
    public void HistoryWalksBackAndForth()
    {
        Scene scene = new Scene();
        int[] first = Live(scene);
        scene.Run("PreviousStep");
        Assert.Equal(first, Live(scene));
        Assert.Equal("0/0", Steps(scene));
        scene.Run("RunOneStep");
        int[] second = Live(scene);
        scene.Run("RunOneStep");
        int[] third = Live(scene);
        scene.Run("PreviousStep");
        Assert.Equal(second, Live(scene));
        // Going back changes only the shown count; the total stays 2.
        Assert.Equal("1/2", Steps(scene));
        scene.Run("PreviousStep");
        // The second of these presses comes at step 0 and has no effect.
        scene.Run("PreviousStep");
        Assert.Equal(first, Live(scene));
        Assert.Equal("0/2", Steps(scene));
        scene.Run("NextStep");
        scene.Run("NextStep");
        Assert.Equal(third, Live(scene));
        Assert.Equal("2/2", Steps(scene));
    }

    [Fact]
    public void BackToInitRestoresTheFirstGenerationAndClearAllEmpties()
    {
        Scene scene = new Scene();
        int[] first = Live(scene);
        scene.Run("RunOneStep");
        scene.Run("RunOneStep");
        scene.Run("BackToInit");
        Assert.Equal(first, Live(scene));
        Assert.Equal("0/0", Steps(scene));
        scene.Run("RunOneStep");
        scene.Run("ClearAll");
        Assert.Empty(Live(scene));
        Assert.Equal("0/0", Steps(scene));
    }

    [Fact]
    public void RandomCellsFallInTheMiddleArea()
    {
        Scene scene = Cleared();
        scene.Run("RandomCreate5Cells");
        Assert.Equal(5, Live(scene).Length);
        scene.Run("RandomCreate20Cells");
        Assert.Equal(25, Live(scene).Length);
        // Every random cell lies in rows 23 to 52 and columns 15 to 34, and the count of 25 shows
        // that the second batch added to the first without overlap.
        Assert.All(Live(scene), cell => { Assert.InRange(cell / 50, 23, 52); Assert.InRange(cell % 50, 15, 34); });
    }

    [Fact]
    public void ZoomScalesTheBoard()
    {
        Scene scene = new Scene();
        scene.Run("IncreasePanel");
        Assert.Equal(new Vector3(5, 5, 1), scene.Panel.transform.localScale);
        scene.Run("MiddlePanel");
        // Each zoom sets an absolute scale, so Middle after Increase gives 2 rather than a product
        // of 5.
        Assert.Equal(new Vector3(2, 2, 1), scene.Panel.transform.localScale);
        scene.Run("DecreasePanel");
        Assert.Equal(new Vector3(1, 1, 1), scene.Panel.transform.localScale);
    }

    [Fact]
    public void ImportTabsShowTheirPatternsAndPlaceThePickedOneCentred()
    {
        Scene scene = new Scene();
        scene.Run("ShowImportPanel");
        Assert.True(scene.Controller.ImportPanel.activeSelf);
        string[][] tabs = {
            new[] { "方块", "面包", "蜂巢", "大船", "小船", "花", "池塘", "蛇", "航空母舰", "独木舟", "芒果", "鸭子" },
            new[] { "信号灯(T=2)", "蟾蜍(T=2)", "烽火(T=2)", "脉冲星(T=3)", "慨影(T=15)" },
            new[] { "滑翔机(T=4)", "太空船(T=4)" },
            new[] { "蜂王梭(T=30)", "高斯帕滑翔机枪(T=30)" } };
        // Tabs run from last to first, so each switch has to reshow items that the smaller
        // previous tab hid.
        for (int tab = 3; tab >= 0; tab--)
        {
            scene.Run("ChooseImportIndex " + tab);
            int[] shown = Enumerable.Range(0, 12).Where(i => scene.ItemButtons[i].transform.parent.gameObject.activeSelf).ToArray();
            Assert.Equal(tabs[tab], shown.Select(i => scene.ItemNames[i].text));
            // Picture names are the item names with the part from the parenthesis on removed:
            // 脉冲星(T=3) gives 脉冲星.
            Assert.Equal(tabs[tab].Select(name => name.Split('(')[0]), shown.Select(i => scene.ItemPictures[i].sprite.name));
        }

        // The step comes first so that the check below shows importing resets the counter to 0/0.
        scene.Run("RunOneStep");
        scene.Run("ChooseImportIndex 1");
        Assert.True(scene.Run("pick 3"));
        int[] pulsar = Live(scene);
        Assert.Equal(48, pulsar.Length);
        // The 48 cells span rows 30 to 42 and columns 18 to 30, a 13 by 13 box centred on row 36,
        // column 24.
        Assert.Equal((30, 42, 18, 30), (pulsar.Min(cell => cell / 50), pulsar.Max(cell => cell / 50), pulsar.Min(cell => cell % 50), pulsar.Max(cell => cell % 50)));
        Assert.Equal("0/0", Steps(scene));
    }

    [Fact]
    public void QuickImportsPlaceTheFiveClassics()
    {
        Scene scene = new Scene();
        // The counts drop from 6 to 5, so each import replaces the board instead of adding to it;
        // item 4 gives the 7 cells of the start pattern.
        Assert.Equal(new[] { 6, 6, 5, 20, 7 }, Enumerable.Range(0, 5).Select(i => { scene.Run("ImportItem " + i); return Live(scene).Length; }));
    }

    [Fact]
    public void MalformedFormulaLogsTheFormatError()
    {
        Scene scene = new Scene();
        TextWriter log = Console.Error;
        StringWriter captured = new StringWriter();
        // Console.Error is process-wide, so it is swapped to capture the message and restored in
        // finally.
        Console.SetError(captured);
        try
        {
            scene.Run("rule x = 2, y = 1, rule = B3/S23ob!");
        }
        finally
        {
            Console.SetError(log);
        }
        Assert.Contains("公式格式错误！！", captured.ToString());
    }

    [Fact]
    public void AboutPanelShowsAndQuitEndsTheGame()
    {
        Scene scene = new Scene();
        scene.Run("ShowAboutPanel");
        Assert.True(scene.Controller.AboutPanel.activeSelf);
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        scene.Run("QuitGame");
        // Unsubscribing keeps this handler off the static event for later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
