using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Sudoku2
{
    /// <summary>
    /// Position d'une cellule dans le damier.
    /// </summary>
    public struct CellPos
    {
        public int X;
        public int Y;

        public CellPos(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

//==============================================
    /// <summary>
    /// Sudoku Board
    /// </summary>
    public abstract class SudBoard
    {
        /// <summary>
        /// Valeur de la cellule à la position <param name="ptCellPos"></param>
        /// </summary>
        /// <param name="ptCellPos"></param>
        /// <returns>Value: 1 à LineSize. Si 0 => Pas encore jouée</returns>
        public int this[CellPos ptCellPos]
        {
            // Cells are stored row by row: the index is y*LineSize + x, so on a 9x9 board x=2, y=1
            // is cell 11.
            get { return m_arrBoardVal[ptCellPos.Y * m_iLineSize + ptCellPos.X]; }
        }

        /// <summary>
        /// Valeur de la cellule à la position indexée <param name="iPos"></param>
        /// </summary>
        /// <param name="iPos"></param>
        /// <returns>Value: 1 à LineSize. Si 0 => Pas encore jouée</returns>
        public int this[int iPos]
        {
            get { return m_arrBoardVal[iPos]; }
        }

        /// <summary>
        /// Gets values of an indexed cell. 
        /// </summary>
        /// <param name="ptCellPos">Position of cell</param>
        /// <returns>Value type of the cell</returns>
        public ValueTypeE ValueType(CellPos ptCellPos)
        {
            return m_arrBoardValType[ptCellPos.Y * m_iLineSize + ptCellPos.X];
        }

        static int[] m_arr9x9PosToSqr;
        static int[] m_arr16x16PosToSqr;
        static int[] m_arr9x9SqrToPos;
        static int[] m_arr16x16SqrToPos;

        static SudBoard()
        {
            // Position to square translation arrays
            m_arr9x9PosToSqr = new int[9 * 9];
            m_arr16x16PosToSqr = new int[16 * 16];

            int iPos = 0;
            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    // Square index for a 9x9 board: the cell at x=4, y=7 gives (7/3)*3 + 4/3 = 6 +
                    // 1 = 7.
                    m_arr9x9PosToSqr[iPos++] = (y / 3) * 3 + (x / 3);
                }
            }

            iPos = 0;
            for (int y = 0; y < 16; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    m_arr16x16PosToSqr[iPos++] = (y / 4) * 4 + (x / 4);
                }
            }

            // Square to position translation arrays

            m_arr9x9SqrToPos = new int[9];
            m_arr16x16SqrToPos = new int[16];

            for (int i = 0; i < 9; i++)
            {
                // First cell of a square on a 9x9 board: square 5 gives (5/3)*27 + (5%3)*3 = 27 +
                // 6 = 33, that is x=6, y=3.
                m_arr9x9SqrToPos[i] = (i / 3) * (3 * 9) + (i % 3) * 3;
            }
            for (int i = 0; i < 16; i++)
            {
                // Same for 16x16: square 6 gives (6/4)*64 + (6%4)*4 = 64 + 8 = 72, that is x=8,
                // y=4.
                m_arr16x16SqrToPos[i] = (i / 4) * (4 * 16) + (i % 4) * 4;
            }
        }

        // Dimensions des Sudokus std: SquareSize = 3, LineSize = 9 (3*3)  et non std SquareSize = 4, LineSize = 16 (4*4)
        protected int m_iSquareSize;
        protected int m_iLineSize;
        protected int m_iBoardSize;

        /// <summary>
        /// Type of a cell (fix, user, none)
        /// </summary>
        public enum ValueTypeE : short
        {
            None    = 0,
            Fix     = 1,
            User    = 2

        }
        // Damier
        protected short[] m_arrBoardVal;
        private ValueTypeE[] m_arrBoardValType;

        private int[] m_arrPosToCheck;
        private int[] m_arrValMask;

        protected int[] m_arrPosToSqr;	// Arrays to get the correct square from a position. (and the opposite)
        protected int[] m_arrSqrToPos;

        // horizontal, Vertical and square/zone counting
        protected ValCount m_LineValCount;
        protected ValCount m_ColValCount;
        protected ValCount m_SqrValCount;

        // Undo / redo moves and used cell count
        private Stack<Move> m_stackUndoMoves;
        private Stack<Move> m_stackRedoMoves;
        private int m_iUsedCount;

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public abstract SudBoard Clone();


        /// <summary>
        /// To say if a value can be play safely or not in a given position.
        /// </summary>
        /// <param name="iPos"></param>
        /// <param name="iVal"></param>
        /// <returns></returns>
        protected abstract bool IsValueValid(int iPos, int iVal);

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iSquareSize">3(9) ou 4(16)</param>
        protected SudBoard(int iSquareSize)
        {
            if (iSquareSize != 3 && iSquareSize != 4)
            {
                throw new ApplicationException("3 or 4 please!");
            }

            m_iSquareSize = iSquareSize;
            m_iLineSize = iSquareSize * iSquareSize;
            m_iBoardSize = m_iLineSize * m_iLineSize;

            m_arrBoardVal = new short[m_iBoardSize];
            m_arrBoardValType = new ValueTypeE[m_iBoardSize];

            if (iSquareSize == 3)
            {
                m_LineValCount = new ValCount9();
                m_ColValCount = new ValCount9();
                m_SqrValCount = new ValCount9();
            }
            else
            {
                m_LineValCount = new ValCount16();
                m_ColValCount = new ValCount16();
                m_SqrValCount = new ValCount16();
            }

            m_arrPosToCheck = new int[m_iBoardSize];
            m_arrValMask = new int[m_iBoardSize];

            m_arrPosToSqr = (iSquareSize == 3) ? m_arr9x9PosToSqr : m_arr16x16PosToSqr;
            m_arrSqrToPos = (iSquareSize == 3) ? m_arr9x9SqrToPos : m_arr16x16SqrToPos;

            m_stackUndoMoves = new Stack<Move>(m_iBoardSize);
            m_stackRedoMoves = new Stack<Move>(m_iBoardSize);

            m_iUsedCount = 0;
        }

        /// <summary>
        /// Copy the current instance damier to the specified instance
        /// </summary>
        /// <param name="brd">Sudoku Board</param>
        public void CopyTo(SudBoard brd)
        {
            if (brd.m_iSquareSize != m_iSquareSize)
            {
                throw new ApplicationException("Different board settings!");
            }

            m_arrBoardVal.CopyTo(brd.m_arrBoardVal, 0);
            m_arrBoardValType.CopyTo(brd.m_arrBoardValType, 0);

            m_LineValCount.CopyTo(brd.m_LineValCount);
            m_ColValCount.CopyTo(brd.m_ColValCount);
            m_SqrValCount.CopyTo(brd.m_SqrValCount);

            Move[] arrMove;

            arrMove = m_stackUndoMoves.ToArray();
            // Stack.ToArray returns the top first and the Stack constructor pushes in array order,
            // so the array is reversed to keep the same top in the copy.
            Array.Reverse(arrMove);
            brd.m_stackUndoMoves = new Stack<Move>(arrMove);

            arrMove = m_stackRedoMoves.ToArray();
            Array.Reverse(arrMove);
            brd.m_stackRedoMoves = new Stack<Move>(arrMove);

            brd.m_iUsedCount = m_iUsedCount;
        }

        /// <summary>
        /// Clears the damier.
        /// </summary>
        public void Clear()
        {
            // Undo runs first, not redoable, so neither the undo nor the redo history is left;
            // the loop then erases whatever remains, including fixed cells, without recording.
            UndoAllMove(false);
            for (int iPos = 0; iPos < m_iBoardSize; iPos++)
            {
                if (m_arrBoardVal[iPos] != 0)
                {
                    PlayAt(iPos, 0, false, false, false);
                }
            }
        }

        /// <summary>
        /// Square size (3 for classic sudoku)(9 div by...)
        /// </summary>
        public int SquareSize
        {
            get { return m_iSquareSize; }
        }

        /// <summary>
        /// Line size (9 for classic sudoku)/(9 x 9)
        /// </summary>
        public int LineSize
        {
            get { return m_iLineSize; }
        }

        /// <summary>
        /// Board size (81 for classic sudoku)
        /// </summary>
        public int BoardSize
        {
            get { return m_iBoardSize; }
        }

        /// <summary>
        /// Gets the number of used cell.
        /// </summary>
        public int UsedCell
        {
            get { return m_iUsedCount; }
        }

        /// <summary>
        /// Gets the number of free cell.
        /// </summary>
        public int FreeCell
        {
            get { return m_iBoardSize - m_iUsedCount; }
        }

        /// <summary>
        /// Are all rows, columns and square compliants?
        /// </summary>
        public bool IsSolutionFound()
        {
            bool bFound = true;
            int i = 0;

            while (bFound && i < m_iLineSize)
            {
                // The board is solved only when every row, column and square has all LineSize
                // values present at least once.
                if(m_LineValCount.FreeSlot(i) != 0 || m_SqrValCount.FreeSlot(i) != 0 || m_ColValCount.FreeSlot(i) != 0)
                {
                    bFound = false;
                }
                else
                {
                    i++;
                }
            }

            return bFound;
        }

        /// <summary>
        /// Get square from the specified position
        /// </summary>
        /// <param name="ptCellPos"></param>
        /// <returns></returns>
        public int GetSquareFromPos(CellPos ptCellPos)
        {
            return m_arrPosToSqr[ptCellPos.Y * m_iLineSize + ptCellPos.X];
        }

        /// <summary>
        /// Gets the position from a square number.
        /// </summary>
        /// <param name="iSqr">Square number</param>
        /// <returns>Position of the square on the board</returns>
        public CellPos GetPosFromSquare(int iSqr)
        {
            int iPos = m_arrSqrToPos[iSqr];

            return new CellPos(iPos % m_iLineSize, iPos / m_iLineSize);
        }

        /// <summary>
        /// Utilities to find minimum of <b>possible</b> values for a cell.
        /// </summary>
        /// <param name="ptCellPos">Position of cell</param>
        /// <returns>Number of possible</returns>
        public int GetPossibleValCount(CellPos ptCellPos)
        {
            int iCount = 0;

            for (int iVal = 1; iVal <= m_iLineSize; iVal++)
            {
                if (IsValueValid(ptCellPos, iVal))
                {
                    iCount++;
                }
            }

            return iCount;
        }

        /// <summary>
        /// Gets the possible values of a cell.
        /// </summary>
        /// <param name="ptCellPos">Position of cell</param>
        /// <returns>Bit is set to 1 if value is possible.</returns>
        public int GetPossibleValMask(CellPos ptCellPos)
        {
            int iValMask = 0;

            if (ValueType(ptCellPos) != ValueTypeE.Fix)
            {
                int iVal = this[ptCellPos];

                if (iVal != 0)
                {
                    // The cell's own value is removed first, otherwise its row, column and square
                    // counts would rule that value out for the cell itself.
                    PlayAt(ptCellPos, 0, false, false, false);
                }

                int iMask = 1 << 0;
                for (int j = 1; j <= m_iLineSize; j++)
                {
                    if (IsValueValid(ptCellPos, j))
                    {
                        iValMask |= iMask;
                    }
                    iMask <<= 1;
                }

                if (iVal != 0)
                {
                    // The value is put back without recording a move, so the undo history is left
                    // unchanged; it comes back typed as User.
                    PlayAt(ptCellPos, iVal, true, false, false);
                }
            }

            return iValMask;
        }

        /// <summary>
        /// Calls <see cref="IsValueValid(int, int)"/>
        /// </summary>
        /// <param name="ptCellPos">Position of a cell.</param>
        /// <param name="iVal">Checked value</param>
        /// <returns>True if value is correct for the row, column and square indicated.</returns>
        public bool IsValueValid(CellPos ptCellPos, int iVal)
        {
            return IsValueValid(ptCellPos.Y * m_iLineSize + ptCellPos.X, iVal);
        }

        /// <summary>
        /// Play a value in a Board Position.
        /// </summary>
        /// <param name="iPos">Cell position</param>
        /// <param name="iVal">Value (1, 2, 3, ... LineSize)</param>
        /// <param name="bUser">Is value fix or filled by user</param>
        /// <param name="bRecordMove">Is this move is recorded.</param>
        /// <param name="bOnlyIfValid">Value is played only if valid.</param>
        /// <returns>True if valid.</returns>
        public virtual bool PlayAt(int iPos, int iVal, bool bUser, bool bRecordMove, bool bOnlyIfValid)
        {
            bool bIsPlayed = false;

            int iSqr = m_arrPosToSqr[iPos];
            int iRow = iPos / m_iLineSize;
            int iCol = iPos % m_iLineSize;

            int iPreviousVal = m_arrBoardVal[iPos];

            if (iVal == 0) // Erase
            {
                if (iPreviousVal != 0)
                {
                    m_SqrValCount.Add(iSqr, iPreviousVal, -1);
                    m_LineValCount.Add(iRow, iPreviousVal, -1);
                    m_ColValCount.Add(iCol, iPreviousVal, -1);

                    m_arrBoardVal[iPos] = 0;
                    m_arrBoardValType[iPos] = ValueTypeE.None;

                    m_iUsedCount--;
                    bIsPlayed = true;
                }
                else
                {
                    bIsPlayed = false;
                }
            }
            else // Play
            {
                if (iPreviousVal != 0)
                {
                    m_SqrValCount.Add(iSqr, iPreviousVal, -1);
                    m_LineValCount.Add(iRow, iPreviousVal, -1);
                    m_ColValCount.Add(iCol, iPreviousVal, -1);
                }

                // The old value has already been taken out of the counts, so a value can replace
                // itself; when the test fails, the old value's counts are put back below.
                if ((!bOnlyIfValid) || (m_SqrValCount[iSqr, iVal] == 0 && m_LineValCount[iRow, iVal] == 0 && m_ColValCount[iCol, iVal] == 0))
                {
                    m_arrBoardVal[iPos] = (short)iVal;
                    m_arrBoardValType[iPos] = bUser ? ValueTypeE.User : ValueTypeE.Fix;

                    bIsPlayed = true;

                    m_SqrValCount.Add(iSqr, iVal, +1);
                    m_LineValCount.Add(iRow, iVal, +1);
                    m_ColValCount.Add(iCol, iVal, +1);

                    // The used count only grows when an empty cell is filled; replacing one value
                    // with another leaves it the same.
                    if (iPreviousVal == 0)
                    {
                        m_iUsedCount++;
                    }

                }
                else
                {
                    bIsPlayed = false;

                    if (iPreviousVal != 0)
                    {
                        m_SqrValCount.Add(iSqr, iPreviousVal, +1);
                        m_LineValCount.Add(iRow, iPreviousVal, +1);
                        m_ColValCount.Add(iCol, iPreviousVal, +1);
                    }
                }
            }

            if (bIsPlayed && bRecordMove)
            {
                // Every recorded move clears the redo stack, so any new play throws away the moves
                // that could be redone.
                m_stackUndoMoves.Push(new Move(iPos, iPreviousVal));
                m_stackRedoMoves.Clear();
            }

            return bIsPlayed;
        }

        /// <summary>
        /// Play a <b>fixed</b> value in a Board Position.
        /// </summary>
        /// <param name="iPos">Cell position</param>
        /// <param name="iVal">Value (1, 2, 3, ... LineSize)</param>
        /// <param name="bOnlyIfValid">Value is played only if valid.</param>
        /// <returns>True if valid.</returns>
        protected bool PlayAt(int iPos, int iVal, bool bOnlyIfValid)
        {
            return PlayAt(iPos, iVal, true, true, bOnlyIfValid);
        }

        /// <summary>
        /// Play a value in a Board Position.
        /// </summary>
        /// <param name="ptCellPos">Cell position</param>
        /// <param name="iVal">Value (1, 2, 3, ... LineSize)</param>
        /// <param name="bUser">Is value fix or filled by user</param>
        /// <param name="bRecordMove">Is this move is recorded.</param>
        /// <param name="bOnlyIfValid">Value is played only if valid.</param>
        /// <returns>True if valid.</returns>
        public bool PlayAt(CellPos ptCellPos, int iVal, bool bUser, bool bRecordMove, bool bOnlyIfValid)
        {
            return PlayAt(ptCellPos.Y * m_iLineSize + ptCellPos.X, iVal, bUser, bRecordMove, bOnlyIfValid);
        }

        /// <summary>
        /// Play a value in a Board Position.
        /// </summary>
        /// <param name="ptCellPos">Cell position</param>
        /// <param name="iVal">Value (1, 2, 3, ... LineSize)</param>
        /// <param name="bOnlyIfValid">Value is played only if valid.</param>
        /// <returns>True if valid.</returns>
        public bool PlayAt(CellPos ptCellPos, int iVal, bool bOnlyIfValid)
        {
            return PlayAt(ptCellPos.Y * m_iLineSize + ptCellPos.X, iVal, bOnlyIfValid);
        }

        /// <summary>
        /// Get the next cell value.
        /// </summary>
        /// <param name="ptCellPos">Position of the cell</param>
        /// <param name="bOnlyIfValid"></param>
        /// <returns></returns>
        public int GetNextCellVal(CellPos ptCellPos, bool bOnlyIfValid)
        {
            int iNextVal;

            {
                int iSavedVal = this[ptCellPos];

                if (bOnlyIfValid)
                {
                    ValueTypeE eSavedValueType = ValueType(ptCellPos);

                    if (iSavedVal != 0)
                    {
                        // The current value is taken off so it does not block its own value in the
                        // validity test; the value and its original type are restored afterwards
                        // without recording.
                        PlayAt(ptCellPos, 0, false, false, false);
                    }

                    iNextVal = iSavedVal + 1;
                    // The search starts after the current value; when nothing valid is found up to
                    // LineSize the result wraps to 0, which means an empty cell.
                    while (iNextVal <= m_iLineSize && bOnlyIfValid && !IsValueValid(ptCellPos, iNextVal))
                    {
                        iNextVal++;
                    }

                    if (iSavedVal != 0)
                    {
                        PlayAt(ptCellPos, iSavedVal, eSavedValueType == ValueTypeE.User, false, false);
                    }
                }
                else
                {
                    iNextVal = iSavedVal + 1;
                }
            }
            if (iNextVal > m_iLineSize)
            {
                iNextVal = 0;
            }
            return iNextVal;
        }

        /// <summary>
        /// Play the next value in a Board Position.
        /// </summary>
        /// <param name="ptCellPos"></param>
        /// <param name="bUser"></param>
        /// <param name="bRecordMove"></param>
        /// <param name="bOnlyIfValid"></param>
        /// <returns></returns>
        public bool PlayNextCellVal(CellPos ptCellPos, bool bUser, bool bRecordMove, bool bOnlyIfValid)
        {
            bool bIsPlayed;

            if (ValueType(ptCellPos) == ValueTypeE.Fix)
            {
                bIsPlayed = false;
            }
            else
            {
                int iOldVal = this[ptCellPos];

                int iNextVal = GetNextCellVal(ptCellPos, bOnlyIfValid);

                if (iOldVal == iNextVal)
                {
                    bIsPlayed = false;
                }
                else
                {
                    int iPos = ptCellPos.Y * m_iLineSize + ptCellPos.X;
                    // When the last recorded move was on this same cell, it is undone without redo
                    // so that cycling through values leaves one undo entry per cell instead of one
                    // per click.
                    if (m_stackUndoMoves.Count != 0 && m_stackUndoMoves.Peek().m_nPos == iPos)
                    {
                        int iDummyPos;
                        UndoMove(out iDummyPos, false);
                    }

                    // After that undo the cell may already hold the target value, for example when
                    // it was empty before the first click; that case counts as played without
                    // pushing a new move.
                    bIsPlayed = (iNextVal == this[ptCellPos]) || PlayAt(ptCellPos, iNextVal, bUser, bRecordMove, bOnlyIfValid);
                }
            }
            return bIsPlayed;
        }


        /// <summary>
        /// Play the next value in a Board Position.
        /// </summary>
        /// <param name="ptCellPos"></param>
        /// <param name="bOnlyIfValid"></param>
        /// <returns></returns>
        public bool PlayNextCellVal(CellPos ptCellPos, bool bOnlyIfValid)
        {
            return PlayNextCellVal(ptCellPos, true, true, bOnlyIfValid);
        }

        /// <summary>
        /// Position and old value are stored as shorts; these are also written to a single byte
        /// each when saving.
        /// </summary>
        private struct Move
        {
            public Move(int iPos, int iOldVal)
            {
                m_nPos = (short)iPos;
                m_nOldVal = (short)iOldVal;
            }

            public Int16 m_nPos;
            public Int16 m_nOldVal;

        }

        /// <summary>
        /// Undoes last move.
        /// </summary>
        /// <param name="iPos">Position of this move</param>
        /// <param name="bRedoable"></param>
        /// <returns>True if Undo succeeded.</returns>
        protected bool UndoMove(out int iPos, bool bRedoable)
        {
            bool bResult;
            if (m_stackUndoMoves.Count == 0)
            {
                iPos = -1;
                bResult = false;
            }
            else
            {
                Move move = m_stackUndoMoves.Pop();
                iPos = move.m_nPos;
                if (bRedoable)
                {
                    Move moveR = move;
                    // The redo entry keeps the value being removed now, so RedoMove can put it
                    // back.
                    moveR.m_nOldVal = (short)this[iPos];
                    m_stackRedoMoves.Push(moveR);
                }
                // Undo replays the old value as a user value, so a cell that was Fix before the
                // move comes back typed as User.
                bResult = PlayAt(move.m_nPos, move.m_nOldVal, true, false, false);
            }
            return bResult;
        }

        /// <summary>
        /// Undoes last move.
        /// </summary>
        /// <param name="bRedoable"></param>
        /// <returns>True if Undo succeeded.</returns>
        protected bool UndoMove(bool bRedoable)
        {
            int iPos;
            return UndoMove(out iPos, bRedoable);
        }

        /// <summary>
        /// Undoes last move.
        /// </summary>
        /// <param name="ptCellPos">Position of cell</param>
        /// <param name="bRedoable"></param>
        /// <returns>True if Undo succeeded.</returns>
        public bool UndoMove(out CellPos ptCellPos, bool bRedoable)
        {
            int iPos;
            bool bResult = UndoMove(out iPos, bRedoable);
            ptCellPos = new CellPos(iPos % m_iLineSize, iPos / m_iLineSize);
            if (!bRedoable)
            {
                m_stackRedoMoves.Clear();
            }
            return bResult;
        }

        /// <summary>
        /// Undo all moves recorded.
        /// </summary>
        public void UndoAllMove(bool bRedoable)
        {
            int iPos;
            while (UndoMove(out iPos, bRedoable));
            if (!bRedoable)
            {
                m_stackRedoMoves.Clear();
            }
        }

        /// <summary>
        /// Redo last canceled move.
        /// </summary>
        /// <param name="ptCellPos">Position of cell</param>
        /// <returns></returns>
        public bool RedoMove(out CellPos ptCellPos)
        {
            ptCellPos = new CellPos();
            bool bResult;
            if (m_stackRedoMoves.Count == 0)
            {
                bResult = false;
            }
            else
            {
                Move move = m_stackRedoMoves.Pop();
                int iNewPos = move.m_nPos;
                int iNewVal = move.m_nOldVal;

                ptCellPos.X = iNewPos % m_iLineSize;
                ptCellPos.Y = iNewPos / m_iLineSize;

                int iOldVal = m_arrBoardVal[iNewPos];
                bResult = PlayAt(iNewPos, iNewVal, true, false, false);

                if (bResult)
                {
                    // A successful redo records the value it overwrote, so it can be undone again
                    // without clearing the rest of the redo stack.
                    m_stackUndoMoves.Push(new Move(iNewPos, iOldVal));
                }
            }
            return bResult;
        }

        /// <summary>
        /// Says how many moves can be undone.
        /// </summary>
        /// <value>The undo move count.</value>
        public int UndoMoveCount
        {
            get { return m_stackUndoMoves.Count; }
        }

        /// <summary>
        /// Says how many moves can be redone.
        /// </summary>
        /// <value>The redo move count.</value>
        public int RedoMoveCount
        {
            get { return m_stackRedoMoves.Count; }
        }

        /// <summary>
        /// Cell position count.
        /// </summary>
        /// <value>The move count.</value>
        public int MoveCount
        {
            get { return m_stackUndoMoves.Count; }
        }

        /// <summary>
        /// Fill array of empty position with a mask of possible value.
        /// </summary>
        /// <returns>Position count to check.<br/>-1 if some unvalid conditions are found.</returns>
        private int FillListOfValidValuesForEmptyCells()
        {
            int iPosCount = 0;
            int iVal;

            // The scan stops as soon as a cell with no candidate sets the count to -1.
            for (int iPos = 0; iPos < m_iBoardSize && iPosCount != -1; iPos++)
            {
                if (m_arrBoardVal[iPos] == 0)
                {
                    // Init the bit mask
                    int iMask = 0;
                    for (iVal = 1; iVal <= m_iLineSize; iVal++)
                    {
                        if (IsValueValid(iPos, iVal))
                        {
                            // Bit iVal-1 is set for each candidate value; for example, candidates
                            // 2 and 5 give the mask 0b10010.
                            iMask |= (1 << (iVal - 1)); // le bit est mis à 1 si valeur possible
                        }
                    }

                    // If no value is possible.
                    if (iMask == 0)
                    {
                        iPosCount = -1; // Complet fail! I.E.: all 9 values comes from Col, Row or Sqr
                    }
                    else
                    {
                        // The mask and position lists are packed in scan order, so index i in both
                        // arrays refers to the same cell.
                        m_arrValMask[iPosCount] = iMask;
                        m_arrPosToCheck[iPosCount++] = iPos;
                    }
                }
            }

            return iPosCount;
        }

        /// <summary>
        /// Check all zones where one value can be played safely.
        /// </summary>
        /// <returns>False is a complete fail is found.</returns>
        private bool FillValueWhichCanBePlayedInSingleCellOfAZone()
        {
            bool bFillOk = true;
            bool bFilled;

            do
            {
                // The scan repeats while it keeps placing values, because each placement can leave
                // another group with only one possible cell.
                bFilled = false;    // So if no value since last scan, all values has been filled or bFillOk is false

                int iPos;
                int iLastPos;
                int iLastCount;

                for (int iStrip = 0; iStrip < m_iLineSize && bFillOk; iStrip++)
                {
                    int iVal;

                    bool bColTest = m_ColValCount.FreeSlot(iStrip) != 0;
                    bool bRowTest = m_LineValCount.FreeSlot(iStrip) != 0;
                    bool bSqrTest = m_SqrValCount.FreeSlot(iStrip) != 0;

                    if (bRowTest || bColTest || bSqrTest)
                        for (iVal = 1; iVal <= m_iLineSize && bFillOk; iVal++)
                        {
                            // Check rows
                            if (bRowTest && bFillOk)
                            {
                                if (m_LineValCount[iStrip, iVal] == 0)
                                {
                                    iPos = iStrip * m_iLineSize;

                                    iLastPos = -1;
                                    iLastCount = 0;
                                    for (int i = 0; i < m_iLineSize; i++)
                                    {
                                        if (m_arrBoardVal[iPos] == 0 && IsValueValid(iPos, iVal))
                                        {
                                            iLastCount++;
                                            iLastPos = iPos;
                                        }
                                        iPos++;
                                    }

                                    switch (iLastCount)
                                    {
                                        case 0:
                                            // A value missing from a row with no empty cell able
                                            // to take it means the board has no solution from
                                            // here.
                                            bFillOk = false; // Impossible to solve this board!
                                            break;

                                        case 1:
                                            // One way to continue!
                                            bFilled = PlayAt(iLastPos, iVal, false);
                                            break;
                                    }
                                }
                            }

                            // Check cols
                            if (bColTest && bFillOk)
                            {
                                if (m_ColValCount[iStrip, iVal] == 0)
                                {
                                    iPos = iStrip;

                                    iLastPos = -1;
                                    iLastCount = 0;
                                    for (int i = 0; i < m_iLineSize; i++)
                                    {
                                        if (m_arrBoardVal[iPos] == 0 && IsValueValid(iPos, iVal))
                                        {
                                            iLastCount++;
                                            iLastPos = iPos;
                                        }
                                        iPos += m_iLineSize;
                                    }
                                    switch (iLastCount)
                                    {
                                        case 0:
                                            bFillOk = false; // Impossible to solve this board
                                            break;

                                        case 1:
                                            // One way to continue!
                                            bFilled = PlayAt(iLastPos, iVal, false);
                                            break;
                                    }
                                }
                            }

                            // Check sqr
                            if (bSqrTest && bFillOk)
                            {
                                if (m_SqrValCount[iStrip, iVal] == 0)
                                {
                                    // The scan starts at the square's top-left cell and jumps to
                                    // the next row after each SquareSize cells.
                                    iPos = m_arrSqrToPos[iStrip];

                                    iLastPos = -1;
                                    iLastCount = 0;
                                    for (int i = 0; i < m_iSquareSize; i++)
                                    {
                                        for (int j = 0; j < m_iSquareSize; j++)
                                        {
                                            if (m_arrBoardVal[iPos] == 0 && IsValueValid(iPos, iVal))
                                            {
                                                iLastCount++;
                                                iLastPos = iPos;
                                            }
                                            iPos++;
                                        }
                                        iPos += m_iLineSize - m_iSquareSize;
                                    }
                                    switch (iLastCount)
                                    {
                                        case 0:
                                            bFillOk = false; // Impossible to solve this board
                                            break;

                                        case 1:
                                            // One way to continue!
                                            bFilled = PlayAt(iLastPos, iVal, false);
                                            break;
                                    }
                                }
                            }
                        }
                }

            } while (bFillOk && bFilled); // check again if at last a value was added

            return bFillOk;
        }

        /// <summary>
        /// Check for obvious values, compute bit combination for incomplete Row, Col and Sqr (in fact, used only at the first level of recursion stack).<br/>
        /// Computing of complete rows, Col and Sqr is made by  <see cref="FillValueWhichCanBePlayedInSingleCellOfAZone()"/>.<br/>
        /// In this level, all free cells which can only contains one value is put in a list. This list is reused in every recursion level after
        /// updating with cells filled at previous level.
        /// </summary>
        /// <param name="iPosCount">Number of Cells allocate in list.</param>
        /// <param name="iBestIndex">Index of best cell choose to be tested at next stacking level.</param>
        /// <returns></returns>
        /// <seealso cref="FillListOfValidValuesForEmptyCells()"/>
        /// <seealso cref="FillValueWhichCanBePlayedInSingleCellOfAZone()"/>
        private bool FillObviousCells(int iPosCount, out int iBestIndex, out bool bMediumLevel)
        {
            bool bFillOk = true;
            bMediumLevel = false;

            bool bFilled;
            do
            {
                iBestIndex = -1;

                int iPos;
                int iValMask;
                int iBit;
                int iCount;
                // Any value above LineSize works as the starting minimum, since a cell has at most
                // LineSize candidates.
                int iMinCount = 999;

                int iLastVal;

                bFilled = false; // So if no value since last scan, all values has been filled or bFillOk is false

                if (FreeCell != 0)
                {
                    bFillOk = FillValueWhichCanBePlayedInSingleCellOfAZone();
                }

                if (bFillOk && FreeCell != 0)
                {
                    for (int i = 0; i < iPosCount && bFillOk; i++)
                    {
                        iPos = m_arrPosToCheck[i];

                        if (m_arrBoardVal[iPos] == 0)
                        {
                            iValMask = m_arrValMask[i];
                            iBit = 1;
                            iCount = 0;
                            iLastVal = 0;

                            for (int iVal = 1; iVal <= m_iLineSize; iVal++)
                            {
                                // Cells filled earlier in this pass are skipped, and the stored
                                // mask is tested again against the current counts because later
                                // plays remove candidates.
                                if ((iValMask & iBit) != 0 && m_arrBoardVal[iPos] == 0 && IsValueValid(iPos, iVal))
                                {
                                    iLastVal = iVal;
                                    iCount++;
                                }
                                iBit <<= 1;
                            }

                            switch (iCount)
                            {
                                case 0:
                                    bFillOk = false;
                                    break;

                                case 1:
                                    // A cell with one candidate is played; this marks the board as
                                    // needing Medium level instead of Easy.
                                    bFilled = PlayAt(iPos, iLastVal, false);
                                    bMediumLevel = true;
                                    break;

                                default:
                                    // The cell with the fewest candidates, but at least two, is
                                    // kept as the branching point for backtracking.
                                    if (iCount < iMinCount)
                                    {
                                        iMinCount = iCount;
                                        iBestIndex = i;
                                    }
                                    break;
                            }
                        }
                    }
                }
            } while (bFillOk && bFilled);

            return bFillOk;
        }

        /// <summary>
        /// Solve boad by using backtracking.
        /// </summary>
        /// <param name="iPosCount">Number of position availables in <see cref="m_arrPosToCheck"/>.</param>
        /// <param name="bStopAtFirstSolution">Stop at first solution found.</param>
        /// <param name="eLevel"></param>
        /// <returns>Number of solution found. 0 if none.</returns>
        private int SolveBacktrack(int iPosCount, bool bStopAtFirstSolution, out LevelE eLevel)
        {
            int iSolutionCount = 0;

            int iBestIndex;
            int iPos;
            int iValMask;
            int iBit;
            int iUndoIndex;
            LevelE eLevelTmp;
            bool bMediumLevel;
            bool bTest;

            // First pass, no playing at this stack level
            bTest = FillObviousCells(iPosCount, out iBestIndex, out bMediumLevel);
            // When deduction finds a contradiction the function returns no solution; eLevel is
            // then Easy and carries no meaning.
            if (bTest)
            {
                // With no branching cell left after deduction, the board is complete and counts as
                // one solution.
                if (iBestIndex == -1)
                {
                    eLevel = bMediumLevel ? LevelE.Medium : LevelE.Easy;
                    iSolutionCount = 1;
                }
                else
                {
                    eLevel = LevelE.Difficult;
                    iPos = m_arrPosToCheck[iBestIndex];
                    iValMask = m_arrValMask[iBestIndex];
                    iBit = 1 << 0;

                    // With bStopAtFirstSolution false the search stops after two solutions, which
                    // is enough to know the puzzle is not unique.
                    int iMinSolution = bStopAtFirstSolution ? 1 : 2;

                    for (int iVal = 1; iVal <= m_iLineSize && iSolutionCount < iMinSolution; iVal++)
                    {
                        if ((iValMask & iBit) != 0)
                        {
                            // The undo depth before the guess is saved so that both the guess and
                            // all deductions made after it can be rolled back.
                            iUndoIndex = m_stackUndoMoves.Count;

                            if (PlayAt(iPos, iVal, true))
                            {
                                iSolutionCount += SolveBacktrack(iPosCount, bStopAtFirstSolution, out eLevelTmp);

                                // The filled board is kept only when stopping at the first
                                // solution and one was found; otherwise every move made since the
                                // guess is undone.
                                if (iSolutionCount == 0 || !bStopAtFirstSolution)
                                {
                                    while (m_stackUndoMoves.Count != iUndoIndex && UndoMove(false));
                                }
                            }
                        }
                        iBit <<= 1;
                    }
                }
            }
            else
            {
                eLevel = LevelE.Easy;
            }

            return iSolutionCount;
        }

        /// <summary>
        /// Describe how the sudoku were solved.
        /// </summary>
        public enum LevelE
        {
            Easy,

            Medium,
            Difficult
        }

        /// <summary>
        /// Solve this board. Trying to find all solution it is possible to generate many sudoku complete.
        /// </summary>
        /// <param name="bStopAtFirstSolution">Stop at first solution found.</param>
        /// <param name="eLevel">How solution was found.</param>
        /// <returns>Number of solution found. 0 if none.</returns>
        public int Solve(bool bStopAtFirstSolution, out LevelE eLevel)
        {
            eLevel = LevelE.Easy;

            // Earlier history is undone for good before solving, so the solver works from the
            // board left after undo and its own moves are the only ones on the stack.
            UndoAllMove(false);

            int iPosCount = FillListOfValidValuesForEmptyCells();

            int iSolutionCount;

            if (iPosCount > -1)
            {
                iSolutionCount = SolveBacktrack(iPosCount, bStopAtFirstSolution, out eLevel);

                // A board solved with stop at first solution keeps its filled values; any other
                // result is rolled back to the starting board.
                if (iSolutionCount != 1 || !bStopAtFirstSolution)
                {
                    UndoAllMove(false);
                }

            }
            else
            {
                iSolutionCount = 0;
            }

            return iSolutionCount;
        }

        /// <summary>
        /// Solve this board. Trying to find all solution it is possible to generate many sudoku complete.
        /// </summary>
        /// <param name="bStopAtFirstSolution">Stop at first solution found.</param>
        /// <returns>Number of solution found. 0 if none.</returns>
        public int Solve(bool bStopAtFirstSolution)
        {
            LevelE eLevel;
            return Solve(bStopAtFirstSolution, out eLevel);
        }


        /// <summary>
        /// Load undo stack from a binary message
        /// </summary>
        /// <param name="arrBinary">Array of bytes</param>
        public void LoadUndoStackFromBinary(byte[] arrBinary)
        {
            // Any blob of whole moves, two bytes each, is accepted and replaces the undo stack.
            if (arrBinary.Length % 2 == 0)
            {
                Move move = new Move();

                Stack<Move> lst = new Stack<Move>(m_stackUndoMoves.Count);

                int i;

                bool bErr = false;
                for (i = 0; i < arrBinary.Length && !bErr; )
                {
                    move.m_nPos = arrBinary[i++];
                    move.m_nOldVal = arrBinary[i++];
                    // Any position outside the board or any old value above LineSize rejects the
                    // whole blob and leaves the current undo stack untouched; bytes are unsigned,
                    // so the negative checks never fire here.
                    if (move.m_nPos < 0 || move.m_nPos >= m_iBoardSize || move.m_nOldVal < 0 || move.m_nOldVal > m_iLineSize)
                    {
                        bErr = true;
                    }
                    else
                    {
                        lst.Push(move);
                    }
                }

                if (!bErr)
                {
                    // Saved order is top first: reverse to restore the original stack order
                    m_stackUndoMoves = new Stack<Move>(lst);
                }
            }
        }

        

        /// <summary>
        /// Save undo stack to binary message.
        /// </summary>
        /// <returns>Array if bytes</returns>
        public byte[] SaveUndoStackToBinary()
        {
            byte[] arrMsg;

            Move[] arrMove;

            int iCount = m_stackUndoMoves.Count;
            arrMsg = new byte[iCount * 2];
            if (iCount != 0)
            {
                // ToArray lists the moves from the top of the stack down, so the most recent move
                // is written first.
                arrMove = m_stackUndoMoves.ToArray();

                int iPos = 0;
                for (int i = 0; i < iCount; i++)
                {
                    // Each move is stored as one byte for the position and one for the old value;
                    // this only fits because a 16x16 board has positions 0 to 255 and values 0 to
                    // 16.
                    arrMsg[iPos++] = (byte)arrMove[i].m_nPos;
                    arrMsg[iPos++] = (byte)arrMove[i].m_nOldVal;
                }
            }
            return arrMsg;
        }
    }

    //==============================================
    /// <summary>
    /// Sudoku board 16x16 unusual sudoku.
    /// </summary>
    public sealed class SudBoard16 : SudBoard
    {
        public SudBoard16()
            : base (4)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="brd">Original Board</param>
        public SudBoard16(SudBoard16 brd)
            : this()
        {
            brd.CopyTo(this);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override SudBoard Clone()
        {
            return new SudBoard16(this);
        }

        protected override bool IsValueValid(int iPos, int iVal)
        {
            if (m_LineValCount[iPos / m_iLineSize, iVal] != 0 || m_ColValCount[iPos % m_iLineSize, iVal] != 0 || m_SqrValCount[m_arrPosToSqr[iPos], iVal] != 0)
            {
                return false;
            }

            return true;
        }
    }

//==============================================
    /// <summary>
    /// Class Board 9x9.
    /// </summary>
    public class SudBoard9 : SudBoard
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SudBoard9()
            : base (3)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="brd">Copied board</param>
        public SudBoard9(SudBoard9 brd) : this()
        {
            brd.CopyTo(this);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override SudBoard Clone()
        {
            return new SudBoard9(this);
        }


        protected override bool IsValueValid(int iPos, int iVal)
        {

            bool bIsValid = false;

            int iSqr = m_arrPosToSqr[iPos];
            int iRow = iPos / m_iLineSize;
            int iCol = iPos % m_iLineSize;

            if (m_SqrValCount[iSqr, iVal] == 0 && m_LineValCount[iRow, iVal] == 0 && m_ColValCount[iCol, iVal] == 0)
            {
                bIsValid = true;
            }

            return bIsValid;
        }
    }


//==============================================
    /// <summary>
    /// Class to generate Sudoku Boards.
    /// </summary>
    public class SudBoardGenerator
    {
        public class ProgressEventArg : EventArgs
        {
            public int Progress;
            public int UsedCell;
            public int BoardIndex;
        }

        public delegate void delProgress(object sender, ProgressEventArg e);

        public event delProgress ProgressEvent;


        private SudBoard[] m_arrSudBoard;

        private bool m_bCancel;

        public SudBoardGenerator(SudBoard[] arrSudBoard)
        {
            m_arrSudBoard = arrSudBoard;
            m_bCancel = false;
        }

        /// <summary>
        /// Cancels Generation process.
        /// </summary>
        public void CancelGeneration()
        {
            m_bCancel = true;
        }
        public bool IsCancel { get { return m_bCancel; } }

        /// <summary>
        /// Gets Boards table.
        /// </summary>
        public SudBoard[] Boards
        {
            get { return m_arrSudBoard; }
        }


        // Génère des valeurs différentes pour les indexes indiqués
        private void GenShuffledValues(Random rnd,
                                       byte[] arrValues, int iStart, int iCount)
        {
            for (int i = 0; i < iCount; i++)
            {
                arrValues[iStart + i] = (byte)i;
            }

            // Each slot is swapped with a random slot; the result is a permutation of 0 to
            // iCount-1, though not spread evenly.
            for (int i = 0; i < iCount; i++)
            {
                int i2 = rnd.Next(iCount);
                if (i2 != i)
                {
                    byte bTmp = arrValues[iStart + i];
                    arrValues[iStart + i] = arrValues[iStart + i2];
                    arrValues[iStart + i2] = bTmp;
                }
            }
        }

        // Génère un damier terminée (de façon randomisée)
        private bool GenerateFullBoard(SudBoard sudBoard,
                                      byte[] arrValues, int iPos, ref int iTotalPerm, int iMaxPerm)
        {
            bool bFilled = false;

            // iTotalPerm counts placements across the whole search; once it reaches iMaxPerm the
            // attempt gives up and the caller starts again with new random orders.
            if (iTotalPerm < iMaxPerm)
            {
                if (iPos < sudBoard.BoardSize)
                {
                    for (int i2 = 0; !bFilled && i2 < sudBoard.LineSize; i2++)
                    {
                        // arrValues holds a shuffled order of LineSize values for each cell, so
                        // each cell tries candidate values in its own random order.
                        if (sudBoard.PlayAt(iPos,
                                     arrValues[iPos * sudBoard.LineSize + i2] + 1,
                                     false,
                                     false,
                                     true))
                        {
                            iTotalPerm++;
                            bFilled = GenerateFullBoard(sudBoard,
                                                      arrValues,
                                                      iPos + 1,
                                                      ref iTotalPerm,
                                                      iMaxPerm);
                            if (!bFilled)
                            {
                                // A value that leads to a dead end is erased before the next
                                // candidate is tried.
                                sudBoard.PlayAt(iPos, 0, false, false, false);
                            }
                        }
                    }
                }
                else
                {
                    bFilled = true;
                }
            }
            else
            {
                bFilled = false;
            }

            return bFilled;
        }

        // Génère un damier terminée (de façon randomisée)
        public void GenerateFullBoard(Random rnd, SudBoard sudBoard, out int iTryCount)
        {
            // One row of LineSize entries per cell: 81*9 = 729 bytes for 9x9 and 256*16 = 4096
            // bytes for 16x16.
            int iSize = sudBoard.BoardSize * sudBoard.LineSize;
            byte[] arrValues = new byte[iSize];

            iTryCount = 0;

            int iTotalPerm;
            do
            {
                sudBoard.Clear();
                iTotalPerm = 0;

                iTryCount++;
                // New random orders are drawn for every cell on each try, so a retry does not
                // repeat the search that failed.
                for (int iPos = 0; iPos < iSize; iPos += sudBoard.LineSize)
                {
                    GenShuffledValues(rnd, arrValues, iPos, sudBoard.LineSize);
                }
            } while (!GenerateFullBoard(sudBoard,
                                        arrValues,
                                        0,
                                        ref iTotalPerm,
                                        100000));
        }

        protected virtual void OnProgressEvent(ProgressEventArg e)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(this, e);
            }
        }

        private void GenerateBoard(Random rnd,
                                   SudBoard sudBoard,
                                   int iBoardIndex,
                                   TimeSpan spanTimeOut,
                                   int iTiledCount, SudBoard.LevelE eLevel)
        {
            // Each board resets the cancel flag, so a cancel set before this board started does
            // not stop it.
            m_bCancel = false;

            byte[] arrShuffled;

            int iPos;

            int iVal;

            DateTime dateTimeOut = DateTime.Now + spanTimeOut;

            ProgressEventArg e = new ProgressEventArg();

            // On efface tout et on prépare l'array de valeur incrementales (pour l'effacement aléatoire). 
            e.Progress = 0;
            e.UsedCell = sudBoard.UsedCell;
            e.BoardIndex = iBoardIndex;
            OnProgressEvent(e);

            int iTryCount;
            GenerateFullBoard(rnd, sudBoard, out iTryCount);

            arrShuffled = new byte[sudBoard.BoardSize];
            GenShuffledValues(rnd, arrShuffled, 0, sudBoard.BoardSize);

            // Cells are removed in a random order until the time limit, the required number of
            // remaining cells, a cancel request or the end of the board stops the loop.
            for (iPos = 0; iPos < sudBoard.BoardSize && (DateTime.Now < dateTimeOut) && (sudBoard.UsedCell > iTiledCount) && !m_bCancel; iPos++)
            {
                int iRnd = arrShuffled[iPos];

                iVal = sudBoard[iRnd];
                sudBoard.PlayAt(iRnd, 0, false, false, false);

                SudBoard.LevelE eTestLevel;
                // Solve with stop at first solution false puts the board back as it was, so the
                // removed cell stays empty for the test below.
                int iTestCount = sudBoard.Solve(false, out eTestLevel);

                e.Progress++;
                e.UsedCell = sudBoard.UsedCell;
                OnProgressEvent(e);

                // The removal is reverted when the puzzle would have more than one solution or
                // would need a harder level than requested.
                if (iTestCount > 1 || eTestLevel > eLevel)
                {
                    sudBoard.PlayAt(iRnd, iVal, false, false, false);
                }
            }
            e.Progress = sudBoard.BoardSize;
            OnProgressEvent(e);
        }

        private void  GenerateBoards(Random rnd,
                                   TimeSpan spanTimeOut,
                                   int iTiledCount,
                                   SudBoard.LevelE eLevel)
        {
            int iBoardIndex = 0;
            int iBoardCount = m_arrSudBoard.Length;

            for (; iBoardIndex < iBoardCount && !m_bCancel; iBoardIndex++)
            {
                GenerateBoard(rnd, m_arrSudBoard[iBoardIndex], iBoardIndex, spanTimeOut, iTiledCount, eLevel);
            }

            ProgressEventArg e = new ProgressEventArg();

            // Both fields are set to int.MaxValue to signal that the whole batch has finished,
            // whether it completed or was cancelled.
            e.BoardIndex = int.MaxValue;
            e.Progress = int.MaxValue;
            OnProgressEvent(e);
        }

        private void GenerateBoardsAsync(Random rnd,
                                   TimeSpan spanTimeOut,
                                   int iTiledCount,
                                   SudBoard.LevelE eLevel)
        {
            Action act = () => GenerateBoards(rnd, spanTimeOut, iTiledCount, eLevel);

            // The task is started and not kept, so callers learn that it finished only through the
            // final progress event, which is raised on the worker thread.
            Task.Factory.StartNew(act);
        }

        /// <summary>
        /// Generate Sudoku board.
        /// </summary>
        /// <param name="rnd"></param>
        /// <param name="spanTimeOut">Max time for generating process</param>
        /// <param name="eLevel"></param>
        /// <param name="bAsync">Say if Game Generation is call in a Thread or not.</param>
        public void GenerateBoards(Random rnd, TimeSpan spanTimeOut, SudBoard.LevelE eLevel, bool bAsync)
        {
            if (bAsync)
            {
                GenerateBoardsAsync(rnd, spanTimeOut, 0, eLevel);
            }
            else
            {
                GenerateBoards(rnd, spanTimeOut, 0, eLevel);
            }
        }

        /// <summary>
        /// Generate Sudoku board.
        /// </summary>
        /// <param name="rnd"></param>
        /// <param name="iTiledCount">Number of cell required</param>
        /// <param name="bAsync">Say if Game Generation is call in a Thread or not.</param>
        public void GenerateBoards(Random rnd, int iTiledCount, SudBoard.LevelE eLevel, bool bAsync)
        {
            if(bAsync)
            {
                // A one-day timeout in practice leaves the remaining-cell count as the stop
                // condition.
                GenerateBoardsAsync(rnd, TimeSpan.FromDays(1), iTiledCount, eLevel);
            }
            else
            {
                GenerateBoards(rnd, TimeSpan.FromDays(1), iTiledCount, eLevel);
            }
        }

    }

    //==============================================
    // Comptage des valeurs sur les colonnes, lignes et carré
    public abstract class ValCount
    {
        public abstract int this[int iPos, int iVal]
        {
            get;
        }

        public abstract void Add(int iPos, int iVal, int iInc);

        protected int m_iValCount;
        protected short[] m_arrCount;
        protected short[] m_arrUsedSlotPerGroup;

        protected ValCount(int iValCount)
        {
            m_iValCount = iValCount;
            m_arrCount = new short[m_iValCount * m_iValCount];

            m_arrUsedSlotPerGroup = new short[m_iValCount];
        }

        public ValCount(ValCount valCount) : this (valCount.m_iValCount)
        {
            valCount.CopyTo(this);
        }

        /// <summary>
        /// Copy current values mask to an other ValCount.
        /// </summary>
        /// <param name="valCount">Destination</param>
        public void CopyTo(ValCount valCount)
        {
            if (m_iValCount != valCount.m_iValCount)
            {
                throw new ApplicationException("Different settings!");
            }

            m_arrCount.CopyTo(valCount.m_arrCount, 0);
            m_arrUsedSlotPerGroup.CopyTo(valCount.m_arrUsedSlotPerGroup, 0);
        }

        /// <summary>
        /// Gets values mask of indexed cell.
        /// </summary>
        /// <param name="iPos"></param>
        /// <returns></returns>
        public int GetValueMask(int iPos)
        {
            int iMask = 0;
            int iBit = 1;
            // Each group takes m_iValCount slots, so group g starts at index g*m_iValCount.
            int iOffset = iPos * m_iValCount;

            for (int iVal = 0; iVal < m_iValCount; iVal++)
            {
                if (m_arrCount[iOffset++] != 0)
                {
                    iMask |= iBit;
                }

                iBit <<= 1;
            }

            return iMask;
        }

        /// <summary>
        /// Free slots count in group
        /// </summary>
        /// <param name="iPos"></param>
        /// <returns></returns>
        public int FreeSlot(int iPos)
        {
            // For a 9x9 board, a row that holds 7 distinct values has 2 free slots; duplicates do
            // not reduce the free slots any further.
            return m_iValCount - m_arrUsedSlotPerGroup[iPos];
        }

    }

    /// <summary>
    /// ValCount class, used only for 16x16 Sudoku
    /// </summary>
    public sealed class ValCount16 : ValCount
    {
        public ValCount16() :base (16)
        {
        }

        public ValCount16(ValCount16 valCount) : this ()
        {
            valCount.CopyTo(this);
        }

        public override int this[int iPos, int iVal]
        {
            get
            {
                // For a 16x16 board: group 3 and value 5 give index 3*16 + 4 = 52.
                return m_arrCount[(iPos << 4) + iVal - 1];
            }
        }

        public override void Add(int iPos, int iVal, int iInc)
        {
            int iOffset = (iPos << 4) + iVal - 1;
            int iState = m_arrCount[iOffset];

            // The used-slot count for a group changes only when a value's count moves between 0
            // and 1, so duplicates change the count but not the used-slot total.
            if (iInc == -1 && iState == 1)
            {
                m_arrUsedSlotPerGroup[iPos]--;
            }
            else if (iInc == 1 && iState == 0)
            {
                m_arrUsedSlotPerGroup[iPos]++;
            }

            m_arrCount[iOffset] += (short)iInc;
        }

    }
}
