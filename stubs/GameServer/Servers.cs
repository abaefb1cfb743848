// Stand-in of the game's servers (a game server, not rebuilt: a plain stand-in): the gate, which names
// its connector, and the connector, which logs players in and runs their landmine boards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Servers : IDisposable
    {
        public const string HeartbeatRoute = "connector.connectorHandler.heartbeat";
        readonly PomeloServer mGate;
        readonly PomeloServer mConnector;
        readonly Random mRandom;
        readonly Dictionary<string, int> mScores = new Dictionary<string, int>();

        /// <summary>Each player's board, by name.</summary>
        public readonly Dictionary<string, Board> Boards = new Dictionary<string, Board>();
        public int Heartbeats;

        public Servers(int? seed, int gatePort = 4001, int connectorPort = 4002)
        {
            mRandom = null == seed ? new Random() : new Random(seed.Value);
            mConnector = new PomeloServer("connector", IPAddress.Loopback, connectorPort, Connector);
            mGate = new PomeloServer("gate", IPAddress.Loopback, gatePort, (session, route, body) =>
            {
                if ("gate.gateHandler.queryConnector" != route)
                    return Error(404, "no route " + route);
                return new JsonObject { ["code"] = 0, ["server"] = new JsonArray(new JsonObject { ["host"] = "127.0.0.1", ["port"] = connectorPort }) };
            });
        }

        static JsonObject Error(int code, string msg) => new JsonObject { ["code"] = code, ["msg"] = msg };

        static JsonObject Blocks(IEnumerable<int[]> cells)
        {
            JsonArray array = new JsonArray();
            foreach (int[] cell in cells)
                array.Add(new JsonObject { ["x"] = cell[0], ["y"] = cell[1], ["block"] = cell[2] });
            return new JsonObject { ["block"] = array };
        }

        JsonNode Connector(Session session, string route, JsonObject body)
        {
            lock (this)
            {
                if ("connector.connectorHandler.login" == route)
                {
                    session.Name = (string)body["name"];
                    if (!mScores.ContainsKey(session.Name))
                        mScores[session.Name] = 0;
                    return new JsonObject { ["code"] = 0, ["name"] = session.Name };
                }
                if (null == session.Name)
                    return Error(500, "not logged in");
                switch (route)
                {
                    case HeartbeatRoute:
                        Heartbeats++;
                        Console.WriteLine("connector: heartbeat from " + session.Name);
                        return new JsonObject { ["code"] = 0 };
                    case "landmine.landmineHandler.enterDesktop":
                        return Enter(session, null != body["status"]);
                    case "landmine.landmineHandler.dig":
                        return Dig(session, (int)body["x"], (int)body["y"]);
                    default:
                        return Error(404, "no route " + route);
                }
            }
        }

        /// <summary>The player's board: a new one when status is given, when there is none, or when
        /// the last one is over.</summary>
        JsonNode Enter(Session session, bool fresh)
        {
            Board board;
            if (fresh || !Boards.TryGetValue(session.Name, out board) || board.Over)
                Boards[session.Name] = board = new Board(mRandom);
            List<int[]> cells = new List<int[]>();
            for (int y = 0; y < board.Height; ++y)
            {
                for (int x = 0; x < board.Width; ++x)
                    cells.Add(new[] { x, y, board.Cell(x, y) });
            }
            session.Push("player_info", new JsonObject { ["score"] = mScores[session.Name] });
            session.Push("landmine_ranking", Ranking());
            return Blocks(cells);
        }

        JsonNode Dig(Session session, int x, int y)
        {
            Board board;
            if (!Boards.TryGetValue(session.Name, out board))
                return Error(501, "no desktop");
            if (board.Over)
                return Error(502, "game is over");
            List<int[]> changed = board.Dig(x, y);
            if (board.Lost)
            {
                session.Push("landmine_update", Blocks(board.Reveal()));
                session.Push("landmine_game_over", new JsonObject { ["x"] = x, ["y"] = y });
            }
            else
            {
                mScores[session.Name] += changed.Count;
                if (board.Won)
                {
                    mScores[session.Name] += 100;
                    session.Push("landmine_game_win", new JsonObject { ["score"] = mScores[session.Name] });
                    session.Push("landmine_ranking", Ranking());
                }
                session.Push("player_info", new JsonObject { ["score"] = mScores[session.Name] });
            }
            return Blocks(changed);
        }

        JsonObject Ranking()
        {
            JsonArray ranking = new JsonArray();
            int index = 0;
            foreach (KeyValuePair<string, int> pair in mScores.OrderByDescending(p => p.Value).ThenBy(p => p.Key).Take(5))
                ranking.Add(new JsonObject { ["index"] = ++index, ["name"] = pair.Key, ["score"] = pair.Value });
            return new JsonObject { ["ranking"] = ranking };
        }

        public void Dispose()
        {
            mGate.Dispose();
            mConnector.Dispose();
        }
    }
}
