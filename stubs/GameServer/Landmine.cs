// Stand-in of the game's landmine server: a real minesweeper board of mines placed at random (a seed
// makes boards repeatable), with the cell codes of LANDMINEBLOCK.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Board
    {
        public const int TAG_ONE = 1;
        public const int LANDMINE_NONE = 10;
        public const int LANDMINE_BLOCK = 11;
        public const int LANDMINE_LANDMINE = 12;

        public readonly int Width;
        public readonly int Height;
        readonly bool[,] mMines;
        readonly int[,] mCells;
        int mCovered;

        public bool Lost { get; private set; }
        public bool Won => !Lost && 0 == mCovered;
        public bool Over => Lost || Won;

        public Board(Random random, int width = 9, int height = 9, int mines = 10)
        {
            Width = width;
            Height = height;
            mMines = new bool[width, height];
            mCells = new int[width, height];
            for (int placed = 0; placed < mines;)
            {
                int x = random.Next(width), y = random.Next(height);
                if (!mMines[x, y])
                {
                    mMines[x, y] = true;
                    placed++;
                }
            }
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                    mCells[x, y] = LANDMINE_BLOCK;
            }
            mCovered = width * height - mines;
        }

        public bool IsMine(int x, int y) => mMines[x, y];
        public int Cell(int x, int y) => mCells[x, y];
        bool Inside(int x, int y) => 0 <= x && x < Width && 0 <= y && y < Height;

        int Around(int x, int y)
        {
            int count = 0;
            for (int dx = -1; dx <= 1; ++dx)
            {
                for (int dy = -1; dy <= 1; ++dy)
                {
                    if (Inside(x + dx, y + dy) && mMines[x + dx, y + dy])
                        count++;
                }
            }
            return count;
        }

        /// <summary>Opens a covered cell: a mine loses the game; an empty cell opens its neighbours.
        /// Returns the cells that changed as (x, y, code).</summary>
        public List<int[]> Dig(int x, int y)
        {
            List<int[]> changed = new List<int[]>();
            if (Over || !Inside(x, y) || LANDMINE_BLOCK != mCells[x, y])
                return changed;
            if (mMines[x, y])
            {
                Lost = true;
                mCells[x, y] = LANDMINE_LANDMINE;
                changed.Add(new[] { x, y, LANDMINE_LANDMINE });
                return changed;
            }
            Stack<int[]> open = new Stack<int[]>();
            open.Push(new[] { x, y });
            while (0 < open.Count)
            {
                int[] cell = open.Pop();
                int cx = cell[0], cy = cell[1];
                if (!Inside(cx, cy) || LANDMINE_BLOCK != mCells[cx, cy] || mMines[cx, cy])
                    continue;
                int around = Around(cx, cy);
                mCells[cx, cy] = 0 == around ? LANDMINE_NONE : around;
                mCovered--;
                changed.Add(new[] { cx, cy, mCells[cx, cy] });
                if (0 != around)
                    continue;
                for (int dx = -1; dx <= 1; ++dx)
                {
                    for (int dy = -1; dy <= 1; ++dy)
                        open.Push(new[] { cx + dx, cy + dy });
                }
            }
            return changed;
        }

        /// <summary>The mines still covered, shown when the game is lost.</summary>
        public List<int[]> Reveal()
        {
            List<int[]> changed = new List<int[]>();
            for (int x = 0; x < Width; ++x)
            {
                for (int y = 0; y < Height; ++y)
                {
                    if (mMines[x, y] && LANDMINE_LANDMINE != mCells[x, y])
                    {
                        mCells[x, y] = LANDMINE_LANDMINE;
                        changed.Add(new[] { x, y, LANDMINE_LANDMINE });
                    }
                }
            }
            return changed;
        }
    }
}
