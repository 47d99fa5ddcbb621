/*
 * Checks the generator: a full valid board for each size, then whole batches of puzzles in both
 * modes. One mode generates until a time limit passes and the other until a cell count is reached.
 * The tests also cover cancelling a batch. Every batch ends with one event whose board index and
 * progress are both int.MaxValue, and the tests wait for it or check for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sudoku2;
using Xunit;

namespace Sudoku2.Tests
{
    /// <summary>
    /// Full boards and puzzles.
    /// </summary>
    public class SudBoardGeneratorTests
    {
        [Fact]
        public void GenerateFullBoard_FillsValid9And16Boards()
        {
            // An empty board array is enough here, because GenerateFullBoard takes the board to
            // fill as an argument.
            SudBoardGenerator generator = new SudBoardGenerator(new SudBoard[0]);
            int iTryCount;

            // A 9x9 and a 16x16 board go through the same steps, so a full board is checked for
            // both sizes.
            foreach (SudBoard board in new SudBoard[] { new SudBoard9(), new SudBoard16() })
            {
                generator.GenerateFullBoard(new Random(1), board, out iTryCount);
                Assert.Equal(0, board.FreeCell);
                Assert.True(board.IsSolutionFound());
            }
        }

        [Fact]
        public void GenerateBoards_ByTimeOutGivesUniquePuzzlesAtLevelAndEndEvent()
        {
            SudBoard[] arrBoard = { new SudBoard9(), new SudBoard9() };
            SudBoardGenerator generator = new SudBoardGenerator(arrBoard);
            List<SudBoardGenerator.ProgressEventArg> lstEvent = new List<SudBoardGenerator.ProgressEventArg>();
            // The handler stores a copy rather than e itself, because the generator reuses the
            // same event argument for its next event.
            generator.ProgressEvent += (sender, e) => lstEvent.Add(new SudBoardGenerator.ProgressEventArg { BoardIndex = e.BoardIndex, Progress = e.Progress });

            // With the last flag false, the call returns only when the batch is done, so the
            // checks can follow at once.
            generator.GenerateBoards(new Random(2), TimeSpan.FromSeconds(30), SudBoard.LevelE.Medium, false);

            foreach (SudBoard board in arrBoard)
            {
                SudBoard.LevelE eLevel;
                Assert.True(board.FreeCell > 0);
                Assert.Equal(1, board.Solve(false, out eLevel));
                Assert.True(eLevel <= SudBoard.LevelE.Medium);
            }
            // At least one event must report the second board, so both boards of the array were
            // worked on.
            Assert.Contains(lstEvent, e => e.BoardIndex == 1);
            Assert.Equal(int.MaxValue, lstEvent[lstEvent.Count - 1].BoardIndex);
            Assert.Equal(int.MaxValue, lstEvent[lstEvent.Count - 1].Progress);
        }

        [Fact]
        public void GenerateBoards_ByCountInTaskStopsAtThatCount()
        {
            SudBoard9 board = new SudBoard9();
            SudBoardGenerator generator = new SudBoardGenerator(new SudBoard[] { board });
            ManualResetEventSlim evtDone = new ManualResetEventSlim();
            generator.ProgressEvent += (sender, e) =>
            {
                if (e.BoardIndex == int.MaxValue)
                {
                    evtDone.Set();
                }
            };

            // With the last flag true, the call returns before the work is done. The test waits
            // for the end event for up to 60 seconds before it reads the board.
            generator.GenerateBoards(new Random(3), 40, SudBoard.LevelE.Difficult, true);

            Assert.True(evtDone.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(40, board.UsedCell);
            Assert.Equal(1, board.Solve(false));
        }

        [Fact]
        public void CancelGeneration_StopsTheBatch()
        {
            SudBoard[] arrBoard = { new SudBoard9(), new SudBoard9(), new SudBoard9() };
            SudBoardGenerator generator = new SudBoardGenerator(arrBoard);
            int iLastIndex = -1;
            generator.ProgressEvent += (sender, e) =>
            {
                iLastIndex = e.BoardIndex;
                // The batch is cancelled from inside the handler, at the first progress event that
                // reports 1.
                if (e.Progress == 1)
                {
                    generator.CancelGeneration();
                }
            };

            generator.GenerateBoards(new Random(4), TimeSpan.FromSeconds(30), SudBoard.LevelE.Easy, false);

            Assert.True(generator.IsCancel);
            Assert.Equal(int.MaxValue, iLastIndex);
            // The first board is full or nearly full when the cancel comes, so it keeps at least
            // 80 used cells. The second board is never touched.
            Assert.True(arrBoard[0].UsedCell >= 80);
            Assert.Equal(0, arrBoard[1].UsedCell);
        }
    }
}
