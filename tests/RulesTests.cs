/*
 * Checks the shared pieces in isolation: ServiceMessage's listener order, removal, type checks and
 * frame-based delays; the SimpleJson extension readers and error builders; a PackageProtocol round
 * trip; InfoTetris shapes and turns; InfoPoker ranks and the full deck. The ServiceMessage tests
 * build a fresh component through NewService after a world reset, so listeners and log counts
 * start from nothing. The other tests need no scene, and only the Tetris test resets the world
 * itself.
 */
using System.Collections.Generic;
using System.Linq;
using Pomelo.DotNetClient;
using SimpleJson;
using UnityEngine;
using Xunit;
using zaldelin.evdaza.www;

namespace Tests
{
    /// <summary>
    /// The rules that every job rests on: ServiceMessage, ExtendSimpleJson, PackageProtocol,
    /// InfoTetris and InfoPoker.
    /// </summary>
    public class RulesTests
    {
        static ServiceMessage NewService()
        {
            // Resets the world so log counts and any earlier ServiceMessage are cleared.
            World.Reset();
            ServiceMessage service = new GameObject("ServiceMessage").AddComponent<ServiceMessage>();
            // Advances one frame so the new component has run a frame before it is used.
            World.Frames(1);
            return service;
        }

        [Fact]
        public void ServiceMessageNotifiesEveryListenerInOrderAndRemovesOne()
        {
            ServiceMessage service = NewService();
            List<string> calls = new List<string>();
            System.Action<int> first = v => calls.Add("first " + v);
            System.Action<int> second = v => calls.Add("second " + v);
            service.AddListener("step", first);
            service.AddListener("step", second);

            // Listeners run in the order they were added.
            service.Notify("step", 7);
            Assert.Equal(new[] { "first 7", "second 7" }, calls);

            // RemoveListener reports true when the delegate was registered. After that, only the
            // second one is called.
            Assert.True(service.RemoveListener("step", first));
            calls.Clear();
            service.Notify("step", 8);
            Assert.Equal(new[] { "second 8" }, calls);
        }

        [Fact]
        public void ServiceMessageDelaysAsyncNotifyAFrameAndOnDelayItsTime()
        {
            ServiceMessage service = NewService();
            int async = 0;
            service.AddListener<int>("later", v => async += v);
            service.AsyncNotify("later", 3);
            // AsyncNotify does not call anything straight away. The call arrives on the next
            // frame.
            Assert.Equal(0, async);
            World.Frames(1);
            Assert.Equal(3, async);

            string delayed = null;
            service.OnDelay<string, string>((a, b) => delayed = a + b, 0.5f, "x", "y");
            // OnDelay fires only after 0.5 s of world time. Not firing after 20 frames but firing
            // by 26 means each frame steps between 0.5/26 and 0.5/20 seconds.
            World.Frames(20);
            Assert.Null(delayed);
            World.Frames(6);
            Assert.Equal("xy", delayed);
        }

        [Fact]
        public void ServiceMessageLogsACallWithOtherTypesOrAnUnknownName()
        {
            ServiceMessage service = NewService();
            int got = 0;
            service.AddListener<int>("ui_progress_step", v => got = v);

            // A notify with no argument and one with a string both fail to match the int listener.
            // Adding a string listener under the same name is refused too.
            service.Notify("ui_progress_step");
            service.Notify<string>("ui_progress_step", "40");
            Assert.False(service.AddListener<string>("ui_progress_step", s => { }));
            service.Notify("nobody_listens");

            Assert.Equal(0, got);
            // Each of those three mismatches logs the conversion failure once, and the int
            // listener is never called.
            Assert.Equal(3, World.Count("代理转换失败，名称:ui_progress_step"));
            Assert.True(World.Logged("未找到指定的消息:nobody_listens"));
        }

        [Fact]
        public void ExtendSimpleJsonReadsWithoutThrowing()
        {
            JsonObject json = SimpleJson.SimpleJson.DeserializeObject("{\"n\":7,\"s\":\"text\",\"list\":[{\"a\":1},2],\"f\":1.5}") as JsonObject;

            // A missing key and a non-number value both read as null, not as an exception.
            Assert.Null(json.GetInt("missing"));
            Assert.Null(json.GetInt("s"));
            Assert.Equal(7, json.GetInt("n"));
            // GetString turns a number into its text.
            Assert.Equal("7", json.GetString("n"));
            Assert.Equal(1.5f, json.GetFloat("f"));
            // GetNode on a string value gives null.
            Assert.Null(json.GetNode("s"));

            int number;
            Assert.False(json.TryGetInt("missing", out number));
            // A failed TryGetInt still sets its out value, to −1.
            Assert.Equal(-1, number);
            JsonArray list;
            // "n" holds a number, not an array, so the node read fails.
            Assert.False(json.TryGetNode("n", out list));
            Assert.True(json.TryGetNode("list", out list));
            JsonObject item;
            Assert.True(list.TryGetNode(0, out item));
            // Item 1 is a number, not an object, so reading it as a node fails. Index 2 is past
            // the end, and −1 gives null.
            Assert.False(list.TryGetNode(1, out item));
            Assert.False(list.TryGetNode(2, out item));
            Assert.Null(list.GetNode(-1));
        }

