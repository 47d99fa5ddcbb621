/*
 * Checks the board: play rules, stepping through a cell's values, candidate masks, undo and redo,
 * solving, copies, saved history and square numbering. LoadPuzzle places a puzzle's given digits
 * as fixed cells. BoardText turns a board back into a puzzle string, so a test can show that a
 * solve left the board unchanged. Most tests trace a few cells by hand on a 9x9 board.
 */
using System;
using Sudoku2;
using Xunit;

namespace Sudoku2.Tests
{
    /// <summary>
    /// Plays, cycling, candidates, undo and redo, solving, copies, history and squares.
    /// </summary>
    public class SudBoardTests
    {
        /// <summary>
        /// A puzzle with one solution that hidden singles alone solve.
        /// </summary>
        private const string EasyPuzzle = "53..7....6..195....98....6.8...6...34..8.3..17...2...6.6....28....419..5....8..79";

        /// <summary>
        /// A puzzle with one solution that needs guesses.
        /// </summary>
        private const string DifficultPuzzle = "8..........36......7..9.2...5...7.......457.....1...3...1....68..85...1..9....4..";

        /// <summary>
        /// Plays the given cells of a puzzle as fixed values, not recorded.
        /// </summary>
        private static SudBoard9 LoadPuzzle(string strPuzzle)
        {
            // Positions 0 to 80 are read row by row, so the string must hold at least 81
            // characters.
            SudBoard9 board = new SudBoard9();
            for (int iPos = 0; iPos < 81; iPos++)
            {
                if (strPuzzle[iPos] != '.')
                {
                    // Subtracting '0' turns the characters '1' to '9' into the values 1 to 9.
                    board.PlayAt(iPos, strPuzzle[iPos] - '0', false, false, true);
                }
            }
            return board;
        }

        /// <summary>
        /// The board's values as a string, '.' for an empty cell.
        /// </summary>
        private static string BoardText(SudBoard board)
        {
            char[] arrText = new char[board.BoardSize];
            for (int iPos = 0; iPos < board.BoardSize; iPos++)
            {
                // This matches LoadPuzzle's format, so BoardText(LoadPuzzle(s)) gives back s as
                // long as nothing is played.
                arrText[iPos] = board[iPos] == 0 ? '.' : (char)('0' + board[iPos]);
            }
            return new string(arrText);
        }

        [Fact]
        public void PlayAt_RefusesValueOfRowColumnOrSquareOnlyWhenAskedAndCountsCells()
        {
            SudBoard9 board = new SudBoard9();

            Assert.True(board.PlayAt(new CellPos(0, 0), 5, true, true, true));
            Assert.Equal(SudBoard.ValueTypeE.User, board.ValueType(new CellPos(0, 0)));
            // The 5 at (0,0) blocks row 0 at (8,0), column 0 at (0,8) and square 0 at (2,2). The
            // board is unchanged after each refusal.
            Assert.False(board.PlayAt(new CellPos(8, 0), 5, true, true, true));
            Assert.False(board.PlayAt(new CellPos(0, 8), 5, true, true, true));
            Assert.False(board.PlayAt(new CellPos(2, 2), 5, true, true, true));
            Assert.Equal(0, board[new CellPos(2, 2)]);
            Assert.Equal(1, board.UsedCell);

            // The same 5 at (2,2) is accepted with other flags and the cell becomes Fix. UsedCell
            // 2 and FreeCell 79 add up to 81.
            Assert.True(board.PlayAt(new CellPos(2, 2), 5, false, true, false));
            Assert.Equal(SudBoard.ValueTypeE.Fix, board.ValueType(new CellPos(2, 2)));
            Assert.Equal(2, board.UsedCell);
            Assert.Equal(79, board.FreeCell);

            // Value 0 empties the cell. Emptying it again is refused and UsedCell drops back to 1.
            Assert.True(board.PlayAt(new CellPos(0, 0), 0, true, true, true));
            Assert.Equal(SudBoard.ValueTypeE.None, board.ValueType(new CellPos(0, 0)));
            Assert.False(board.PlayAt(new CellPos(0, 0), 0, true, true, true));
            Assert.Equal(1, board.UsedCell);

            // A cell's own value may replace itself.
            Assert.True(board.PlayAt(new CellPos(2, 2), 5, false, true, true));
        }

        [Fact]
        public void PlayAt_Board16RefusesValueOfItsSquare()
        {
            SudBoard16 board = new SudBoard16();

            // The 16 at (15,15) lies in square 15, which covers x and y 12 to 15. So (12,12) is
            // refused, but (11,11) lies in square 10 and is accepted. Two cells are used, so 254
            // of 256 are free.
            Assert.True(board.PlayAt(new CellPos(15, 15), 16, true, true, true));
            Assert.False(board.PlayAt(new CellPos(12, 12), 16, true, true, true));
            Assert.True(board.PlayAt(new CellPos(11, 11), 16, true, true, true));
            Assert.Equal(254, board.FreeCell);
        }

