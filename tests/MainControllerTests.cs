// Each job of MainController, run through the scene that the example builds and the handlers it calls.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainControllerTests
{
    private static int At(int row, int col) => row * 50 + col;

    private static int[] Live(Scene scene) => Enumerable.Range(0, 3750).Where(i => scene.Cells[i].isOn).ToArray();

    private static string Steps(Scene scene) => scene.Controller.ShowSteps.text + scene.Controller.WholeSteps.text;

    [Fact]
    public void StartShowsTheDefaultPatternAndTheFirstTab()
    {
        Scene scene = new Scene();
        // classicArr[4]: x = 3, y = 5, "2o$b2o3$3o", placed as rule places it (row y - 1 from initY = 35, initX = 23)
        Assert.Equal(new[] { At(34, 23), At(34, 24), At(35, 24), At(35, 25), At(38, 23), At(38, 24), At(38, 25) }, Live(scene));
        string[] names = { "方块", "面包", "蜂巢", "大船", "小船", "花", "池塘", "蛇", "航空母舰", "独木舟", "芒果", "鸭子" };
        Assert.Equal(names, scene.ItemNames.Select(text => text.text));
        Assert.Equal(names, scene.ItemPictures.Select(image => image.sprite.name));
        Assert.Equal("0/0", Steps(scene));
        Assert.False(scene.Controller.ImportPanel.activeSelf);
    }
}
