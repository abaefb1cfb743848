/*
 * Handles the "next_player" message using the GameModel singleton. If the current player has no
 * cards left, CalResult builds the results and sends "game_over". Otherwise NextPlayer moves
 * PlayerCurrent to the following seat and sends "change_player".
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaldelin.evdaza.www
{
    public class ModuleNextPlayer : MonoBehaviour
    {

        void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener("next_player", OnMessage);
        }

        void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener("next_player", OnMessage);
        }

        void OnMessage()
        {
            // PlayerCurrent is dereferenced here, so it must already be set when "next_player"
            // arrives. The null branch in NextPlayer is not reached from this path.
            if (GameModel.GetInstance().PlayerCurrent.Pokers.Count == 0)
            {
                CalResult();
            }
            else
            {
                NextPlayer();
            }
        }

        /// <summary>
        /// 下家出牌
        /// </summary>
        void NextPlayer()
        {
            GameModel model = GameModel.GetInstance();
            if (null == model.PlayerCurrent)
            {
                model.PlayerCurrent = model.Players[0];
            }
            else
            {
                bool bFind = false;
                for(int index=0; index<model.Players.Count; ++index)
                {
                    if(model.PlayerCurrent == model.Players[index])
                    {
                        // Seats wrap around: with three players, the one at index 2 is followed by
                        // index 0.
                        if(index == model.Players.Count-1)
                        {
                            model.PlayerCurrent = model.Players[0];
                        }
                        else
                        {
                            model.PlayerCurrent = model.Players[index+1];
                        }
                        bFind = true;
                        break;
                    }
                }
                // If the current player is not in the list, they stay current, the error is logged
                // and "change_player" is still sent.
                if(false == bFind)
                {
                    Debug.LogError("找不到下个玩家");
                }
            }

            // 出牌
            ServiceMessage.GetInstance().Notify("change_player");
        }

        /// <summary>
        /// 计算结果
        /// </summary>
        void CalResult()
        {
            GameModel model = GameModel.GetInstance();
            InfoResult infoResult = new InfoResult();
            infoResult.Name = model.PlayerCurrent.Name;
            infoResult.Score = 0;
            infoResult.bWin = true;
            List<InfoResult> list = new List<InfoResult>();
            list.Add(infoResult);
            // Only the first three seats are scored, and the winner is skipped.
            for (int index = 0; index < model.Players.Count && 3 > index; ++index)
            {
                if(model.Players[index] == model.PlayerCurrent)
                {
                    continue;
                }

                InfoResult info = new InfoResult();
                info.Name = model.Players[index].Name;
                // A loser holding more than one card scores -100 per card; a loser with one card
                // scores 0. The winner gains the sum of the losses, so losers with 5 and 1 cards
                // give -500 and 0, and the winner gets 500.
                if(1 < model.Players[index].Pokers.Count)
                {
                    info.Score = -1 * model.Players[index].Pokers.Count * 100;
                }
                else
                {
                    info.Score = 0;
                }
                info.bWin = false;
                list.Add(info);

                infoResult.Score += Mathf.Abs(info.Score);
            }

            ServiceMessage.GetInstance().Notify<List<InfoResult>>("game_over", list);
        }
    }
}
