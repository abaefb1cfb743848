/*
 * Shows the upcoming pieces of the player whose Number equals mNumber, one piece per anchor in
 * mNexts. OnNext walks the anchors in order and gives each one the matching entry of NextBlocks,
 * or null when the queue is shorter. DisplayBlockNext keeps a pooled grid of UiBlock cells per
 * slot in mBlockses, grows it on demand, copies the piece's cell values and hides leftover cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiTetrisNext : MonoBehaviour
{
    /// <summary>
    /// 下个方块显示
    /// </summary>
    public List<GameObject> mNexts;
    /// <summary>
    /// 下个方块
    /// </summary>
    private List<List<List<UiBlock>>> mBlockses;
    /// <summary>
    /// 玩家编号
    /// </summary>
    public int mNumber = -1;

	// Use this for initialization
	void Start () {
        mBlockses = new List<List<List<UiBlock>>>();
	}

    void OnEnable()
    {
        ServiceMessage.GetInstance().AddListener<InfoPlayerTetris>("ui_tetris_next", OnNext);
    }

    void OnDisable()
    {
        ServiceMessage.GetInstance().RemoveListener<InfoPlayerTetris>("ui_tetris_next", OnNext);
    }

    void OnNext(InfoPlayerTetris player)
    {
        if (mNumber != player.Number)
            return;

        for (int index = 0; index < mNexts.Count; ++index)
        {
            if (index >= player.NextBlocks.Count)
            {
                // When there are fewer upcoming pieces than anchors, the extra anchors are emptied
                // rather than left showing an older piece.
                DisplayBlockNext(index, null);
                continue;
            }
            DisplayBlockNext(index, player.NextBlocks[index]);            
        }
    }

    void DisplayBlockNext(int index, InfoTetris tetris)
    {
        if (null == tetris)
        {
            // A slot that never showed a piece has no grid yet, so there is nothing to hide.
            if (index >= mBlockses.Count)
                return;
            for (int indexRow = 0; indexRow < mBlockses[index].Count; ++indexRow)
            {
                for(int indexCol = 0; indexCol < mBlockses[index][indexRow].Count; ++indexCol)
                {
                    mBlockses[index][indexRow][indexCol].Block = 0;
                }
            }
            return;
        }
        List<List<int>> blocks = tetris.Block;
        List<List<UiBlock>> uiBlocks;
        if (index >= mBlockses.Count)
        {
            uiBlocks = new List<List<UiBlock>>();
            mBlockses.Add(uiBlocks);
        }
        else
        {
            uiBlocks = mBlockses[index];
        }
        GameObject objBlock;
        Vector3 pos;
        for (int indexRow = 0; indexRow < blocks.Count; ++indexRow)
        {
            if(indexRow >= uiBlocks.Count)
            {
                uiBlocks.Add(new List<UiBlock>());
            }
            for (int indexCol = 0; indexCol < blocks[indexRow].Count; ++indexCol)
            {
                if(indexCol >= uiBlocks[indexRow].Count)
                {
                    objBlock = new GameObject();
                    objBlock.transform.parent = mNexts[index].transform;
                    // Each cell sits at its column and row times Size relative to the anchor, with
                    // no board offset. Once created, a cell never needs moving.
                    pos.x = indexCol * InfoTetris.Size;
                    pos.y = indexRow * InfoTetris.Size;
                    pos.z = 0;
                    objBlock.transform.localPosition = pos;
                    uiBlocks[indexRow].Add(objBlock.AddComponent<UiBlock>());
                }
                uiBlocks[indexRow][indexCol].Block = blocks[indexRow][indexCol];
            }
        }

        // Cells outside the new shape are set to 0, which hides them.
        for(int indexRow = 0; indexRow < uiBlocks.Count; ++indexRow)
        {
            for(int indexCol = 0; indexCol < uiBlocks[indexRow].Count; ++indexCol)
            {
                if (indexRow >= blocks.Count || indexCol >= blocks[indexRow].Count)
                {
                    uiBlocks[indexRow][indexCol].Block = 0;
                }
            }
        }
    }

}
