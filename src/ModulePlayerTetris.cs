/*
 * Runs one player's falling-piece game on a field shared through InfoGameTetris: a timer coroutine
 * and the "tetris_move", "tetris_deformation" and "tetris_down" messages each move, rotate or drop
 * that player's current piece. Every move is first tested with IsCollision against the shared
 * grid. When a piece can go no lower, MergeBlock writes it into the grid, CheckBlocks clears full
 * rows and scores them, and the next piece is taken from the player's queue. Changes are announced
 * through "ui_tetris", "ui_tetris_next", "ui_score" and "ui_tip_score".
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class ModulePlayerTetris : MonoBehaviour
{
    public GameObject mBlock;
    protected InfoPlayerTetris mUser;
    protected InfoGameTetris mGame;
    /// <summary>
    /// Index into mGame.Players; it must be set to a valid index before Start, or Start logs an
    /// error and leaves mUser null.
    /// </summary>
    public int mNumber = -1;
    protected void Start()
    {
        // ===初始化===
        mGame = InfoGameTetris.GetInstance();
        // ---防数组越界---
        if (mNumber < 0 || mNumber >= mGame.Players.Count)
        {
            Debug.LogError("玩家索引超出范围:" + mNumber);
            return;
        }
        mUser = mGame.Players[mNumber];
        // The fall coroutine starts only when both factors are positive, which also keeps the
        // interval in OnFall from dividing by zero.
        if (0 < mUser.Speed && 0 < mUser.RateSpeed)
        {
            StartCoroutine(OnFall());
        }
    }
    //自动下落：每 1/(Speed*RateSpeed) 秒下移一行，与摇杆向下相同
    private System.Collections.IEnumerator OnFall()
    {
        while (true)
        {
            // Speed 2 and RateSpeed 1.5 give a step of 1/3 second.
            yield return new WaitForSeconds(1.0f / (mUser.Speed * mUser.RateSpeed));
            OnMove(mNumber, 0, -1);
        }
    }

    protected void OnEnable()
    {
        // Every instance subscribes to the same message names, so each handler's first step drops
        // messages meant for another player number.
        ServiceMessage.GetInstance().AddListener<int, int, int>("tetris_move", OnMove);
        ServiceMessage.GetInstance().AddListener<int>("tetris_deformation", OnDeformation);
        ServiceMessage.GetInstance().AddListener<int>("tetris_down", OnDown);
    }
    protected void OnDisable()
    {
        ServiceMessage.GetInstance().RemoveListener<int, int, int>("tetris_move", OnMove);
        ServiceMessage.GetInstance().RemoveListener<int>("tetris_deformation", OnDeformation);
        ServiceMessage.GetInstance().RemoveListener<int>("tetris_down", OnDown);
    }
    //处理移动相关的事件
    protected void OnMove(int number, int offsetX, int offsetY)
    {
        if (mNumber != number) { return; }
        // ===移动处理===
        bool changed = false;
        // The sideways and vertical steps are tested separately, so a blocked sideways move can
        // still fall, and the vertical test uses the X just committed.
        if (!IsCollision(mUser.Block.PositionX + offsetX, mUser.Block.PositionY, mUser.Block.Block))
        {
            mUser.Block.PositionX += offsetX;
            changed = true;
        }
        // With offsetY 0 this tests the current spot, so a plain sideways move merges only if the
        // piece already overlaps the grid.
        if (!IsCollision(mUser.Block.PositionX, mUser.Block.PositionY + offsetY, mUser.Block.Block))
        {
            mUser.Block.PositionY += offsetY;
            changed = true;
        }
        else
        {
            // ---融合---
            MergeBlock(mUser.Block.PositionX, mUser.Block.PositionY, mUser.Block.Block);
            // ---消除判断---
            CheckBlocks(true);
            // ---换方块---
            mUser.Block.Block = null;
            if (0 == mUser.NextBlocks.Count)
            {
                mUser.Block.Block = InfoTetris.RandomBlock();
            }
            else
            {
                mUser.Block.Block = mUser.NextBlocks[0].Block;
                mUser.NextBlocks.RemoveAt(0);
            }
            // The new piece keeps the old PositionX and restarts at row CountY.
            mUser.Block.PositionY = InfoTetris.CountY;
            // Keeps at least three pieces queued after each spawn.
            while (3 > mUser.NextBlocks.Count)
            {
                mUser.NextBlocks.Add(InfoTetris.CreateBlock());
            }
            ServiceMessage.GetInstance().Notify("ui_tetris_next", mUser);
            // ---外部调用---
            changed = true;
        }
        if (changed) { ServiceMessage.GetInstance().Notify("ui_tetris", mUser.Block); }
    }
    //处理变形相关的事件
    protected void OnDeformation(int number)
    {
        if (mNumber != number) { return; }
        // ===变形处理===
        List<List<int>> changed = InfoTetris.ChangeBlock(mUser.Block.Block);
        // Wall-kick order: the rotated shape is tried in place, then one column right, one left,
        // and so on out to four. If all nine fail, the piece stays unrotated and nothing is sent.
        List<int> offsets = new List<int> { 0, 1, -1, 2, -2, 3, -3, 4, -4 };
        for (int i = 0; i < offsets.Count; ++i)
        {
            if (!IsCollision(mUser.Block.PositionX + offsets[i], mUser.Block.PositionY, changed))
            {
                mUser.Block.PositionX += offsets[i];
                mUser.Block.Block = changed;
                // ---外部调用---
                ServiceMessage.GetInstance().Notify("ui_tetris", mUser.Block);
                break;
            }
        }
    }
    private void OnDown(int number)
    {
        if (mNumber != number) { return; }
        // ===立即下落===
        for (int ty = 0; ty < (InfoTetris.CountY + 4); ++ty)
        {
            // The scan moves down one row at a time, starting at the current row (ty 0), until the
            // first row where the piece would hit something.
            if (IsCollision(mUser.Block.PositionX, mUser.Block.PositionY - ty, mUser.Block.Block))
            {
                // ---判断是否碰撞的自己---
                if (0 == ty)
                {
                    Debug.LogError("方块本身已碰撞");
                    return;
                }
                else
                {
                    // The piece rests one row above the first hit. For example, PositionY 10 with
                    // the first hit at ty 4 settles at 7.
                    mUser.Block.PositionY = mUser.Block.PositionY - (ty - 1);
                    // ---融合---
                    MergeBlock(mUser.Block.PositionX, mUser.Block.PositionY, mUser.Block.Block);
                    // ---消除判断---
                    CheckBlocks(true);
                    // ---换方块---
                    mUser.Block.Block = null;
                    if (0 == mUser.NextBlocks.Count)
                    {
                        mUser.Block.Block = InfoTetris.RandomBlock();
                    }
                    else
                    {
                        mUser.Block.Block = mUser.NextBlocks[0].Block;
                        mUser.NextBlocks.RemoveAt(0);
                    }
                    mUser.Block.PositionY = InfoTetris.CountY;
                    while (3 > mUser.NextBlocks.Count)
                    {
                        mUser.NextBlocks.Add(InfoTetris.CreateBlock());
                    }
                    ServiceMessage.GetInstance().Notify("ui_tetris_next", mUser);
                    ServiceMessage.GetInstance().Notify("ui_tetris", mUser.Block);
                    return;
                }
            }
        }
        // Reached only when no collision turns up within CountY+4 rows, so the piece is left where
        // it was.
        Debug.LogError("无法立即下落");
    }
    private void CheckBlocks(bool bGameChange)
    {
        bool full = false;
        int fullCount = 0;
        // The outer list holds rows (index 0 is the bottom, since falling lowers Y) and the inner
        // lists hold cells; a row is full when no cell is 0.
        for (int ix = 0; ix < mGame.Block.Block.Count; ++ix)
        {
            full = true;
            for (int iy = 0; iy < mGame.Block.Block[ix].Count; ++iy)
            {
                if (0 == mGame.Block.Block[ix][iy])
                {
                    full = false;
                    break;
                }
            }
            if (full)
            {
                List<int> block = mGame.Block.Block[ix];
                // The full row is cleared and appended at the top, so the rows above shift down
                // one index and the grid keeps its row count.
                mGame.Block.Block.RemoveAt(ix);
                for (int iy = 0; iy < block.Count; ++iy)
                {
                    block[iy] = 0;
                }
                mGame.Block.Block.Add(block);
                ++fullCount;
                // Recheck the same index, because the row that was above has moved into it.
                --ix;
            }
        }
        if (0 < fullCount)
        {
            // ---得分---
            int score = 100 * fullCount;
            mUser.Score += score;
            // ---界面显示---
            ServiceMessage.GetInstance().Notify("ui_score", string.Format("{0}", mUser.Score));
            ServiceMessage.GetInstance().Notify("ui_tip_score", score);
            // ---外部调用---
            bGameChange = true;
        }
        // A refresh of the whole grid is sent either when the caller asks for it or when any row
        // was cleared.
        if (bGameChange) { ServiceMessage.GetInstance().Notify("ui_tetris", mGame.Block); }
    }
    //游戏边界碰撞
    private bool IsCollision(int baseX, int baseY, List<List<int>> block)
    {
        int bx = 0;
        int by = 0;
        for (int tx = 0; tx < block.Count; ++tx)
        {
            by = baseY + tx;
            by %= mGame.Block.Block.Count;
            if (0 > by)
            {
                // ---上出界---
                for (int ty = 0; ty < block[tx].Count; ++ty)
                {
                    if (0 != block[tx][ty]) { return true; }
                }
            }
            else
            {
                // ---边界判断---
                if (mGame.Block.Block.Count <= by)
                {
                    by -= mGame.Block.Block.Count;
                }
                else if (0 > by)
                {
                    by += mGame.Block.Block.Count;
                }
                for (int ty = 0; ty < block[tx].Count; ++ty)
                {
                    bx = baseX + ty;
                    // Columns wrap around. With width 10, baseX -1 gives -1 % 10 = -1, which is
                    // then shifted to column 9, and baseX 9 plus offset 2 gives column 1.
                    bx %= mGame.Block.Block[by].Count;
                    if (mGame.Block.Block[by].Count <= bx)
                    {
                        bx -= mGame.Block.Block[by].Count;
                    }
                    else if (0 > bx)
                    {
                        bx += mGame.Block.Block[by].Count;
                    }
                    // ---碰撞判断---
                    if (0 != block[tx][ty] && 0 != mGame.Block.Block[by][bx])
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    private bool MergeBlock(int baseX, int baseY, List<List<int>> block)
    {
        // 先整体检查，重叠时一格也不写
        if (IsCollision(baseX, baseY, block)) { return false; }
        int bx = 0;
        int by = 0;
        for (int tx = 0; tx < block.Count; ++tx)
        {
            by = baseY + tx;
            by %= mGame.Block.Block.Count;
            if (0 > by)
            {
                // ---上出界---
                for (int ty = 0; ty < block[tx].Count; ++ty)
                {
                    if (0 != block[tx][ty])
                    {
                        Debug.LogError("非法合并:" + tx + "," + ty);
                        return false;
                    }
                }
            }
            else
            {
                if (mGame.Block.Block.Count <= by)
                {
                    by -= mGame.Block.Block.Count;
                }
                else if (0 > by)
                {
                    by += mGame.Block.Block.Count;
                }
                for (int ty = 0; ty < block[tx].Count; ++ty)
                {
                    bx = baseX + ty;
                    bx %= mGame.Block.Block[by].Count;
                    if (mGame.Block.Block[by].Count <= bx)
                    {
                        bx -= mGame.Block.Block[by].Count;
                    }
                    else if (0 > bx)
                    {
                        bx += mGame.Block.Block[by].Count;
                    }
                    // ---融合---
                    if (0 != block[tx][ty])
                    {
                        if (0 != mGame.Block.Block[by][bx])
                        {
                            return false;
                        }
                        else
                        {
                            // The piece's own cell value is copied into the grid, and that
                            // non-zero value then blocks later pieces.
                            mGame.Block.Block[by][bx] = block[tx][ty];
                        }
                    }
                }
            }
        }
        return true;
    }
}