        [Fact]
        public void PlayNextCellVal_CyclesValidValuesThenEmptyWithOneUndoEntry()
        {
            SudBoard9 board = new SudBoard9();
            CellPos ptCellPos = new CellPos(0, 0);
            // Row 0 holds 1 and column 0 holds 3. The values left for (0,0) are therefore 2 and 4
            // to 9, then 0 for empty, and then 2 again.
            board.PlayAt(new CellPos(1, 0), 1, false, false, false);
            board.PlayAt(new CellPos(0, 1), 3, false, false, false);

            int[] arrExpected = { 2, 4, 5, 6, 7, 8, 9, 0, 2 };
            foreach (int iExpected in arrExpected)
            {
                Assert.Equal(iExpected, board.GetNextCellVal(ptCellPos, true));
                Assert.True(board.PlayNextCellVal(ptCellPos, true));
                Assert.Equal(iExpected, board[ptCellPos]);
                // A run of steps on one cell keeps a single undo entry while the cell holds a
                // value. Once the cell returns to empty there are none.
                Assert.Equal(iExpected == 0 ? 0 : 1, board.UndoMoveCount);
            }

            // (1,0) holds a Fix value, so stepping it is refused and its 1 stays.
            Assert.False(board.PlayNextCellVal(new CellPos(1, 0), true));
            Assert.Equal(1, board[new CellPos(1, 0)]);
        }

        [Fact]
        public void Candidates_AreWhatRowColumnAndSquareLeaveFree()
        {
            SudBoard9 board = new SudBoard9();
            board.PlayAt(new CellPos(8, 0), 1, false, false, false);
            board.PlayAt(new CellPos(0, 8), 2, false, false, false);
            board.PlayAt(new CellPos(1, 1), 3, false, false, false);
            board.PlayAt(new CellPos(0, 0), 4, true, true, true);
            CellPos ptEmpty = new CellPos(2, 0);

            // Empty cell (2,0) loses 1 through row 0 and 3 through square 0. Its column holds
            // nothing, so 2 is still allowed.
            Assert.False(board.IsValueValid(ptEmpty, 1));
            Assert.False(board.IsValueValid(ptEmpty, 3));
            Assert.True(board.IsValueValid(ptEmpty, 2));
            Assert.Equal(6, board.GetPossibleValCount(ptEmpty));
            // Row 0 and square 0 block 1, 3 and 4, which leaves 2, 5, 6, 7, 8 and 9. These are six
            // values. Value v sets bit v-1, so the mask is 0x2 + 0x10 + 0x20 + 0x40 + 0x80 + 0x100
            // = 0x1F2.
            Assert.Equal(0x1F2, board.GetPossibleValMask(ptEmpty));

            // The user's own value counts as free and is put back.
            Assert.Equal(0x1F8, board.GetPossibleValMask(new CellPos(0, 0)));
            // The User cell (0,0) is blocked only by the 1 in its row, the 2 in its column and the
            // 3 in its square, so its mask is 4 to 9, which is 0x1F8. Its 4 and its undo entry are
            // still there after the query.
            Assert.Equal(4, board[new CellPos(0, 0)]);
            Assert.Equal(1, board.UndoMoveCount);
            // A Fix cell reports no candidates at all.
            Assert.Equal(0, board.GetPossibleValMask(new CellPos(8, 0)));
        }

        [Fact]
        public void UndoRedo_TakeMovesOffAndBackInOrder()
        {
            SudBoard9 board = new SudBoard9();
            board.PlayAt(new CellPos(0, 0), 1, true, true, true);
            board.PlayAt(new CellPos(1, 0), 2, true, true, true);
            board.PlayAt(new CellPos(1, 0), 3, true, true, true);
            CellPos ptCellPos;

            // Moves are undone last first. (1,0) goes back from 3 to 2, then to empty, which
            // leaves 1 undo and 2 redo entries.
            Assert.True(board.UndoMove(out ptCellPos, true));
            Assert.Equal(new CellPos(1, 0), ptCellPos);
            Assert.Equal(2, board[ptCellPos]);
            Assert.True(board.UndoMove(out ptCellPos, true));
            Assert.Equal(0, board[ptCellPos]);
            Assert.Equal(1, board.UndoMoveCount);
            Assert.Equal(2, board.RedoMoveCount);

            // Redo replays the move undone last, which sets (1,0) to 2 again.
            Assert.True(board.RedoMove(out ptCellPos));
            Assert.Equal(new CellPos(1, 0), ptCellPos);
            Assert.Equal(2, board[ptCellPos]);
            Assert.Equal(1, board.RedoMoveCount);

            // A new move after an undo empties the redo list.
            board.PlayAt(new CellPos(5, 5), 5, true, true, true);
            Assert.Equal(0, board.RedoMoveCount);
            Assert.False(board.RedoMove(out ptCellPos));

            // UndoAllMove empties the board and both lists. After it, UndoMove reports false.
            board.UndoAllMove(false);
            Assert.Equal(0, board.UsedCell);
            Assert.Equal(0, board.UndoMoveCount);
            Assert.Equal(0, board.RedoMoveCount);
            Assert.False(board.UndoMove(out ptCellPos, true));
        }

