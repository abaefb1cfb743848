/*
 * Drives Tetris through the runner's scene commands (drag, wait, release, button, screen) and
 * through ServiceMessage notifications, then checks the game singleton's player and board state
 * and the drawn screen lines. Every test calls Start first, because the helpers read whatever game
 * that start built. Place and Fill then overwrite the current piece and board rows directly, with
 * no collision check. Game time only advances through the runner's waits, which is how the fall
 * counts in the assertions are reached.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tetris played through its scene and the runner's commands, then ModulePlayerTetris's and
    /// ModuleUserControl's rules.
    /// </summary>
    public class TetrisTests
    {
        /// <summary>
        /// Re-read on each access, so it always refers to the first player of the game that Start
        /// just built.
        /// </summary>
        static InfoPlayerTetris Player => InfoGameTetris.GetInstance().Players[0];
        /// <summary>
        /// Indexed [row][column]. Row 0 is the floor, since falling pieces lock there.
        /// </summary>
        static List<List<int>> Board => InfoGameTetris.GetInstance().Block.Block;

        /// <summary>
        /// The 0.1 s wait lets the scene's first frames run, so the current piece and the next
        /// pieces exist before any test touches them.
        /// </summary>
        static void Start()
        {
            World.Reset();
            Runner.Start("Tetris");
            Runner.Execute("wait 0.1");
        }

        /// <summary>
        /// Each swipe advances game time by 0.4 s. For example, the 0.1 s start plus three swipes
        /// reaches 1.3 s, which passes the falls at 0.5 s and 1 s.
        /// </summary>
        static void Swipe(int x, int y)
        {
            Runner.Execute(string.Format("drag Stick {0} {1}", x, y));
            Runner.Execute("wait 0.4");
            Runner.Execute("release Stick");
        }

        /// <summary>
        /// Each int array is one row. The first row lands on the piece's PositionY and later rows
        /// go upward.
        /// </summary>
        static List<List<int>> Shape(params int[][] rows) => rows.Select(r => r.ToList()).ToList();

        /// <summary>
        /// Overwrites player 0's current piece and position in place, with nothing checked against
        /// the board.
        /// </summary>
        static void Place(List<List<int>> block, int x, int y)
        {
            Player.Block.Block = block;
            Player.Block.PositionX = x;
            Player.Block.PositionY = y;
        }

        /// <summary>
        /// Sets every column below InfoTetris.CountX to 1, except the skipped columns, which become
        /// 0.
        /// </summary>
        static void Fill(int row, params int[] skip)
        {
            for (int x = 0; x < InfoTetris.CountX; ++x)
                Board[row][x] = skip.Contains(x) ? 0 : 1;
        }

        /// <summary>
        /// Sends a move offset for player 0 without going through input. A downward move onto the
        /// stack locks the piece there.
        /// </summary>
        static void Move(int x, int y) => ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", 0, x, y);

        [Fact]
        public void StartDrawsThePieceAndThreeNext()
        {
            Start();
            List<string> screen = Runner.Execute("screen");

            // The current piece and three next pieces, four cells each.
            Assert.Equal(16, screen.Count(l => l.Contains("sprite block_")));
            Assert.Equal(4, screen.Count(l => l.Contains("sprite block_") && (l.EndsWith(", 4.80)") || l.EndsWith(", 5.04)"))));
            Assert.Equal(3, Player.NextBlocks.Count);
            Assert.Contains(screen, l => l.Contains("Score: text \"0\""));
        }

        [Fact]
        public void SwipesMoveDropAndRotateThePiece()
        {
            Start();
            Place(Shape(new[] { 3, 3, 3 }, new[] { 0, 3, 0 }), 5, 20);

            Swipe(40, 0);
            Assert.Equal(6, Player.Block.PositionX);
            Swipe(-40, 0);
            Assert.Equal(5, Player.Block.PositionX);
            Swipe(0, -40);
            // One row by the swipe, two by the fall (at 0.5 s and 1 s).
            Assert.Equal(17, Player.Block.PositionY);

            Runner.Execute("button Rotate");
            Assert.Equal(Shape(new[] { 0, 3 }, new[] { 3, 3 }, new[] { 0, 3 }), Player.Block.Block);

            // The rotated piece sits at x 5. Its bottom row holds only column 6 and its second row
            // holds column 5, which is why those two cells are checked after the upward swipe
            // drops it.
            Swipe(0, 40);
            Assert.Equal(3, Board[0][6]);
            Assert.Equal(3, Board[1][5]);
            // The next piece, one row down by the fall at 2 s.
            Assert.Equal(19, Player.Block.PositionY);
        }

        [Fact]
        public void PiecesWrapAroundTheSides()
        {
            Start();
            Place(Shape(new[] { 1, 1, 1, 1 }), 0, 20);

            Swipe(-40, 0);

            // The position is kept at -1 rather than clamped, and the cell that falls off the left
            // edge is drawn on the far side.
            Assert.Equal(-1, Player.Block.PositionX);
            Assert.Contains(Runner.Execute("screen"), l => l.Contains("sprite block_1") && l.EndsWith("(2.16, 4.56)"));
        }

        [Fact]
        public void AFullRowIsClearedScoredAndTheNextPieceComes()
        {
            Start();
            Fill(0, 5, 6, 7, 8);
            Board[1][0] = 2;
            Place(Shape(new[] { 1, 1, 1, 1 }), 5, 20);
            List<List<int>> next = Player.NextBlocks[0].Block;

            Swipe(0, 40);

            Assert.Equal(2, Board[0][0]);
            Assert.Equal(1, Board[0].Count(cell => 0 != cell));
            Assert.Equal(0, Board[1][0]);
            Assert.Contains(Runner.Execute("screen"), l => l.Contains("Score: text \"100\""));
            // The first queued piece becomes the current one by reference, and the queue is
            // refilled to three.
            Assert.Same(next, Player.Block.Block);
            Assert.Equal(3, Player.NextBlocks.Count);
        }

        [Fact]
        public void TheFourthSwipeTheSameWayMovesThreeColumns()
        {
            Start();
            Place(Shape(new[] { 2, 2 }, new[] { 2, 2 }), 0, 20);

            // X goes 0, 1, 2, 3 and then jumps to 6 on the fourth swipe.
            Swipe(40, 0);
            Swipe(40, 0);
            Swipe(40, 0);
            Assert.Equal(3, Player.Block.PositionX);
            Swipe(40, 0);
            Assert.Equal(6, Player.Block.PositionX);
        }

        [Fact]
        public void TouchJoystickScalesXAndYAndLogsAnIndexPastTheButtons()
        {
            Start();
            TouchJoystick joystick = GameObject.Find("Joystick").GetComponent<TouchJoystick>();
            // A z of 3 shows that the joystick scale changes only x and y.
            joystick.mJoystick.transform.localScale = new Vector3(1, 1, 3);

            joystick.SetJostickScale(2f);
            // Index 1 is past the single button, so only button 0 is scaled and the out-of-range
            // message is logged.
            joystick.SetButtonScale(1.5f, 0);
            joystick.SetButtonScale(1.5f, 1);

            Assert.Equal(new Vector3(2, 2, 3), joystick.mJoystick.transform.localScale);
            Assert.Equal(new Vector3(1.5f, 1.5f, 1), joystick.mButtons[0].transform.localScale);
            Assert.True(World.Logged("超出按钮索引:1;  按钮个数:1"));
        }

        [Fact]
        public void APieceFallsRowByRowAndLocksAtTheFloorAndOnAnotherPiece()
        {
            Start();
            Place(Shape(new[] { 2, 2 }, new[] { 2, 2 }), 3, 2);
            List<List<int>> next = Player.NextBlocks[0].Block;
            // Falls at 0.5 s and 1 s take y from 2 to 1 to 0, and the next fall at 1.5 s locks the
            // piece and brings the queued piece in at y 20.
            Runner.Execute("wait 0.5");
            Assert.Equal(1, Player.Block.PositionY);
            Runner.Execute("wait 0.5");
            Assert.Equal(0, Player.Block.PositionY);
            Runner.Execute("wait 0.5");
            Assert.Equal(2, Board[0][3]);
            Assert.Equal(2, Board[1][4]);
            Assert.Same(next, Player.Block.Block);
            Assert.Equal(20, Player.Block.PositionY);

            Place(Shape(new[] { 2, 2 }, new[] { 2, 2 }), 3, 2);
            // Rows 0 and 1 are filled at columns 3 and 4, so the move is blocked and the piece
            // locks at rows 2 and 3.
            Move(0, -1);
            Assert.Equal(2, Board[3][3]);
            Assert.Equal(2, Board[2][4]);

            // A piece that overlaps the stack where it locks writes none of its cells.
            Board[6][4] = 1;
            Place(Shape(new[] { 2, 2 }, new[] { 2, 2 }), 3, 6);
            Move(0, -1);
            Assert.Equal(0, Board[6][3]);
            Assert.Equal(0, Board[7][3]);
        }

        [Fact]
        public void ARotationTakesTheFirstFreeOffsetOrIsDropped()
        {
            Start();
            // The cell at row 1, column 0 blocks the vertical shape at x 0, so the rotation takes
            // x 1.
            Board[1][0] = 1;
            Place(Shape(new[] { 1, 1, 1, 1 }), 0, 0);
            ServiceMessage.GetInstance().Notify<int>("tetris_deformation", 0);
            Assert.Equal(1, Player.Block.PositionX);
            Assert.Equal(4, Player.Block.Block.Count);

            // With row 5 full, a vertical shape from row 4 crosses it at every offset, so the
            // rotation is dropped.
            Fill(5);
            Place(Shape(new[] { 1, 1, 1, 1 }), 0, 4);
            ServiceMessage.GetInstance().Notify<int>("tetris_deformation", 0);
            Assert.Equal(0, Player.Block.PositionX);
            Assert.Single(Player.Block.Block);
        }

        [Fact]
        public void TwoAdjacentFullRowsAreBothCleared()
        {
            Start();
            // The O piece fills the gaps in both rows, the cell at column 9 falls two rows, and
            // the score is 100 per row.
            Fill(0, 5, 6);
            Fill(1, 5, 6);
            Board[2][9] = 4;
            Place(Shape(new[] { 2, 2 }, new[] { 2, 2 }), 5, 10);

            ServiceMessage.GetInstance().Notify<int>("tetris_down", 0);

            Assert.Equal(4, Board[0][9]);
            Assert.Equal(1, Board[0].Count(cell => 0 != cell));
            Assert.Equal(200, Player.Score);
        }

        [Fact]
        public void UserControlKnowsFourDirectionsAndADeadZone()
        {
            Start();
            Place(Shape(new[] { 2, 2 }, new[] { 2, 2 }), 5, 15);

            // A 5 by 5 drag stays inside the dead zone, so no direction is logged and the piece
            // does not move.
            Swipe(5, 5);
            Assert.False(World.Logged("direction:"));
            Assert.Equal(5, Player.Block.PositionX);

            // The larger axis decides the direction, so 40 by 10 counts as a move right.
            Swipe(40, 10);
            Assert.Equal(6, Player.Block.PositionX);
            Swipe(-40, -10);
            Assert.Equal(5, Player.Block.PositionX);
            Swipe(10, -40);
            // One row by the swipe, three by the fall.
            Assert.Equal(11, Player.Block.PositionY);
            // A mostly upward swipe drops the piece to the floor.
            Swipe(-10, 40);
            Assert.Equal(2, Board[0][5]);
        }
    }
}
