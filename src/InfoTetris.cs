using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 俄罗斯方块: a piece or the board. Block holds rows of cells, row 0 at the bottom; 0 is empty and
/// 1-7 a piece's colour, drawn as Sprites/block_N.
/// </summary>
public class InfoTetris
{
    /// <summary>
    /// 宽度(格)
    /// </summary>
    public const int CountX = 10;
    /// <summary>
    /// 高度(格)
    /// </summary>
    public const int CountY = 20;
    /// <summary>
    /// 每格的世界尺寸 (24 px at 100 px a unit)
    /// </summary>
    public const float Size = 0.24f;

    public List<List<int>> Block;
    public int PositionX;
    public int PositionY;

    /// <summary>
    /// 七种方块 I, O, T, S, Z, J, L, each in its own colour
    /// </summary>
    static readonly int[][][] sShapes = new int[][][]
    {
        new int[][] { new int[] { 1, 1, 1, 1 } },
        new int[][] { new int[] { 2, 2 }, new int[] { 2, 2 } },
        new int[][] { new int[] { 3, 3, 3 }, new int[] { 0, 3, 0 } },
        new int[][] { new int[] { 4, 4, 0 }, new int[] { 0, 4, 4 } },
        new int[][] { new int[] { 0, 5, 5 }, new int[] { 5, 5, 0 } },
        new int[][] { new int[] { 6, 6, 6 }, new int[] { 6, 0, 0 } },
        new int[][] { new int[] { 7, 7, 7 }, new int[] { 0, 0, 7 } },
    };

    /// <summary>
    /// 随机方块: a new copy of one of the seven shapes
    /// </summary>
    public static List<List<int>> RandomBlock()
    {
        int[][] shape = sShapes[Random.Range(0, sShapes.Length)];
        List<List<int>> block = new List<List<int>>();
        foreach (int[] row in shape)
        {
            block.Add(new List<int>(row));
        }
        return block;
    }

    public static InfoTetris CreateBlock()
    {
        return new InfoTetris { Block = RandomBlock() };
    }

    /// <summary>
    /// 变形: a copy turned a quarter; the piece given stays as it was
    /// </summary>
    public static List<List<int>> ChangeBlock(List<List<int>> block)
    {
        int rows = block.Count;
        int cols = 0 == rows ? 0 : block[0].Count;
        List<List<int>> changed = new List<List<int>>();
        for (int col = 0; col < cols; ++col)
        {
            List<int> row = new List<int>();
            for (int r = 0; r < rows; ++r)
            {
                row.Add(block[rows - 1 - r][col]);
            }
            changed.Add(row);
        }
        return changed;
    }
}
