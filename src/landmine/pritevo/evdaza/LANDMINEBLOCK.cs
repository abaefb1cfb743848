/*
 * Keeps the client's copy of a minesweeper-style board in step with a game server and relays
 * board, ranking, score and result changes to the UI as named messages on ServiceMessage.
 * LANDMINEBLOCK holds the integer status codes that both this module and UiLandmine use for a
 * cell. ModuleDesktopLandmine registers its push handlers and requests the board through
 * OnClientStart. Board replies and pushes both arrive in OnLandmine, which merges them into
 * mLandmine and forwards only the cells that changed. Dig and flag events from the UI are checked
 * against that cache before anything is sent or changed.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Pomelo.DotNetClient;

namespace landmine.pritevo.evdaza
{
    /// <summary>
    /// Status codes for a cell: 1 to 8 are tags, 10, 11 and 12 are the LANDMINE_ codes, and 21 and
    /// 22 are flags. UiLandmine loads the sprite named block_ followed by the code, so every code
    /// here needs a matching sprite, and adding a code also means adding a case to its
    /// FlashLandmine switch.
    /// </summary>
    public class LANDMINEBLOCK
    {
        public const int TAG_ONE = 1;
        public const int TAG_TWO = 2;
        public const int TAG_THREE = 3;
        public const int TAG_FOUR = 4;
        public const int TAG_FIVE = 5;
        public const int TAG_SIX = 6;
        public const int TAG_SEVEN = 7;
        public const int TAG_EIGHT = 8;
        public const int LANDMINE_NONE = 10;
        public const int LANDMINE_BLOCK = 11;
        public const int LANDMINE_LANDMINE = 12;
        public const int FLAG_ONE = 21;
        public const int FLAG_TWO = 22;
    }

    /// <summary>
    /// Holds board state between the server and the UI. Server data comes in through the Message
    /// handlers, UI actions come in through the landmine_dig and landmine_flag events, and the
    /// results go out as ui_landmine, ui_ranking, ui_score and ui_game_over.
    /// </summary>
    public class ModuleDesktopLandmine : MonoBehaviour
    {
        /// <summary>
        /// Last known status of each cell, keyed by ToIndex. Server updates and local flag toggles
        /// both write to it, and it is the baseline OnLandmine compares against to decide what
        /// changed.
        /// </summary>
        private Dictionary<int, InfoLandmine> mLandmine = new Dictionary<int, InfoLandmine>();

        private int ToIndex(int x, int y)
        {
            // Packs a cell into one key, for example x = 3, y = 2 gives 20003. Keys stay distinct
            // only while x is between 0 and 9999, and UiLandmine must use the same formula so both
            // caches agree.
            return 10000 * y + x;
        }

        private void OnEnable()
        {
            // These subscriptions only exist while the component is enabled, and OnDisable removes
            // the same three handlers so no stale delegates stay on the shared message bus.
            ServiceMessage.GetInstance().AddListener<int>("client_start", OnClientStart);
            ServiceMessage.GetInstance().AddListener<int, int>("landmine_dig", OnLandmineDig);
            ServiceMessage.GetInstance().AddListener<int, int>("landmine_flag", OnLandmineFlag);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<int>("client_start", OnClientStart);
            ServiceMessage.GetInstance().RemoveListener<int, int>("landmine_dig", OnLandmineDig);
            ServiceMessage.GetInstance().RemoveListener<int, int>("landmine_flag", OnLandmineFlag);
        }

        // Use this for initialization
        void Start()
        {
            // Start enters the game with status 0, which is the only path in this class that
            // registers the server push handlers.
            OnClientStart(0);
        }

        private void OnClientStart(int status)
        {
            // Stays empty when status is 0, so the first enterDesktop request carries no fields.
            JsonObject o = new JsonObject();
            if (0 == status)
            {
                // Each client_on call binds a server route to a handler here. Landmine_update
                // shares OnLandmine with the enterDesktop reply, so pushed updates and the initial
                // board are merged the same way. A non-zero status skips this block, so calling
                // again with one does not register the handlers a second time.
                ServiceMessage.GetInstance().Notify<string, System.Action<Message>>("client_on", "landmine_update", OnLandmine);
                ServiceMessage.GetInstance().Notify<string, System.Action<Message>>("client_on", "landmine_ranking", OnLandmineRanking);
                ServiceMessage.GetInstance().Notify<string, System.Action<Message>>("client_on", "landmine_game_over", OnLandmineGameOver);
                ServiceMessage.GetInstance().Notify<string, System.Action<Message>>("client_on", "landmine_game_win", OnLandmineGameWin);
                ServiceMessage.GetInstance().Notify<string, System.Action<Message>>("client_on", "player_info", OnPlayerInfo);
            }
            else
            {
                // A non-zero status is passed to the server in the request body.
                o.Add("status", status);
            }
            // The board reply goes to OnLandmine, the same handler used for pushed landmine_update
            // messages.
            ServiceMessage.GetInstance().Notify<string, JsonObject, System.Action<Message>>("client_request", "landmine.landmineHandler.enterDesktop", o, OnLandmine);

            // Resets the on-screen timer to 0. UiTimer then counts up by one each second from this
            // value.
            ServiceMessage.GetInstance().Notify<int>("ui_timer", 0);
        }

        private void OnLandmine(Message msg)
        {
            // The whole handler body runs through Loom.QueueOnMainThread rather than inline. Its
            // try block catches and logs any exception thrown while parsing.
            Loom.QueueOnMainThread(() =>
            {
                try
                {
                    if (msg == null || msg.data == null)
                    {
                        Debug.LogError("response data err");
                        return;
                    }
                    Debug.Log("enterDesktop type:" + msg.type + "; route:" + msg.route + "; data:" + msg.data);
                    string error;
                    // A reply that carries an error is logged and dropped before any cell is read,
                    // so the cache is not changed.
                    if (msg.data.TryGetError(out error))
                    {
                        Debug.LogError("response error:" + error);
                        return;
                    }
                    JsonArray nBlock;
                    if (!msg.data.TryGetNode("block", out nBlock))
                    {
                        Debug.LogError("get block failed");
                        return;
                    }
                    InfoLandmine info = null;
                    int index = 0;
                    int x = 0;
                    int y = 0;
                    int block = 0;
                    JsonObject nItem = null;
                    List<InfoLandmine> landmines = new List<InfoLandmine>();
                    // An entry that lacks an object, x, y or block value is skipped, and the
                    // remaining entries are still applied.
                    for (int i = 0; i < nBlock.Count; i++)
                    {
                        nItem = null;
                        if (!nBlock.TryGetNode(i, out nItem))
                        {
                            continue;
                        }
                        if (!nItem.TryGetInt("x", out x))
                        {
                            continue;
                        }
                        if (!nItem.TryGetInt("y", out y))
                        {
                            continue;
                        }
                        if (!nItem.TryGetInt("block", out block))
                        {
                            continue;
                        }
                        index = ToIndex(x, y);
                        // Only new cells, or cells whose status differs from the cache, are
                        // collected. For example, if cell (3,2) is cached as 11 and arrives again
                        // as 11, it is skipped. If it arrives as 2, the cache is updated to 2 and
                        // the cell is forwarded.
                        if (mLandmine.TryGetValue(index, out info))
                        {
                            if (info.Status != block)
                            {
                                info.Status = block;
                                landmines.Add(info);
                            }
                        }
                        else
                        {
                            info = new InfoLandmine { X = x, Y = y, Status = block };
                            mLandmine.Add(index, info);
                            landmines.Add(info);
                        }
                    }

                    // The UI is notified only when at least one cell is new or changed, so a reply
                    // that repeats known data causes no redraw.
                    if (0 < landmines.Count)
                    {
                        ServiceMessage.GetInstance().Notify<List<InfoLandmine>>("ui_landmine", landmines);
                    }

                }
                catch (Exception e)
                {
                    Debug.LogError("error:" + e);
                }
            });
        }

        /// <summary>
        /// Handles a dig request from the UI. It checks the cached status and, if digging is
        /// allowed, asks the server. The local cache is not changed here, because the server's
        /// answer comes back through OnLandmine.
        /// </summary>
        private void OnLandmineDig(int x, int y)
        {
            Debug.Log("dig index: [" + x + "," + y + "]");
            int index = ToIndex(x, y);
            if (0 > index)
            {
                Debug.LogError("can not translate to index; [" + x + "," + y + "]");
                return;
            }
            InfoLandmine landmine = mLandmine[index];
            if (null == landmine)
            {
                Debug.LogError("can not find block: [" + x + "," + y + "]");
                return;
            }

            // Only the LANDMINE_BLOCK, LANDMINE_LANDMINE, FLAG_ONE and FLAG_TWO statuses send a
            // dig request. Cells showing a tag (1 to 8) or LANDMINE_NONE send nothing.
            if (landmine.Status == LANDMINEBLOCK.LANDMINE_BLOCK
                || landmine.Status == LANDMINEBLOCK.LANDMINE_LANDMINE
                || landmine.Status == LANDMINEBLOCK.FLAG_ONE
                || landmine.Status == LANDMINEBLOCK.FLAG_TWO
                )
            {
                //挖
                JsonObject o = new JsonObject();
                o.Add("x", x);
                o.Add("y", y);
                ServiceMessage.GetInstance().Notify<string, JsonObject, System.Action<Message>>(
                    "client_request",
                    "landmine.landmineHandler.dig",
                    o,
                    OnLandmine);
            }
        }

        /// <summary>
        /// Flagging is purely local, and no server request is sent. A cell with status 11 becomes
        /// 21, a cell with 21 returns to 11, and any other status, including 22, is left unchanged.
        /// </summary>
        private void OnLandmineFlag(int x, int y)
        {
            Debug.Log("flag index: [" + x + "," + y + "]");
            int index = ToIndex(x, y);
            if (0 > index)
            {
                Debug.LogError("can not translate to index; [" + x + "," + y + "]");
                return;
            }
            InfoLandmine landmine = mLandmine[index];
            if (null == landmine)
            {
                Debug.LogError("can not find block: [" + x + "," + y + "]");
                return;
            }

            List<InfoLandmine> landmines = new List<InfoLandmine>();
            if (landmine.Status == LANDMINEBLOCK.LANDMINE_BLOCK)
            {
                landmine.Status = LANDMINEBLOCK.FLAG_ONE;
                landmines.Add(landmine);
            }
            else if (landmine.Status == LANDMINEBLOCK.FLAG_ONE)
            {
                landmine.Status = LANDMINEBLOCK.LANDMINE_BLOCK;
                landmines.Add(landmine);
            }
            // Notifies the UI only when a toggle happened. This uses the same ui_landmine message
            // as server updates, so UiLandmine redraws the cell the same way.
            if (0 < landmines.Count)
            {
                ServiceMessage.GetInstance().Notify<List<InfoLandmine>>("ui_landmine", landmines);
            }
        }

        /// <summary>
        /// Parses the ranking push into InfoRanking rows on the main-thread queue and sends them as
        /// ui_ranking. Entries missing index, name or score are dropped, and an empty result sends
        /// nothing.
        /// </summary>
        private void OnLandmineRanking(Message msg)
        {
            //排行榜
            Loom.QueueOnMainThread(() =>
            {
                JsonArray nRanking = null;
                if (!msg.data.TryGetNode("ranking", out nRanking))
                {
                    return;
                }
                JsonObject nItem = null;
                int index = 0;
                int score = 0;
                string name = null;
                List<InfoRanking> rankings = new List<InfoRanking>();
                for (int i = 0; i < nRanking.Count; i++)
                {
                    // The as cast gives null for a non-object entry, and that entry is skipped.
                    nItem = nRanking[i] as JsonObject;
                    if (null == nItem)
                    {
                        continue;
                    }
                    if (!nItem.TryGetInt("index", out index))
                    {
                        continue;
                    }
                    if (!nItem.TryGetString("name", out name))
                    {
                        continue;
                    }
                    if (!nItem.TryGetInt("score", out score))
                    {
                        continue;
                    }
                    rankings.Add(new InfoRanking { Index = index, Name = name, Score = score });
                }

                if (0 < rankings.Count)
                {
                    ServiceMessage.GetInstance().Notify<List<InfoRanking>>("ui_ranking", rankings);
                }

            });
        }

        /// <summary>
        /// Shows the loss screen. Ui_game_over gets false and a fixed message, and the payload is
        /// only logged.
        /// </summary>
        private void OnLandmineGameOver(Message msg)
        {
            Loom.QueueOnMainThread(() =>
            {
                Debug.Log("game over type:" + msg.type + "; route:" + msg.route + "; data:" + msg.data);
                ServiceMessage.GetInstance().Notify<bool, string>("ui_game_over", false, "Failuer!");
            });
        }

        private void OnLandmineGameWin(Message msg)
        {
            Loom.QueueOnMainThread(() =>
            {
                Debug.Log("game win type:" + msg.type + "; route:" + msg.route + "; data:" + msg.data);
                int score = 0;
                // The return value is ignored, so the displayed score is whatever TryGetInt leaves
                // in score when the key is missing.
                msg.data.TryGetInt("score", out score);
                ServiceMessage.GetInstance().Notify<bool, string>("ui_game_over", true, string.Format("score:{0}", score));
            });
        }

        /// <summary>
        /// Forwards the player's score as ui_score. If the message has no score, nothing is sent
        /// and the shown score stays as it was.
        /// </summary>
        private void OnPlayerInfo(Message msg)
        {
            Loom.QueueOnMainThread(() =>
            {
                int score = 0;
                if (!msg.data.TryGetInt("score", out score))
                {
                    return;
                }
                ServiceMessage.GetInstance().Notify<int>("ui_score", score);
            });
        }
    }
}