        [Fact]
        public void ExtendSimpleJsonBuildsErrors()
        {
            JsonObject status = SimpleJson.SimpleJson.DeserializeObject("{\"status\":3,\"msg\":\"bad\"}") as JsonObject;
            JsonObject code = SimpleJson.SimpleJson.DeserializeObject("{\"code\":500}") as JsonObject;
            JsonObject ok = SimpleJson.SimpleJson.DeserializeObject("{\"code\":0}") as JsonObject;

            // With status present, GetError reports the status and the message.
            Assert.Equal("status:3;  msg:bad", status.GetError());
            // With only "code" present, GetError still labels it "status", while TryGetError below
            // labels it "code".
            Assert.Equal("status:500;  msg:null", code.GetError());
            Assert.Null(new JsonObject().GetError());

            string error;
            Assert.True(code.TryGetError(out error));
            Assert.Equal("code:500;  msg:null", error);
            // A code of 0 counts as no error, and the out value is null.
            Assert.False(ok.TryGetError(out error));
            Assert.Null(error);
            // TryGetError is an extension method, so it can be called on a null object. That case
            // counts as an error with its own message.
            Assert.True(((JsonObject)null).TryGetError(out error));
            Assert.Equal("message is empty", error);

            // Keys that hold null read as missing.
            Assert.True((SimpleJson.SimpleJson.DeserializeObject("{\"code\":2,\"msg\":null}") as JsonObject).TryGetError(out error));
            Assert.Equal("code:2;  msg:null", error);
            // With both keys null there is nothing to report, so GetError gives null.
            Assert.Null((SimpleJson.SimpleJson.DeserializeObject("{\"status\":null,\"code\":null}") as JsonObject).GetError());
        }

        [Fact]
        public void PackageProtocolEncodesAndDecodesA300ByteBody()
        {
            byte[] body = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            byte[] buffer = PackageProtocol.encode(PackageType.PKG_DATA, body);

            // A 4-byte header precedes the 300-byte body.
            Assert.Equal(304, buffer.Length);
            // The header is the type byte 4 for PKG_DATA, then the body length as three big-endian
            // bytes: 0x00012C = 300.
            Assert.Equal(new byte[] { 4, 0x00, 0x01, 0x2C }, buffer.Take(4).ToArray());
            Package package = PackageProtocol.decode(buffer);
            Assert.Equal(PackageType.PKG_DATA, package.type);
            Assert.Equal(300, package.length);
            Assert.Equal(body, package.body);
        }

        [Fact]
        public void InfoTetrisMakesTheSevenShapesAndTurnsThemBack()
        {
            World.Reset();
            HashSet<string> shapes = new HashSet<string>();
            // 300 draws are enough for the test to expect all seven shapes to come up.
            for (int i = 0; i < 300; ++i)
            {
                List<List<int>> block = InfoTetris.RandomBlock();
                // Each block is a rectangle with four filled cells.
                Assert.All(block, row => Assert.Equal(block[0].Count, row.Count));
                Assert.Equal(4, block.Sum(row => row.Count(cell => 0 != cell)));
                shapes.Add(string.Join("/", block.Select(row => string.Join("", row))));

                List<List<int>> turned = block;
                for (int turn = 0; turn < 4; ++turn)
                {
                    List<List<int>> before = turned;
                    string copy = string.Join("/", before.Select(row => string.Join("", row)));
                    turned = InfoTetris.ChangeBlock(before);
                    // ChangeBlock returns a new grid and leaves its input unchanged.
                    Assert.Equal(copy, string.Join("/", before.Select(row => string.Join("", row))));
                    // A turn swaps the dimensions: the old row count becomes the new column count.
                    Assert.Equal(before.Count, turned[0].Count);
                }
                // Four turns bring the block back to its first layout.
                Assert.Equal(block, turned);
            }
            Assert.Equal(7, shapes.Count);
            // Each of the seven shapes fills its cells with a different non-zero value.
            Assert.Equal(7, shapes.Select(s => s.Replace("0", "").Replace("/", "")[0]).Distinct().Count());
        }

        [Fact]
        public void InfoPokerNumbersAndTheWholeDeck()
        {
            // The ace ranks above the king at 14, then the 2 at 15, then the small and big jokers
            // at 16 and 17.
            Assert.Equal(14, InfoPoker.GetNumber(CodePoker.POKER_HEART_1));
            Assert.Equal(15, InfoPoker.GetNumber(CodePoker.POKER_CLUB_2));
            Assert.Equal(16, InfoPoker.GetNumber(CodePoker.POKER_JOKER_SMALL));
            Assert.Equal(17, InfoPoker.GetNumber(CodePoker.POKER_JOKER_BIG));
            Assert.Equal(13, InfoPoker.GetNumber(CodePoker.POKER_BOX_K));

            List<InfoPoker> pokers = new List<InfoPoker>();
            InfoPoker.AddAllPoker(pokers);
            // AddAllPoker adds all 54 cards, each code exactly once, with four aces.
            Assert.Equal(54, pokers.Count);
            Assert.Equal(54, pokers.Select(p => p.Poker).Distinct().Count());
            Assert.Equal(4, pokers.Count(p => InfoPoker.GetNumber(p.Poker) == 14));
        }
    }
}
