/*
 * Sets up a single-player Tetris scene on the InfoGameTetris singleton. It clears the shared board
 * grid and the player list, then creates two UiTetrisBlock nodes under mClient, one for the board
 * and one for the player's falling block. Player 0 is registered with three queued blocks. A
 * zero-delay callback then publishes the board, the falling block and the queue as "ui_tetris" and
 * "ui_tetris_next" messages.
 */
using UnityEngine;
using tank.pritevo.evdaza;

public class ModuleDesktopTetris : MonoBehaviour
{
    public GameObject mClient = null;
    void Start()
    {
        InfoGameTetris game = InfoGameTetris.GetInstance();
        //初始化方块
        game.Block.Block = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
        // Builds CountY + 5 rows of CountX zeros; with CountY 20 that is 25 rows, so the spawn row
        // CountY set below lies inside the grid.
        for(int indexY=0; indexY < InfoTetris.CountY+5; ++indexY)
        {
            if(game.Block.Block.Count <= indexY)
            {
                game.Block.Block.Add(new System.Collections.Generic.List<int>());
            }
            for(int indexX=0; indexX<InfoTetris.CountX; ++indexX)
            {
                if(game.Block.Block[indexY].Count <= indexX)
                {
                    game.Block.Block[indexY].Add(0);
                }
                game.Block.Block[indexY][indexX] = 0;
            }
        }

        //初始化玩家1
        InfoPlayerTetris player = null;
        // The game data outlives the scene, so the players of an earlier visit are dropped.
        game.Players.Clear();

        //初始化游戏数据则有玩家1
        GameObject objNode = new GameObject();
        objNode.transform.parent = mClient.transform;
        objNode.transform.localPosition = Vector3.zero;
        UiTetrisBlock uiBlock = objNode.AddComponent<UiTetrisBlock>();
        uiBlock.SetTetris(game.Block);

        //初始化玩家1数据
        player = new InfoPlayerTetris();
        player.Id = System.Guid.NewGuid().ToString();
        player.Name = "玩家1";
        player.Score = 0;
        player.Speed = 2.0f;
        player.RateSpeed = 1.0f;
        for(int index=0; index<3; ++index)
        {
            player.NextBlocks.Add(InfoTetris.CreateBlock());    
        }
        // Spawns at the middle column by integer division, e.g. CountX 10 gives 5 and CountX 9
        // gives 4.
        player.Block.PositionX = InfoTetris.CountX / 2;
        player.Block.PositionY = InfoTetris.CountY ;
        player.Number = 0;

        objNode = new GameObject();
        objNode.transform.parent = mClient.transform;
        objNode.transform.localPosition = Vector3.zero;
        uiBlock = objNode.AddComponent<UiTetrisBlock>();
        uiBlock.SetTetris(player.Block);

        game.Players.Add(player);

        ModulePlayerTetris modulePlayer = objNode.AddComponent<ModulePlayerTetris>();
        // Index 0, the same as player.Number and the first entry added to game.Players.
        modulePlayer.mNumber = 0;

        ServiceMessage.GetInstance().OnDelay<InfoGameTetris, InfoPlayerTetris>(Once, 0.0f, game, player);
    }

    void Once(InfoGameTetris game, InfoPlayerTetris player)
    {
        ServiceMessage.GetInstance().Notify<InfoTetris>("ui_tetris", game.Block);
        ServiceMessage.GetInstance().Notify<InfoTetris>("ui_tetris", player.Block);
        ServiceMessage.GetInstance().Notify<InfoPlayerTetris>("ui_tetris_next", player);
    }
}