        [Fact]
        public void Solve_FillsPuzzleWithItsLevelOrCountsWithoutChange()
        {
            SudBoard9 board = LoadPuzzle(EasyPuzzle);
            SudBoard.LevelE eLevel;

            // Solve(false) reports one solution and leaves the board unchanged, as the matching
            // BoardText shows.
            Assert.Equal(1, board.Solve(false, out eLevel));
            Assert.Equal(EasyPuzzle, BoardText(board));

            // Solve(true) fills every cell and rates this puzzle Easy.
            Assert.Equal(1, board.Solve(true, out eLevel));
            Assert.Equal(SudBoard.LevelE.Easy, eLevel);
            Assert.Equal(0, board.FreeCell);
            Assert.True(board.IsSolutionFound());

            board = LoadPuzzle(DifficultPuzzle);
            // The second puzzle is rated Difficult.
            Assert.Equal(1, board.Solve(true, out eLevel));
            Assert.Equal(SudBoard.LevelE.Difficult, eLevel);
            Assert.True(board.IsSolutionFound());
        }

        [Fact]
        public void Solve_EmptyBoardGivesTwoAndDeadBoardNone()
        {
            SudBoard.LevelE eLevel;
            // An empty board has many solutions, but Solve returns 2, so 2 stands for more than
            // one.
            Assert.Equal(2, new SudBoard9().Solve(false, out eLevel));

            SudBoard9 board = new SudBoard9();
            // Row 0 holds 1 to 8 at x 1 to 8, so (0,0) can only take 9. The 9 at (0,1) shares
            // column 0, which leaves (0,0) no value at all.
            for (int x = 1; x < 9; x++)
            {
                board.PlayAt(new CellPos(x, 0), x, false, false, true);
            }
            board.PlayAt(new CellPos(0, 1), 9, false, false, true);
            Assert.Equal(0, board.Solve(true, out eLevel));
            // Solve reports no solution, and the board keeps its 9 given cells.
            Assert.Equal(9, board.UsedCell);
        }

        [Fact]
        public void Solve_TakesBackThePlayersMovesFirst()
        {
            SudBoard9 board = LoadPuzzle(EasyPuzzle);
            // The player's 1 at (2,0) is played with the last flag off. Solve still restores 4
            // there, because it first takes back the player's moves.
            board.PlayAt(new CellPos(2, 0), 1, true, true, false);
            SudBoard.LevelE eLevel;

            Assert.Equal(1, board.Solve(true, out eLevel));
            Assert.Equal(4, board[new CellPos(2, 0)]);
        }

        [Fact]
        public void IsSolutionFound_OnlyForFullValidBoard()
        {
            SudBoard9 board = LoadPuzzle(EasyPuzzle);
            board.Solve(true);
            Assert.True(board.IsSolutionFound());

            // Emptying one cell of a solved board is enough to stop it counting as a solution.
            board.PlayAt(new CellPos(0, 0), 0, true, true, false);
            Assert.False(board.IsSolutionFound());

            // Full again, but the row then holds a value twice.
            board.PlayAt(new CellPos(0, 0), board[new CellPos(1, 0)], true, true, false);
            // The board is full again, but row 0 holds the value of (1,0) twice, so it is still
            // not a solution.
            Assert.Equal(0, board.FreeCell);
            Assert.False(board.IsSolutionFound());
        }

