/*
 * Holds the shared state of a card game: the current player, the players, and the hands played,
 * where each hand records who played it, its hand type and its cards. GameModel is a scene
 * component that registers itself in Awake and clears the registration in OnDestroy. Between those
 * two calls, GetInstance returns it; at any other time, GetInstance logs an error and returns
 * null. The Players and Hands properties return the list objects themselves, so callers change the
 * model in place.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace zaldelin.evdaza.www
{
    public class InfoPlayer
    {
        // 玩家标识
        public TagPlayer Tag;
        // 玩家类型
        public TypePlayer Type;
        public string Name;
        public string FileAvatar;
        // 玩家出牌完毕剩余的牌
        public List<InfoPoker> Pokers = new List<InfoPoker>();
        // 玩家等级
        public int Level;
    }

    public class InfoHand
    {
        // 出牌的玩家
        public InfoPlayer Player;
        // 手牌
        public TypeHand Type;
        public List<InfoPoker> Pokers = new List<InfoPoker>();
    }

    public class GameModel:MonoBehaviour
    {
        // 当前玩家
        private InfoPlayer mPlayerCurrent;
        // 玩家列表
        private List<InfoPlayer> mPlayers = new List<InfoPlayer>();
        // 出牌列表
        private List<InfoHand> mHands = new List<InfoHand>();

        private static GameModel sInstance = null;

        public List<InfoPlayer> Players
        {
            get
            {
                return mPlayers;
            }
        }

        public List<InfoHand> Hands
        {
            get
            {
                return mHands;
            }
        }

        public InfoPlayer PlayerCurrent
        {
            get
            {
                return mPlayerCurrent;
            }
            set
            {
                mPlayerCurrent = value;
            }
        }

        /// <summary>
        /// This property is non-static but reads the same static field as GetInstance, so a
        /// reference to a GameModel is needed before it can be used.
        /// </summary>
        public GameModel Instance 
        {
            get
            {
                return sInstance;
            }
        }

        public void Awake()
        {
            sInstance = this;
        }

        public void OnDestroy()
        {
            sInstance = null;
        }

        public static GameModel GetInstance()
        {
            if(null == sInstance)
            {
                Debug.LogError("未初始化前不能调用");
                return null;
            }

            return sInstance;
        }
    }
}
