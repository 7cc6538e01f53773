/*
 * Runs Conway's Game of Life (birth on exactly 3 neighbours, survival on 2 or 3) on a grid of UI
 * toggles that holds m rows of n columns in row-major order, so cell (row, col) is index row * n +
 * col. Each generation is computed from the newest entry of historyList, written into the toggles
 * and appended, so historyList[0] is the starting pattern. The step buttons browse earlier entries
 * by an offset from currentStep. Generations come from FixedUpdate while running, or from the
 * single-step button. Patterns are parsed from run-length strings, centred, and placed after
 * clearing history, and the import panel's tabs rebind its buttons to those strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Awake looks up the child View/Panel, so this component needs that hierarchy under it.
/// </summary>
public class MainController : MonoBehaviour
{
    // 面板区
    public GameObject ImportPanel;
    public GameObject AboutPanel;

    // 按钮区
    public Button RunButton;
    public Button RunOneStepButton;    // 单步执行
    public Button StopButton;
    public Button PreviousStepButton;
    public Button NextStepButton;
    public Button RandomButton1;
    public Button RandomButton2;

    // 显示区
    public Text WholeSteps;
    public Text ShowSteps;
    /// <summary>
    /// FixedUpdate advances generations only while this is true; BeginRun and StopRun set it
    /// together with the button visibility.
    /// </summary>
    private bool ifRun = false;
    public Text SpeedText;
    /// <summary>
    /// m and n must match the number of cells under View/Panel, because neighbour indices, random
    /// placement and import centring are all computed from them rather than from CellList.Count.
    /// </summary>
    private int m = 75; // 行
    private int n = 50; // 列
    /// <summary>
    /// Multiplies accumulated delta time, so higher values give more generations per second;
    /// SpeedUp and SpeedDown set only 1, 4 and 20, and the starting 4 is expected to match
    /// SpeedText.
    /// </summary>
    private float speed = 4;

    // 公用模块
    private float time = 0;
    /// <summary>
    /// Index in historyList of the newest generation; it stays 0 until a snapshot exists and a
    /// first step has been appended.
    /// </summary>
    private int currentStep = 0; // 当前演化步
    /// <summary>
    /// Each entry is a full snapshot with one bool per cell in CellList order, and entry k is
    /// generation k; CalculateResult stops appending at 10000 entries.
    /// </summary>
    private List<List<bool>> historyList = new List<List<bool>>();
    /// <summary>
    /// How many steps back from currentStep the displayed snapshot is, where 0 means the newest;
    /// running, stepping and clearing all reset it.
    /// </summary>
    private int getPreviousTimes = 0; // 当按上一步按钮时用来记录当前是第几步


    // 单元格layout面板区
    private List<Image> CellList = new List<Image>();
    /// <summary>
    /// Parallel to CellList, so index i in both refers to the same cell.
    /// </summary>
    private List<Toggle> CellToggles = new List<Toggle>();
    private GameObject CellPanel; // 动态调整单元格的布局组件
    /// <summary>
    /// Images whose names lack "Slay"; they are only collected here.
    /// </summary>
    private List<Image> BornList = new List<Image>();
    private Image[] Cells;


    // 导入格式面板区
    private string[] classicArr = new string[] {
        "x = 4, y = 4, rule = B3/S232o$o$3bo$2b2o!",
        "x = 4, y = 2, rule = B3/S23b3o$3o!",
        "x = 3, y = 3, rule = B3/S23bo$2bo$3o!",                                  //滑翔机
        "x = 3, y = 16, rule = B3/S23bo$obo3$3o$3o$bo3$bo$3o$3o3$obo$bo!",
        "x = 3, y = 5, rule = B3/S232o$b2o3$3o!"
    };

    /// <summary>
    /// Indexed by tab and then by item, in the same order as nameArr and formulaArr;
    /// ImportContentIndex reads all three with the same indices.
    /// </summary>
    private List<Sprite[]> imgList = new List<Sprite[]>(); // 4个板块，12+5+2+2
    private string[][] nameArr = new string[4][];
    private string[] name_0 = new string[] { "方块", "面包", "蜂巢", "大船", "小船", "花", "池塘", "蛇", "航空母舰", "独木舟", "芒果", "鸭子" };
    private string[] name_1 = new string[] { "信号灯(T=2)", "蟾蜍(T=2)", "烽火(T=2)", "脉冲星(T=3)", "慨影(T=15)" }; // 震荡状态
    private string[] name_2 = new string[] { "滑翔机(T=4)", "太空船(T=4)" }; // 移动震荡
    private string[] name_3 = new string[] { "蜂王梭(T=30)", "高斯帕滑翔机枪(T=30)" }; // 经典图案
    private string[][] formulaArr = new string[4][];
    private string[] formula_0 = new string[] {
        "x = 2, y = 2, rule = B3/S232o$2o!",
        "x = 4, y = 4, rule = B3/S23b2o$o2bo$bobo$2bo!",
        "x = 4, y = 3, rule = B3/S23b2o$o2bo$b2o!",
        "x = 3, y = 3, rule = B3/S23b2o$obo$2o!",
        "x = 3, y = 3, rule = B3/S232o$obo$bo!",
        "x = 3, y = 3, rule = B3/S23bo$obo$bo!",
        "x = 4, y = 4, rule = B3/S23b2o$o2bo$o2bo$b2o!",
        "x = 4, y = 2, rule = B3/S232obo$ob2o!",
        "x = 4, y = 3, rule = B3/S232o$o2bo$2b2o!",
        "x = 5, y = 5, rule = B3/S233b2o$4bo$3bo$obo$2o!",
        "x = 5, y = 4, rule = B3/S23b2o$o2bo$bo2bo$2b2o!",
        "x = 5, y = 6, rule = B3/S232b2o$bo2bo$bob2o$2obo$o2bo$b2o!" };
    private string[] formula_1 = new string[] {
        "x = 3, y = 1, rule = B3/S233o!",
        "x = 4, y = 2, rule = B3/S23b3o$3o!",
        "x = 4, y = 4, rule = B3/S232o$2o$2b2o$2b2o!",
        "x = 13, y = 13, rule = B3/S232b3o3b3o2$o4bobo4bo$o4bobo4bo$o4bobo4bo$2b3o3b3o2$2b3o3b3o$o4bobo4bo$o4bobo4bo$o4bobo4bo2$2b3o3b3o!",
        "x = 3, y = 16, rule = B3/S23bo$obo3$3o$3o$bo3$bo$3o$3o3$obo$bo!" };
    private string[] formula_2 = new string[] {
        "x = 3, y = 3, rule = B3/S23bo$2bo$3o!",
        "x = 5, y = 4, rule = B3/S23b2o$4o$2ob2o$2b2o!" };
    private string[] formula_3 = new string[] {
        "x = 22, y = 7, rule = B3/S239bo$7bobo$6bobo$2o3bo2bo11b2o$2o4bobo11b2o$7bobo$9bo!",
        "x = 36, y = 9, rule = B3/S2324bo$22bobo$12b2o6b2o12b2o$11bo3bo4b2o12b2o$2o8bo5bo3b2o$2o8bo3bob2o4bobo$10bo5bo7bo$11bo3bo$12b2o!" };
    /// <summary>
    /// Scratch list refilled by ResolveOneRow on every call, and returned by reference.
    /// </summary>
    private List<List<bool>> rowBoolList = new List<List<bool>>(); // 一行解析出的各行结果集合
    private int importIndex;
    public GameObject Content;
    private Image[] importImageArr;
    private Text[] importTextArr;
    private Button[] importButtonArr;

    // 系统构造方法
    private void Awake()
    {
        CellPanel = transform.Find("View/Panel").gameObject;
        // GetComponentsInChildren returns the Images in hierarchy order, which fixes the row-major
        // cell order that every index calculation depends on.
        Cells = transform.Find("View/Panel").GetComponentsInChildren<Image>();

        print("len: " + Cells.Length);
        for (int i = 0; i < Cells.Length; i++)
        {
            // Only images whose names contain "Slay" become grid cells.
            if (Cells[i].name.IndexOf("Slay") > -1)
            {
                CellList.Add(Cells[i]);
            }
            else
            {
                BornList.Add(Cells[i]);
            }
        }
        for (int i = 0; i < CellList.Count; i++)
        {
            CellToggles.Add(CellList[i].GetComponent<Toggle>());
        }
        // Must run after CellToggles is filled, because rule writes the startup pattern straight
        // into the toggles.
        rule(classicArr[4]);

        // These arrays are captured once here, so later deactivating item slots does not shift the
        // indices that ImportContentIndex uses.
        importImageArr = Content.GetComponentsInChildren<Image>();
        importTextArr = Content.GetComponentsInChildren<Text>();
        importButtonArr = Content.GetComponentsInChildren<Button>();

    }

    void Start()
    {
        // The tab tables are filled here, before ChooseImportIndex reads them at the end of Start.
        nameArr[0] = name_0;
        nameArr[1] = name_1;
        nameArr[2] = name_2;
        nameArr[3] = name_3;
        formulaArr[0] = formula_0;
        formulaArr[1] = formula_1;
        formulaArr[2] = formula_2;
        formulaArr[3] = formula_3;
        Sprite block = Resources.Load<Sprite>("稳定状态/方块");
        Sprite bread = Resources.Load<Sprite>("稳定状态/面包");
        Sprite bee = Resources.Load<Sprite>("稳定状态/蜂巢");
        Sprite bs = Resources.Load<Sprite>("稳定状态/大船");
        Sprite ss = Resources.Load<Sprite>("稳定状态/小船");
        Sprite flower = Resources.Load<Sprite>("稳定状态/花");
        Sprite pond = Resources.Load<Sprite>("稳定状态/池塘");
        Sprite snake = Resources.Load<Sprite>("稳定状态/蛇");
        Sprite ac = Resources.Load<Sprite>("稳定状态/航空母舰");
        Sprite canoe = Resources.Load<Sprite>("稳定状态/独木舟");
        Sprite mango = Resources.Load<Sprite>("稳定状态/芒果");
        Sprite duck = Resources.Load<Sprite>("稳定状态/鸭子");
        // The sprite order must match name_0 and formula_0, because the three arrays are paired by
        // index.
        Sprite[] list_0 = new Sprite[] { block, bread, bee, bs, ss, flower, pond, snake, ac, canoe, mango, duck };
        imgList.Add(list_0);

        Sprite light = Resources.Load<Sprite>("震荡状态/信号灯");
        Sprite toad = Resources.Load<Sprite>("震荡状态/蟾蜍");
        Sprite beacon = Resources.Load<Sprite>("震荡状态/烽火");
        Sprite pulsar = Resources.Load<Sprite>("震荡状态/脉冲星");
        Sprite koks = Resources.Load<Sprite>("震荡状态/慨影");

        Sprite[] list_1 = new Sprite[] { light, toad, beacon, pulsar, koks };
        imgList.Add(list_1);

        Sprite glider = Resources.Load<Sprite>("移动震荡/滑翔机");
        Sprite spaceship = Resources.Load<Sprite>("移动震荡/太空船");
        Sprite[] list_2 = new Sprite[] { glider, spaceship };
        imgList.Add(list_2);

        Sprite queenBeeShuttle = Resources.Load<Sprite>("经典图案/蜂王梭");
        Sprite gun = Resources.Load<Sprite>("经典图案/高斯帕滑翔机枪");
        Sprite[] list_3 = new Sprite[] { queenBeeShuttle, gun };
        imgList.Add(list_3);

        // Shows the first tab at startup. This relies on importButtonArr, which Awake has already
        // filled.
        ChooseImportIndex(0);
    }

    private void FixedUpdate()
    {
        if (ifRun)
        {
            // 时间每增加1，展示一次演化公式
            time = time + Time.deltaTime * speed;
            // The accumulator passes 1 once delta time times speed adds up past 1; at speed 4 that
            // is about a quarter second, and resetting to 0 drops any excess.
            if (time > 1)
            {
                CalculateResult();
                time = 0;
            }
        }
    }

    /* 下面是所有的点击响应 */
    public void BeginRun()
    {
        // Before the first generation, the current board is stored as entry 0, so CalculateResult
        // has a snapshot to start from.
        if (currentStep == 0)
        {
            historyList.Add(getCurrentLives());
        }

        if (!ifRun)
        {
            StopButton.gameObject.SetActive(true);
        }

        ifRun = true;
        getPreviousTimes = 0;
        RunButton.gameObject.GetComponent<Image>().color = Color.grey;
        PreviousStepButton.gameObject.SetActive(false);
        NextStepButton.gameObject.SetActive(false);
        RandomButton1.gameObject.SetActive(false);
        RandomButton2.gameObject.SetActive(false);
        RunOneStepButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes one generation from the newest snapshot, even if an older one is on screen, because
    /// getPreviousTimes is reset first.
    /// </summary>
    public void RunOneStep()
    {
        if (currentStep == 0)
        {
            historyList.Add(getCurrentLives());
        }

        getPreviousTimes = 0;
        // Shows the pre-step count; CalculateResult overwrites it once the new generation is
        // appended.
        ShowSteps.text = currentStep + "/";
        CalculateResult();
        PreviousStepButton.gameObject.SetActive(true);
        NextStepButton.gameObject.SetActive(true);
    }

    public void StopRun()
    {
        ifRun = false;
        StopButton.gameObject.SetActive(false);
        getPreviousTimes = 0;
        RunButton.gameObject.GetComponent<Image>().color = Color.white;
        PreviousStepButton.gameObject.SetActive(true);
        NextStepButton.gameObject.SetActive(true);
        RandomButton1.gameObject.SetActive(true);
        RandomButton2.gameObject.SetActive(true);
        RunOneStepButton.gameObject.SetActive(true);
    }

    public void PreviousStep()
    {
        // Example with currentStep 3: successive presses show entries 2, 1 and 0, and at offset 3
        // the check 3 - 3 - 1 < 0 stops further presses.
        if (currentStep - getPreviousTimes - 1 < 0 || historyList.Count == 0)
        {
            return;
        }

        getPreviousTimes++;
        // The toggles are rewritten for display only; historyList itself is left unchanged.
        List<bool> li = historyList[currentStep - getPreviousTimes];
        for (int i = 0; i < li.Count; i++)
        {
            CellToggles[i].isOn = li[i];
        }

        ShowSteps.text = (currentStep - getPreviousTimes) + "/";
    }

    public void NextStep()
    {
        if (currentStep < getPreviousTimes || historyList.Count == 0)
        {
            return;
        }

        // At offset 0 the newest entry is shown again, and nothing moves past it.
        if (getPreviousTimes >= 1)
        {
            getPreviousTimes--;
        }

        List<bool> li = historyList[currentStep - getPreviousTimes];
        for (int i = 0; i < li.Count; i++)
        {
            CellToggles[i].isOn = li[i];
        }

        ShowSteps.text = (currentStep - getPreviousTimes) + "/";
    }

    public void BackToInit()
    {
        ifRun = false;

        // Restores the first snapshot before the history is wiped, so that board becomes the new
        // generation 0.
        if (historyList.Count > 0)
        {
            List<bool> li2 = historyList[0];
            print("init!");
            for (int i = 0; i < li2.Count; i++)
            {
                CellToggles[i].isOn = li2[i];
            }
        }

        print("all: " + historyList.Count);

        StopAndClear();
        ReturnZeroNumText();
        WholeSteps.text = "0";
        RunButton.gameObject.GetComponent<Image>().color = Color.white;
        RandomButton1.gameObject.SetActive(true);
        RandomButton2.gameObject.SetActive(true);
        RunOneStepButton.gameObject.SetActive(true);
    }

    public void ClearAll()
    {
        ifRun = false;
        StopAndClear();
        ReturnZeroNumText();
        WholeSteps.text = "0";
        // Switches every cell off and empties the history, leaving an empty board at step 0.
        for (int i = 0; i < CellToggles.Count; i++)
        {
            CellToggles[i].isOn = false;
        }
        RunButton.gameObject.GetComponent<Image>().color = Color.white;
        RandomButton1.gameObject.SetActive(true);
        RandomButton2.gameObject.SetActive(true);
        RunOneStepButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Empties the history and resets both counters; BeginRun or RunOneStep then records a new
    /// entry 0.
    /// </summary>
    private void StopAndClear()
    {
        historyList.Clear();
        currentStep = 0;
        getPreviousTimes = 0;
    }

    // 设置面板中格子大小
    public void IncreasePanel()
    {
        // Scales only the cell panel, setting its scale to 5, 2 or 1 in these three methods.
        CellPanel.transform.localScale = new Vector3(5, 5, 1);
    }

    public void MiddlePanel()
    {
        CellPanel.transform.localScale = new Vector3(2, 2, 1);
    }

    public void DecreasePanel()
    {
        CellPanel.transform.localScale = new Vector3(1, 1, 1);
    }

    public void SpeedUp()
    {
        // Convert.ToInt32 throws if SpeedText is not numeric. The speed steps 1 → 4 → 20, and any
        // other value leaves it unchanged.
        int nowSpeed = Convert.ToInt32(SpeedText.text);
        switch (nowSpeed)
        {
            case 1:
                SpeedText.text = "4";
                speed = 4;
                break;
            case 4:
                SpeedText.text = "20";
                speed = 20;
                break;
        }
    }

    public void SpeedDown()
    {
        int nowSpeed = Convert.ToInt32(SpeedText.text);
        switch (nowSpeed)
        {
            case 4:
                SpeedText.text = "1";
                speed = 1;
                break;
            case 20:
                SpeedText.text = "4";
                speed = 4;
                break;

        }
    }

    /// <summary>
    /// Switches on 5 cells that were off, chosen at random inside a block of rows 23–52 and columns
    /// 15–34.
    /// </summary>
    public void RandomCreate5Cells()
    {
        int num = 0;
        int times = 0;
        while (num < 5)
        {
            times++;
            // Caps the number of attempts, so a block with few cells left off cannot keep the loop
            // running indefinitely.
            if (times > 99999)
            {
                break;
            }

            int rand = Random.Range(0, 30);
            int rand2 = Random.Range(0, 20);
            // Random.Range excludes its upper bound, so rand is 0–29 and rand2 is 0–19; for
            // example, rand = 0 and rand2 = 0 give index 50 * 23 + 15 = 1165, which is row 23,
            // column 15.
            if (!CellToggles[n * (23 + rand) + 15 + rand2].isOn)
            {
                CellToggles[n * (23 + rand) + 15 + rand2].isOn = true;
                num++;
            }
        }
    }

    /// <summary>
    /// Same as RandomCreate5Cells, but switches on 20 cells that were off.
    /// </summary>
    public void RandomCreate20Cells()
    {
        int num = 0;
        int times = 0;
        while (num < 20)
        {
            times++;
            if (times > 99999)
            {
                break;
            }

            int rand = Random.Range(0, 30);
            int rand2 = Random.Range(0, 20);
            if (!CellToggles[n * (23 + rand) + 15 + rand2].isOn)
            {
                CellToggles[n * (23 + rand) + 15 + rand2].isOn = true;
                num++;
            }
        }
    }

    // 展示importPanel
    public void ShowImportPanel()
    {
        ImportPanel.SetActive(true);
    }

    public void ShowAboutPanel()
    {
        AboutPanel.SetActive(true);
    }

    /// <summary>
    /// i indexes classicArr, which holds five patterns.
    /// </summary>
    public void ImportItem(int i)
    {
        rule(classicArr[i]);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /* 下面时实现细节 */
    private void ReturnZeroNumText()
    {
        ShowSteps.text = "0/";
        getPreviousTimes = 0;
    }

    /// <summary>
    /// One bool per cell in CellList order; this is the snapshot format stored in historyList.
    /// </summary>
    private List<bool> getCurrentLives()
    {
        List<bool> result = new List<bool>();
        for (int i = 0; i < CellList.Count; i++)
        {
            result.Add(CellToggles[i].isOn);
        }
        return result;
    }

    // 计算演化规则后的结果
    private void CalculateResult()
    {
        // 读取当前状态
        List<bool> li = historyList[currentStep];
        // Rewriting the toggles from the newest snapshot discards any browsing or hand edits, so
        // each generation always follows the stored history.
        for (int i = 0; i < li.Count; i++)
        {
            CellToggles[i].isOn = li[i];
        }

        // Neighbour counts for the whole board are taken before FundamentalRule changes any
        // toggle, so every cell is judged on the same old generation.
        List<int> listAll = GetLivesOfAround();
        List<bool> curState = new List<bool>();
        for (int i = 0; i < CellList.Count; i++)
        {
            bool nextbool = FundamentalRule(i, listAll[i]);
            curState.Add(nextbool);
        }

        // Once 10000 entries exist, nothing is appended and currentStep stays put, so each call
        // recomputes the same generation from the last stored one and the display stops advancing.
        if (historyList.Count < 10000)
        {
            historyList.Add(curState); // 将状态序列添加
            print("add");
            currentStep++;
            WholeSteps.text = currentStep.ToString();
            ShowSteps.text = (currentStep - getPreviousTimes) + "/";
        }
    }

    /// <summary>
    /// The count for cell i is the number of its neighbours from GetCellIndexOfAround that are
    /// switched on.
    /// </summary>
    private List<int> GetLivesOfAround()  // 得到当前图案中每一个细胞周围的细胞数状态，已经考虑到了特殊情况
    {
        List<int> result = new List<int>();
        for (int i = 0; i < CellList.Count; i++)
        {
            int num = 0;
            int[] arr = GetCellIndexOfAround(i);
            foreach (int val in arr)
            {
                if (CellToggles[val].isOn)
                {
                    num++;
                }
            }
            result.Add(num);
        }
        return result;
    }

    /// <summary>
    /// The edges do not wrap, so corner cells have 3 neighbours, other edge cells have 5 and inner
    /// cells have 8; with n = 50, i = 0 gives {1, 50, 51} and i = 49 gives {48, 98, 99}.
    /// </summary>
    private int[] GetCellIndexOfAround(int i)
    {
        if (i < n) // 上边界
        {
            if (i == 0) // 左上角
            {
                return new int[] { 1, n, n + 1 };
            }
            else if (i == n - 1) // 右上角
            {
                return new int[] { n - 2, 2 * n - 2, 2 * n - 1 };
            }
            else
            {
                return new int[] { i - 1, i + 1, n + i - 1, n + i, n + i + 1 };
            }
        }
        else if (i >= n && i < n * (m - 1))
        {
            // Column 0 has no left neighbours, so only the cells above, right and below are
            // listed.
            if (i % n == 0)// 考虑第一列，左侧有三，右侧有五
            {
                return new int[] { i - n, i - n + 1, i + 1, i + n, i + n + 1 };
            }
            else if (i % n == n - 1) // 考虑最后一列，右侧有三，左侧有五，这一步的判断效率比较低，有很多冗余的计算
            {
                return new int[] { i - n, i - n - 1, i - 1, i - 1 + n, i + n };
            }
            else
            {
                return new int[] { i - n - 1, i - n, i - n + 1, i + 1, i + 1 + n, i + n, i + n - 1, i - 1 };
            }
        }
        else if (i == n * (m - 1)) // 左下角
        {
            // Bottom-left corner: first cell of the last row.
            return new int[] { i - n, i - n + 1, i + 1 };
        }
        else if (i == n * m - 1)  // 右下角
        {
            return new int[] { i - 1, i - 1 - n, i - n };
        }
        else  // i >= n * (m - 1) && i < n * m - 1 ，下侧有三，上侧有五
        {
            // Remaining cells of the last row, which have no neighbours below.
            return new int[] { i - 1, i - 1 - n, i - n, i - n + 1, i + 1 };
        }
    }

    /// <summary>
    /// Returns the next state and also writes it into the toggle; this is safe only because
    /// GetLivesOfAround has already counted every cell.
    /// </summary>
    private bool FundamentalRule(int i, int num) // 实现“b3/s23”规则
    {
        if (CellToggles[i].isOn)
        {
            if (num > 1 && num < 4)
            {
                return true;
            }
            else
            {
                CellToggles[i].isOn = false;
                return false;
            }
        }
        else
        {
            if (num == 3)
            {
                CellToggles[i].isOn = true;
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    // 解析公式，点击右面按钮后发生的事件
    public void rule(string str)
    {
        // Removes spaces and real newlines, so "x = 3, y = 3, rule = B3/S23bo$2bo$3o!" becomes
        // "x=3,y=3,rule=B3/S23bo$2bo$3o!".
        str = str.Replace(" ", "").Replace("\n", "");
        // The first two '=' and the first two ',' enclose the width and height; index3 is only
        // printed.
        int index1 = str.IndexOf("=");
        int index2 = str.IndexOf("=", index1 + 1);
        int index3 = str.IndexOf("=", index2 + 1);
        int index4 = str.IndexOf(",");
        int index5 = str.IndexOf(",", index4 + 1);
        // ruleIndex is the final '3' of "B3/S23", so Substring(ruleIndex + 1) begins at the first
        // run of the pattern body.
        int ruleIndex = str.IndexOf("B3/S23") + 5;
        print(index1 + ", " + index2 + ", " + index3 + ", " + index4 + ", " + index5 + ", ");
        print(str.Substring(index1 + 1, index4 - index1 - 1));
        print(str.Substring(index2 + 1, index5 - index2 - 1));
        // Convert.ToInt32 throws on a non-numeric header. This happens before ClearAll, so the
        // board is left unchanged in that case.
        int XInt = Convert.ToInt32(str.Substring(index1 + 1, index4 - index1 - 1));
        int YInt = Convert.ToInt32(str.Substring(index2 + 1, index5 - index2 - 1));
        // This Replace removes the literal two-character sequence backslash-n, not a newline.
        string importStr = str.Substring(ruleIndex + 1).Replace(" ", "").Replace("\\n", ""); // 去除前端的规则和层数4部分
        // Dropping the last character removes '!'; for example, "bo$2bo$3o!" splits into "bo",
        // "2bo" and "3o".
        string[] importArrRow = importStr.Substring(0, importStr.Length - 1).Split('$'); // 去除后面的!之后，分割字符串
        List<List<bool>> removedStrList = new List<List<bool>>(); // 去除"!"后解析出的指定行的字符

        for (int i = 0; i < importArrRow.Length; i++)
        {
            // A token ending in a count gives several rows: "obo3" gives the row on-off-on
            // followed by two empty rows. Rows are copied out because the next call clears
            // rowBoolList.
            List<List<bool>> resList = ResolveOneRow(importArrRow[i]);
            for (int j = 0; j < resList.Count; j++)
            {
                removedStrList.Add(resList[j]);
            }
        }

        // Clearing here makes the imported pattern generation 0 with an empty history.
        ClearAll();

        // Integer centring: for the 3×3 glider, initX = (50 - 3) / 2 = 23 and initY = (75 - 3) / 2
        // = 36.
        int initX = (n - XInt) / 2;  // 导入起始位置X
        int initY = (m - YInt) / 2;  // 导入起始位置y
        print("initX: " + initX + "initY: " + initY);
        for (int y = initY; y < initY + YInt; y++)
        {
            // Rows beyond those parsed are skipped and stay off from ClearAll.
            if (removedStrList.Count > y - initY)
            {
                for (int x = initX; x < initX + XInt; x++)
                {
                    // Rows shorter than the width, including empty rows from a count, are padded
                    // with dead cells.
                    if (removedStrList[y - initY].Count == 0 || removedStrList[y - initY].Count <= x - initX)
                    {
                        // Pattern row y goes to grid row y - 1: for the glider, row "bo" sets
                        // index 23 + 50 * 35 = 1773 off, 1774 on, and 1775 off because that row
                        // holds only two entries.
                        CellToggles[x + n * (y - 1)].isOn = false;
                    }
                    else if (removedStrList[y - initY][x - initX])
                    {
                        print("showTrue:" + (x + n * (y - 1)));
                        print(x + ", " + y);
                        print(n * (y - 1));
                        CellToggles[x + n * (y - 1)].isOn = true;
                    }
                    else
                    {
                        CellToggles[x + n * (y - 1)].isOn = false;
                    }
                }
            }
        }

    }

    // 解析一行，直接返回结果集合
    private List<List<bool>> ResolveOneRow(string s)
    {
        // Each call starts with one open row; the rest of the parsing appends to the last row or
        // adds new rows.
        rowBoolList.Clear();
        rowBoolList.Add(new List<bool>());
        int oIndex = s.IndexOf("o");
        int bIndex = s.IndexOf("b");

        // This compares the first 'o' with the first 'b'. If no 'b' comes before the first 'o',
        // the token opens with a live run such as "2obo", whose count 2 is read here and whose
        // remainder "bo" is passed on.
        if (bIndex == -1 || bIndex > oIndex)
        {
            int num = oIndex == 0 ? 1 : Convert.ToInt32(s.Substring(0, oIndex));
            for (int i = 0; i < num; i++)
            {
                rowBoolList[rowBoolList.Count - 1].Add(true);
            }
            // A token such as "3o" has no remainder, so it ends with that run.
            if (s.Length > oIndex + 1)
            {
                Resolve_b_o_structure(s.Substring(oIndex + 1));
            }
            
        }
        else
        {
            // Tokens that open with a dead run, such as "2bo", are parsed entirely by the run
            // parser.
            Resolve_b_o_structure(s);
        }
        return rowBoolList;
    }

    // 行数据处理
    private void Resolve_b_o_structure(string str)
    {
        print("处理：" + str);
        int bIndex = str.IndexOf("b");
        int oIndex = str.IndexOf("o");
        // A remainder with a dead run but no live run, such as a trailing "3b", is logged and the
        // rest of that token is dropped.
        if (oIndex == -1 && bIndex != -1)
        {
            Debug.LogError("公式格式错误！！");
            return;
        }


        if (bIndex == -1)
        {

            // With no 'b', the remainder is the row-end count written before '$'. A count of 3
            // ends three rows, the current one plus two empty ones, hence times - 1.
            int times = Convert.ToInt32(str);
            for (int i = 0; i < times - 1; i++)
            {
                rowBoolList.Add(new List<bool>());
            }
            return;
        }

        // A run without a digit counts as 1: "2bo" adds two false and then one true, and "b3o"
        // adds one false and then three true.
        int bNum = bIndex > 0 ? Convert.ToInt32(str.Substring(0, bIndex)) : 1;
        int oNum = oIndex > bIndex + 1 ? Convert.ToInt32(str.Substring(bIndex + 1, oIndex - bIndex - 1)) : 1;
        for (int i = 0; i < bNum; i++)
        {
            rowBoolList[rowBoolList.Count - 1].Add(false);
        }

        for (int i = 0; i < oNum; i++)
        {
            rowBoolList[rowBoolList.Count - 1].Add(true);
        }

        // Whatever follows the live run, either another dead/live pair or a trailing count, is
        // parsed recursively into the same rows.
        if (str.Length > oIndex + 1)
        {
            Resolve_b_o_structure(str.Substring(oIndex + 1));
        }

    }

    // 管理importPanel
    // 选中某个tab
    public void ChooseImportIndex(int k)
    {
        // The tab index is stored before rebuilding, because the button listeners read importIndex
        // when they are clicked.
        importIndex = k;
        ImportContentIndex();
    }

    // 根据选中的tab更新content
    private void ImportContentIndex()
    {
        for (int i = 0; i < importButtonArr.Length; i++)
        {
            // Slots past the tab's item count are hidden; tabs hold 12, 5, 2 and 2 items.
            if (nameArr[importIndex].Length > i)
            {
                importButtonArr[i].transform.parent.gameObject.SetActive(true);
                // The i * 2 + 1 and i * 2 indexing expects each slot to contribute two Images and
                // two Texts under Content, in hierarchy order.
                importImageArr[i * 2 + 1].sprite = imgList[importIndex][i];
                importTextArr[i * 2].text = nameArr[importIndex][i];
                // A C# for-loop shares one i across iterations, so the copy gives each listener
                // its own item index.
                int temp = i;
                // Without this, every tab switch would add another listener to the same button.
                importButtonArr[i].onClick.RemoveAllListeners();
                importButtonArr[i].onClick.AddListener(() => { rule(formulaArr[importIndex][temp]); });
            }
            else
            {
                importButtonArr[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