        [Fact]
        public void CloneAndCopyTo_KeepCellsAndHistoryIndependently()
        {
            SudBoard9 board = new SudBoard9();
            board.PlayAt(new CellPos(3, 4), 7, true, true, true);
            // The clone keeps its own cells, group counts and undo history. A move on the original
            // board reaches none of them.
            SudBoard clone = board.Clone();
            CellPos ptCellPos;

            board.PlayAt(new CellPos(0, 0), 1, true, true, true);
            Assert.Equal(1, clone.UsedCell);
            Assert.Equal(0, clone[new CellPos(0, 0)]);
            // The clone still refuses 7 at (3,0), because column 3 holds the cloned 7 at (3,4).
            Assert.False(clone.IsValueValid(new CellPos(3, 0), 7));
            // Undoing a move on the clone leaves the original's 7 at (3,4) in place.
            Assert.True(clone.UndoMove(out ptCellPos, true));
            Assert.Equal(new CellPos(3, 4), ptCellPos);
            Assert.Equal(7, board[new CellPos(3, 4)]);

            SudBoard9 copy = new SudBoard9();
            board.CopyTo(copy);
            // CopyTo brings over the history too: two entries, with (0,0) as the latest.
            Assert.Equal(2, copy.UndoMoveCount);
            copy.UndoMove(out ptCellPos, true);
            Assert.Equal(new CellPos(0, 0), ptCellPos);

            // Copying between a 9x9 and a 16x16 board throws in either direction.
            Assert.Throws<ApplicationException>(() => board.CopyTo(new SudBoard16()));
            Assert.Throws<ApplicationException>(() => new SudBoard16().CopyTo(board));

            // Clear empties the cells, the value counts and the redo list.
            board.Clear();
            Assert.Equal(0, board.UsedCell);
            Assert.True(board.IsValueValid(new CellPos(3, 0), 7));
            Assert.Equal(0, board.RedoMoveCount);
            Assert.False(board.RedoMove(out ptCellPos));
        }

        [Fact]
        public void LoadUndoStackFromBinary_RestoresSavedHistoryOnNewBoard()
        {
            SudBoard9 board = new SudBoard9();
            // Three cells are stepped, (1,0) twice. The loaded history later holds three moves, so
            // the two steps on (1,0) count as one entry.
            board.PlayNextCellVal(new CellPos(0, 0), true);
            board.PlayNextCellVal(new CellPos(1, 0), true);
            board.PlayNextCellVal(new CellPos(1, 0), true);
            board.PlayNextCellVal(new CellPos(2, 0), true);
            byte[] arrBinary = board.SaveUndoStackToBinary();
            Assert.Equal(new byte[] { 2, 0, 1, 0, 0, 0 }, arrBinary);

            SudBoard9 board2 = new SudBoard9();
            for (int x = 0; x < 3; x++)
            {
                // board2 gets the same values without history, and then receives board's saved
                // history.
                board2.PlayAt(new CellPos(x, 0), board[new CellPos(x, 0)], true, false, false);
            }
            board2.LoadUndoStackFromBinary(arrBinary);
            Assert.Equal(3, board2.UndoMoveCount);

            CellPos ptCellPos;
            board2.UndoMove(out ptCellPos, true);
            // The latest saved move is (2,0), so undoing it empties that cell. UndoAllMove then
            // clears the rest.
            Assert.Equal(new CellPos(2, 0), ptCellPos);
            Assert.Equal(0, board2[ptCellPos]);
            board2.UndoAllMove(false);
            Assert.Equal(0, board2.UsedCell);
        }

        [Fact]
        public void LoadUndoStackFromBinary_RefusesMoveOffTheBoard()
        {
            SudBoard9 board = new SudBoard9();
            board.PlayAt(new CellPos(0, 0), 1, true, true, true);

            // Neither byte sequence is taken. The board keeps its single earlier entry, whose undo
            // still returns (0,0).
            board.LoadUndoStackFromBinary(new byte[] { 5, 0, 81, 0 });
            board.LoadUndoStackFromBinary(new byte[] { 5, 10 });
            Assert.Equal(1, board.UndoMoveCount);

            CellPos ptCellPos;
            board.UndoMove(out ptCellPos, true);
            Assert.Equal(new CellPos(0, 0), ptCellPos);
        }

        [Fact]
        public void Squares_TranslateBothWaysOn9And16()
        {
            SudBoard9 board9 = new SudBoard9();
            // On 9x9 the square is (y / 3) * 3 + x / 3, so (4,7) gives 2 * 3 + 1 = 7. Square 5
            // starts at x = (5 % 3) * 3 = 6 and y = (5 / 3) * 3 = 3.
            Assert.Equal(7, board9.GetSquareFromPos(new CellPos(4, 7)));
            Assert.Equal(new CellPos(6, 3), board9.GetPosFromSquare(5));

            SudBoard16 board16 = new SudBoard16();
            // On 16x16 the side is 4, so (11,7) gives 1 * 4 + 2 = 6. Square 6 starts at (8,4).
            Assert.Equal(15, board16.GetSquareFromPos(new CellPos(15, 15)));
            Assert.Equal(6, board16.GetSquareFromPos(new CellPos(11, 7)));
            Assert.Equal(new CellPos(8, 4), board16.GetPosFromSquare(6));
        }
    }
}
