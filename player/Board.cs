// The player's board commands in the game scene (GameMain): "tap I J" and "swipe I J DIR" put a finger on
// board cell (i, j) (column i from the left, row j from the bottom, as the level's cells are numbered), and
// "show" adds the board as a grid of chip types with the moves or time left and the goals.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed partial class GamePlayer
{
    /// <summary>"tap I J": touch down and up on cell (i, j); false when the words are no cell (a path then).</summary>
    private bool TapCell(string[] words)
    {
        if (words.Length != 3 || !int.TryParse(words[1], out int i) || !int.TryParse(words[2], out int j)) return false;
        if (HasBoard()) TapCell(i, j);
        return true;
    }

    public void TapCell(int i, int j)
    {
        Vector2 p = CellOnScreen(i, j);
        Input.SimulatePointerDown(p);
        Input.SimulatePointerUp(p);
        Settle();
    }

    /// <summary>"swipe I J DIR": touch down on cell (i, j), move to its neighbour in DIR (up, down, left, right), lift.</summary>
    private void Swipe(string[] words)
    {
        string[] dirs = { "up", "down", "left", "right" };
        if (words.Length != 4 || !int.TryParse(words[1], out int i) || !int.TryParse(words[2], out int j) || Array.IndexOf(dirs, words[3]) < 0)
        {
            output.WriteLine("usage: swipe I J up|down|left|right");
            return;
        }
        if (HasBoard()) Swipe(i, j, words[3]);
    }

    /// <summary>True in the game scene with its board; else writes that there is none.</summary>
    private bool HasBoard()
    {
        if (SceneManager.GetActiveScene().name == Utility.GameSceneName && GameRoot.Instance != null && DataCenter.Instance != null) return true;
        output.WriteLine("no board here: tap I J and swipe work in the game scene");
        return false;
    }

    public void Swipe(int i, int j, string dir)
    {
        int di = dir == "left" ? -1 : dir == "right" ? 1 : 0;
        int dj = dir == "down" ? -1 : dir == "up" ? 1 : 0;
        Vector2 from = CellOnScreen(i, j), to = CellOnScreen(i + di, j + dj);
        Input.SimulatePointerDown(from);
        Input.SimulatePointerMove(to);
        Input.SimulatePointerUp(to);
        Settle();
    }

    /// <summary>The screen point that the board's touch mapping (DataCenter.AxisToIndexij) takes to cell (i, j).</summary>
    private static Vector2 CellOnScreen(int i, int j)
    {
        DataCenter dc = DataCenter.Instance;
        Vector3 world = dc.MapCenterPoint + dc.ChipPositionMatrix[i, j] * dc.ScaleFactor;
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// In the game scene: the board, top row first, three characters a cell: a mark (b box, l lock, i ice,
    /// j jellyfish), the chip (0-5 colours, T trash, F firecracker, B bomb, D dynamite, N nuke, L lightning,
    /// S starfish, W whirlpool, Z seaweed, E empty box, G ground, . no chip; blank: no cell), and * over a shell
    /// block; then the moves or time left and the goals.
    /// </summary>
    private static void ShowBoard(TextWriter w)
    {
        if (SceneManager.GetActiveScene().name != Utility.GameSceneName || GameRoot.Instance == null || DataCenter.Instance == null) return;
        Level level = DataCenter.Instance.CurrentLevel;
        if (level == null || GameRoot.Instance.ChipsMatrixForShow == null) return;
        bool timed = MainGameUIManager.Instance != null ? MainGameUIManager.Instance.UseTimeLimit : level.timeLimit > 0;
        w.WriteLine("board: level " + level.level + (timed ? ", time " + level.currentTimeLimit + " s" : ", moves " + level.currentMovesLimit));
        string header = "   ";
        for (int i = level.minWidth; i <= level.maxWidth; i++) header += " " + i.ToString(CultureInfo.InvariantCulture).PadLeft(2) + " ";
        w.WriteLine(header.TrimEnd());
        for (int j = level.maxHeight; j >= level.minHeight; j--)
        {
            string row = j.ToString(CultureInfo.InvariantCulture).PadLeft(2) + " ";
            for (int i = level.minWidth; i <= level.maxWidth; i++) row += " " + CellText(level, i, j);
            w.WriteLine(row.TrimEnd());
        }
        if (LevelInfoWrapper.Instance == null || LevelInfoWrapper.Instance.CollectItemArray == null) return;
        string[] goals = { "shell", "diamond", "starfish", "jellyfish" };
        string line = "goals:";
        for (int k = 0; k < goals.Length; k++)
        {
            CollectItem item = LevelInfoWrapper.Instance.CollectItemArray[k];
            if (item != null) line += " " + goals[k] + " " + item.currentCollectCount + "/" + item.totalCollectCount;
        }
        w.WriteLine(line);
    }

    private static string CellText(Level level, int i, int j)
    {
        Cell cell = level.cellMatrix[i, j];
        if (cell == null || !cell.existence) return "   ";
        Chip chip = GameRoot.Instance.ChipsMatrixForShow[i, j];
        string gem = GameRoot.Instance.GemBlockMatrix[i, j] != null ? "*" : " ";
        if (chip == null) return " ." + gem;
        string mark = chip.Box >= 0 ? "b" : chip.Locks > 0 ? "l" : chip.Ices > 0 ? "i"
            : chip is ChipBasic basic && basic.JellyfishCell != null ? "j" : " ";
        return mark + ChipCode(chip.type) + gem;
    }

    private static string ChipCode(ChipType type)
    {
        switch (type)
        {
            case ChipType.PingZi: return "T";
            case ChipType.FireCracker: return "F";
            case ChipType.Bomb: return "B";
            case ChipType.Dynamite: return "D";
            case ChipType.Nuke: return "N";
            case ChipType.Lighting: return "L";
            case ChipType.Haixing: return "S";
            case ChipType.Whirlpool: return "W";
            case ChipType.Haizao: return "Z";
            case ChipType.ChipEmpty: return "E";
            case ChipType.Ground: return "G";
            default: return ((int)type).ToString(CultureInfo.InvariantCulture);
        }
    }
}
