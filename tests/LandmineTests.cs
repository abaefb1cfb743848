/*
 * Starts a seeded game server (Servers), walks the client through Loading and Menu into Landmine,
 * then clicks board cells by screen pixel and compares the sprites in the "screen" listing with
 * the server's Board. Each test owns its Servers in a using block. The heartbeat test relies on
 * that disposal to see the client lose the server. The last two tests bypass the network. They
 * call ModuleDesktopLandmine's private OnLandmine by reflection and send ServiceMessage
 * notifications to check which changes, digs and flags are forwarded. They also check that
 * ClientPomeloDonet drops pushes and requests made before it has a client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using GameServer;
using landmine.pritevo.evdaza;
using Pomelo.DotNetClient;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The network login and Landmine against a seeded game server, then the rules of
    /// ModuleDesktopLandmine and ClientPomeloDonet.
    /// </summary>
    public class LandmineTests
    {
        /// <summary>Loading, Menu, then Landmine; after a visit to another game first, if one is named.</summary>
        static Servers Enter(int seed, string before = null)
        {
            // Created before Loading starts because the login during Loading and Menu goes to it;
            // the caller disposes it.
            Servers servers = new Servers(seed);
            // The version host lives only for the Loading run and is disposed once Menu has logged
            // in.
            using (World.VersionHost())
            {
                World.Reset("WindowsPlayer");
                Runner.Start("Loading");
                Assert.True(World.Answered(() => "Menu" == World.ActiveScene && World.Logged("login type:")));
            }
            if (null != before)
            {
                Runner.Execute("button " + before);
                Assert.True(World.Answered(() => before == World.ActiveScene));
                Runner.Execute("button Menu");
                Runner.Wait(0.1f);
            }
            Runner.Execute("button Landmine");
            // 81 block sprites mean the 9 x 9 board is drawn. Drawn and Click below map x and y
            // from 0 to 8.
            Assert.True(World.Answered(() => 81 == Screen("sprite block_").Count));
            return servers;
        }

        static List<string> Screen(string part) => Runner.Execute("screen").Where(l => l.Contains(part)).ToList();

        /// <summary>The sprite drawn at the centre of cell (x, y).</summary>
        static string Drawn(int x, int y)
        {
            return Screen("sprite block_").Single(l =>
            {
                // Takes the last parenthesised pair of the line as the world x and y. Cell (4, 4)
                // should sit at -1.28 + 0.32 * 4 = 0 on both axes, within 0.005.
                string[] at = l.Substring(l.LastIndexOf('(') + 1).TrimEnd(')').Split(", ");
                return Math.Abs(float.Parse(at[0], System.Globalization.CultureInfo.InvariantCulture) - (-1.28f + 0.32f * x)) < 0.005f
                    && Math.Abs(float.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture) - (-1.28f + 0.32f * y)) < 0.005f;
            });
        }

        static void Click(int x, int y)
        {
            // Screen pixels: cell (0, 0) is clicked at (272, 112) and each cell adds 32, so cell
            // (8, 8) is at (528, 368).
            Runner.Execute(string.Format("click {0} {1}", 272 + 32 * x, 112 + 32 * y));
            Runner.Wait(0.1f);
        }

        /// <summary>Digs a cell and waits for the server to open it.</summary>
        static void Dig(Board board, int x, int y)
        {
            Click(x, y);
            // LANDMINE_BLOCK marks a cell the server has not opened, so the wait ends once the
            // server has opened this one.
            Assert.True(World.Answered(() => Board.LANDMINE_BLOCK != board.Cell(x, y)));
        }

        /// <summary>
        /// Index i gives x = i % Width and y = i / Width. On a 9-wide board, i = 10 gives (1, 1).
        /// </summary>
        static IEnumerable<int[]> Cells(Board board) => Enumerable.Range(0, board.Width * board.Height).Select(i => new[] { i % board.Width, i / board.Width });

        [Fact]
        public void TheClientLogsInThroughTheGateAndTheConnector()
        {
            using (Enter(1))
            {
                // The login path in order: the gate answers 200, queryConnector names the
                // connector on port 4002, then the connector's login answers with a root_ name.
                Assert.True(World.Logged("ip:127.0.0.1"));
                Assert.True(World.Logged("connect gate:{\"code\":200"));
                Assert.True(World.Logged("route:gate.gateHandler.queryConnector; data:{\"code\":0,\"server\":[{\"host\":\"127.0.0.1\",\"port\":4002}]}"));
                Assert.True(World.Logged("connect connector:"));
                Assert.True(World.Logged("login type:MSG_RESPONSE; route:connector.connectorHandler.login; data:{\"code\":0,\"name\":\"root_"));
            }
        }

        [Fact]
        public void TheBoardTimerScoreAndRankingAreShownAfterTetris()
        {
            using (Enter(1, "Tetris"))
            {
                // block_11 is drawn for every unopened cell. Visiting Tetris first must not leave
                // the board in another state.
                Assert.Equal(81, Screen("sprite block_11").Count);
                Runner.Wait(2.1f);
                Assert.Contains("Timer:  2", Screen("Timer:").Single());
                Assert.Contains("Score: 0", Screen("Score:").Single());
                // Rank 1 is the logged-in root_ player with score 0.
                Assert.Matches("1 +root_\\d+ +0", Screen("Rank1:").Single());
            }
        }

        [Fact]
        public void AClickOpensWhatTheServerDecides()
        {
            using (Servers servers = Enter(2))
            {
                Board board = servers.Boards.Values.Single();
                int[] safe = Cells(board).First(c => !board.IsMine(c[0], c[1]));

                Dig(board, safe[0], safe[1]);

                // The opened cell takes the sprite named after the server's value. The trailing
                // space keeps block_1 from matching block_11.
                Assert.True(World.Answered(() => Drawn(safe[0], safe[1]).Contains("sprite block_" + board.Cell(safe[0], safe[1]) + " ")));
                // The client shows exactly as many opened cells as the server opened, even when
                // one dig opens more than the clicked cell.
                Assert.Equal(81 - Cells(board).Count(c => Board.LANDMINE_BLOCK == board.Cell(c[0], c[1])), 81 - Screen("sprite block_11 ").Count);
            }
        }

        [Fact]
        public void TheToolSetsAndClearsAFlag()
        {
            using (Servers servers = Enter(3))
            {
                Board board = servers.Boards.Values.Single();
                Runner.Execute("button Tool");
                // In flag mode the Tool button shows the tool_normal_flag image.
                Assert.Single(Screen("Tool: image tool_normal_flag"));

                // Beside the board, 27 px left of cell (0, 3) and below cell (0, 0): nothing is flagged.
                Runner.Execute("click 229 208");
                Runner.Execute("click 272 69");
                Runner.Wait(0.1f);
                // block_21 is the flag sprite; neither click outside the board placed one.
                Assert.Empty(Screen("sprite block_21 "));

                Click(0, 0);
                Assert.Contains("sprite block_21 ", Drawn(0, 0));
                // A second click in flag mode clears the flag. The server's cell stays unopened
                // throughout, so flagging sends nothing that opens it.
                Click(0, 0);
                Assert.Contains("sprite block_11 ", Drawn(0, 0));
                Assert.Equal(Board.LANDMINE_BLOCK, board.Cell(0, 0));

                // A touch that went to the tool button lying over cell (0, 0) flags nothing.
                Input.HostTouch(new Vector2(272, 112), TouchPhase.Ended);
                // The touch that ends on cell (0, 0)'s pixel is reported as over UI for the next
                // frame, so the desktop must ignore it.
                UnityEngine.EventSystems.EventSystem.current.HostPointerOverUi(0);
                Runner.Wait(0.1f);
                Assert.Contains("sprite block_11 ", Drawn(0, 0));
            }
        }

        [Fact]
        public void AMineEndsTheGameAndReplayStartsANewBoard()
        {
            using (Servers servers = Enter(4))
            {
                Board board = servers.Boards.Values.Single();
                int[] mine = Cells(board).First(c => board.IsMine(c[0], c[1]));

                Dig(board, mine[0], mine[1]);
                // The failure text is compared as the scene spells it.
                Assert.True(World.Answered(() => "Failuer!" == GameObject.Find("GameOverText").GetComponent<Text>().text));
                // The game-over panel is shown by moving it to the origin.
                Assert.Equal(Vector3.zero, GameObject.Find("GameOver").transform.position);
                Assert.Equal(10, Screen("sprite block_12 ").Count);

                Runner.Execute("button Replay");
                Assert.True(World.Answered(() => 81 == Screen("sprite block_11 ").Count));
                // Replay makes the server build a new Board object rather than reset the old one.
                Assert.NotSame(board, servers.Boards.Values.Single());
            }
        }

        [Fact]
        public void OpeningEverySafeCellWinsWithAScore()
        {
            using (Servers servers = Enter(5))
            {
                Board board = servers.Boards.Values.Single();
                foreach (int[] cell in Cells(board).Where(c => !board.IsMine(c[0], c[1])).ToList())
                {
                    // The board is re-read on every pass because an earlier dig may already have
                    // opened this cell.
                    if (Board.LANDMINE_BLOCK == board.Cell(cell[0], cell[1]))
                        Dig(board, cell[0], cell[1]);
                }
                Assert.True(board.Won);
                // The game-over text and the Score label must show the same final score.
                Assert.True(World.Answered(() => GameObject.Find("GameOverText").GetComponent<Text>().text == "score:171"));
                Assert.Contains("Score: 171", Screen("Score:").Single());
            }
        }

        [Fact]
        public void TheHeartbeatReachesTheServerAndALostServerIsReportedAndTriedAgain()
        {
            using (Servers servers = Enter(6))
            {
                // Steps the player loop directly for 300 / PlayerLoop.FrameTime frames, during
                // which exactly one heartbeat must reach the server.
                for (int frame = 0; frame < 300 / PlayerLoop.FrameTime; ++frame)
                    PlayerLoop.Frame();
                Assert.True(World.Answered(() => 1 == servers.Heartbeats));
                // The heartbeat must not produce a delegate conversion failure for client_request.
                Assert.False(World.Logged("代理转换失败，名称:client_request"));
            }
            // Leaving the using block disposes Servers; the client then logs the disconnect, tries
            // again and reports a net error.
            Assert.True(World.Answered(() => World.Logged("OnDisconnect, reconnect server")));
            Assert.True(World.Answered(() => World.Logged("net error:")));
        }

        static void OnLandmine(ModuleDesktopLandmine desktop, string json)
        {
            // Wraps the JSON as a MSG_RESPONSE with id 1 on the dig route and hands it straight to
            // the private OnLandmine. The short wait lets the resulting notifications run.
            Message message = new Message(MessageType.MSG_RESPONSE, 1, "landmine.landmineHandler.dig", SimpleJson.SimpleJson.DeserializeObject(json) as JsonObject);
            typeof(ModuleDesktopLandmine).GetMethod("OnLandmine", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(desktop, new object[] { message });
            Runner.Wait(0.02f);
        }

        [Fact]
        public void TheDesktopForwardsChangesDigsFlagsAndRefusesErrors()
        {
            World.Reset();
            Runner.Start("Landmine");
            Runner.Wait(0.1f);
            ServiceMessage service = ServiceMessage.GetInstance();
            ModuleDesktopLandmine desktop = GameObject.Find("Desktop").GetComponent<ModuleDesktopLandmine>();
            List<int> forwarded = new List<int>();
            List<InfoLandmine> last = null;
            List<string> requests = new List<string>();
            service.AddListener<List<InfoLandmine>>("ui_landmine", cells =>
            {
                forwarded.Add(cells.Count);
                last = cells;
            });
            service.AddListener<string, JsonObject, Action<Message>>("client_request", (route, body, callback) => requests.Add(route + body));

            // The first message forwards 2 of its 3 entries (the one without "block" is not
            // counted). The second forwards only (1, 0), whose block changed from 11 to 3. The
            // third changes nothing and sends no notification at all.
            OnLandmine(desktop, "{\"block\":[{\"x\":0,\"y\":0,\"block\":11},{\"x\":1,\"y\":0,\"block\":11},{\"x\":2,\"y\":0}]}");
            OnLandmine(desktop, "{\"block\":[{\"x\":0,\"y\":0,\"block\":11},{\"x\":1,\"y\":0,\"block\":3}]}");
            OnLandmine(desktop, "{\"block\":[{\"x\":0,\"y\":0,\"block\":11}]}");
            Assert.Equal(new[] { 2, 1 }, forwarded);

            // A response with a non-zero code is logged with its code and msg, and its blocks are
            // not applied.
            OnLandmine(desktop, "{\"code\":3,\"msg\":\"bad\",\"block\":[{\"x\":0,\"y\":0,\"block\":1}]}");
            Assert.True(World.Logged("response error:code:3;  msg:bad"));
            Assert.Equal(2, forwarded.Count);

            // (1, 0) is open after the second message, so digging it sends no request. (0, 0) is
            // still 11, so digging it sends one with its x and y as the body.
            service.Notify<int, int>("landmine_dig", 1, 0);
            Assert.Empty(requests);
            service.Notify<int, int>("landmine_dig", 0, 0);
            Assert.Equal(new[] { "landmine.landmineHandler.dig{\"x\":0,\"y\":0}" }, requests);

            // Flagging the open (1, 0) forwards nothing. Flagging (0, 0) twice forwards twice and
            // leaves the cell back at LANDMINE_BLOCK: set, then cleared.
            service.Notify<int, int>("landmine_flag", 1, 0);
            Assert.Equal(2, forwarded.Count);
            service.Notify<int, int>("landmine_flag", 0, 0);
            service.Notify<int, int>("landmine_flag", 0, 0);
            Assert.Equal(4, forwarded.Count);
            Assert.Equal(LANDMINEBLOCK.LANDMINE_BLOCK, last.Single().Status);
        }

        [Fact]
        public void PushesAndRequestsBeforeThereIsAClientAreDropped()
        {
            using (Servers servers = new Servers(7))
            {
                World.Reset();
                Runner.Start("Menu");
                // The network component is added by hand in Menu, before any client exists.
                new GameObject("Network").AddComponent<ClientPomeloDonet>();
                bool answered = false;
                // Both calls are made before the login logged on the next line has happened.
                ServiceMessage.GetInstance().Notify<string, Action<Message>>("client_on", "player_info", m => answered = true);
                ServiceMessage.GetInstance().Notify<string, JsonObject, Action<Message>>("client_request", "landmine.landmineHandler.enterDesktop", new JsonObject(), m => answered = true);
                Assert.True(World.Answered(() => World.Logged("login type:")));
                Runner.Wait(0.2f);

                // Neither callback ran and the server built no board: calls made without a client
                // are dropped, not queued until login.
                Assert.False(answered);
                Assert.Empty(servers.Boards);
            }
        }
    }
}
