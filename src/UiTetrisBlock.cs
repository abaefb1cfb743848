/*
 * Draws the piece assigned with SetTetris as a grid of UiBlock cells. On each "ui_tetris" message
 * for that piece, OnBlock copies the piece's Block values into a pooled grid under a root object
 * created in Start. It places each cell at the piece's board position, wrapping horizontally, and
 * hides pooled cells the current shape no longer covers. Cells are only created when the grid
 * grows and are reused afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiTetrisBlock : MonoBehaviour
{

    /// <summary>
    /// 俄罗斯方块
    /// </summary>
    private InfoTetris mTetris;
    /// <summary>
    /// 方块根节点
    /// </summary>
    private GameObject mRoot;
    /// <summary>
    /// 方块
    /// </summary>
    private List<List<UiBlock>> mBlocks;

    public void SetTetris(InfoTetris tetris)
    {
        mTetris = tetris;
    }

	// Use this for initialization
	void Start () {
        mRoot = new GameObject();
        mRoot.transform.parent = transform;
        mRoot.transform.localPosition = Vector3.zero;
        mBlocks = new List<List<UiBlock>>();
	}

    void OnEnable()
    {
        ServiceMessage.GetInstance().AddListener<InfoTetris>("ui_tetris", OnBlock);
    }

    void OnDisable()
    {
        ServiceMessage.GetInstance().RemoveListener<InfoTetris>("ui_tetris", OnBlock);
    }

    void OnBlock(InfoTetris tetris)
    {
        // Messages are matched to this view by object reference, so a message about a different
        // piece object is ignored.
        if (mTetris != tetris)
            return;
        List<List<int>> blocks = mTetris.Block;
        GameObject objBlock;
        int x = 0, y = 0;
        Vector3 pos;
        for (int indexRow = 0; indexRow < blocks.Count; ++indexRow)
        {
            if (indexRow >= mBlocks.Count)
            {
                mBlocks.Add(new List<UiBlock>());
            }
            for (int indexCol = 0; indexCol < blocks[indexRow].Count; ++indexCol)
            {
                // C# % keeps the sign, so a negative column stays negative here and gets CountX
                // added below. With CountX 10, PositionX 9 plus column 2 gives 11 % 10 = 1, and
                // PositionX -1 with column 0 gives -1, corrected to 9. Rows are only corrected
                // when negative.
                x = (mTetris.PositionX + indexCol) % InfoTetris.CountX;
                y = mTetris.PositionY + indexRow;
                if (0 > x)
                    x += InfoTetris.CountX;
                if (0 > y)
                    y += InfoTetris.CountY;

                if (indexCol >= mBlocks[indexRow].Count)
                {
                    objBlock = new GameObject();
                    objBlock.transform.parent = mRoot.transform;
                    pos.x = x * InfoTetris.Size;
                    pos.y = y * InfoTetris.Size;
                    pos.z = 0;
                    objBlock.transform.localPosition = pos;
                    mBlocks[indexRow].Add(objBlock.AddComponent<UiBlock>());
                }
                else
                {
                    pos.x = x * InfoTetris.Size;
                    pos.y = y * InfoTetris.Size;
                    pos.z = 0;
                    mBlocks[indexRow][indexCol].transform.localPosition = pos;
                }
                mBlocks[indexRow][indexCol].Block = blocks[indexRow][indexCol];
            }
        }

        // Pooled cells outside the new shape are set to 0 and so hidden; for example, the fourth
        // column after a 4-wide shape turns 3-wide.
        for (int indexRow = 0; indexRow < mBlocks.Count; ++indexRow)
        {
            for (int indexCol = 0; indexCol < mBlocks[indexRow].Count; ++indexCol)
            {
                if (indexRow >= blocks.Count || indexCol >= blocks[indexRow].Count)
                {
                    mBlocks[indexRow][indexCol].Block = 0;
                }
            }
        }
    }

}
