using System;
using System.Windows;
using System.Windows.Controls;
using Sudoku2;

namespace SudokuWPF
{
    /// <summary>
    /// Interaction logic for wndMain.xaml
    /// </summary>
    public partial class wndMain : Window
    {
        /// <summary>
        /// Board being played.
        /// </summary>
        private SudBoard m_Board;

        /// <summary>
        /// Cell buttons, row by row.
        /// </summary>
        private Button[] m_arrCellButton;

        /// <summary>
        /// Opens the window and starts a new 9x9 game at level Easy.
        /// </summary>
        public wndMain()
        {
            InitializeComponent();

            cboLevel.ItemsSource = Enum.GetValues(typeof(SudBoard.LevelE));
            cboLevel.SelectedItem = SudBoard.LevelE.Easy;

            NewGame();
        }

        /// <summary>
        /// Generates a new board of the chosen size and level in a task.
        /// </summary>
        private void NewGame()
        {
            m_Board = (cboSize.SelectedIndex == 0) ? (SudBoard)new SudBoard9() : new SudBoard16();

            SudBoardGenerator generator = new SudBoardGenerator(new SudBoard[] { m_Board });
            generator.ProgressEvent += Generator_ProgressEvent;

            SetCommandsEnabled(false);
            grdBoard.Children.Clear();
            prgGeneration.Maximum = m_Board.BoardSize;
            prgGeneration.Value = 0;
            txtStatus.Text = "Generating...";

            generator.GenerateBoards(new Random(), TimeSpan.FromSeconds(10), (SudBoard.LevelE)cboLevel.SelectedItem, true);
        }

        /// <summary>
        /// Receives the generator's progress on its worker thread and hands it to the window.
        /// </summary>
        /// <param name="sender">Generator</param>
        /// <param name="e">Progress, reused by the generator for the next event</param>
        private void Generator_ProgressEvent(object sender, SudBoardGenerator.ProgressEventArg e)
        {
            int iBoardIndex = e.BoardIndex;
            int iProgress = e.Progress;

            Dispatcher.BeginInvoke(new Action(() => ShowProgress(iBoardIndex, iProgress)));
        }

        /// <summary>
        /// Shows the progress; the last event lays out the board and enables the commands.
        /// </summary>
        /// <param name="iBoardIndex">Board index, int.MaxValue at the end of the generation</param>
        /// <param name="iProgress">Removed cells tried so far</param>
        private void ShowProgress(int iBoardIndex, int iProgress)
        {
            if (iBoardIndex == int.MaxValue)
            {
                LayoutBoard();
                txtStatus.Text = "";
                SetCommandsEnabled(true);
            }
            else
            {
                prgGeneration.Value = iProgress;
            }
        }

        /// <summary>
        /// Creates one button per cell.
        /// </summary>
        private void LayoutBoard()
        {
            int iLineSize = m_Board.LineSize;

            grdBoard.Rows = iLineSize;
            grdBoard.Columns = iLineSize;
            m_arrCellButton = new Button[m_Board.BoardSize];

            for (int iPos = 0; iPos < m_Board.BoardSize; iPos++)
            {
                CellPos ptCellPos = new CellPos(iPos % iLineSize, iPos / iLineSize);
                Button btnCell = new Button();

                btnCell.Tag = ptCellPos;
                // A wider gap before each square's first row and column shows the squares.
                btnCell.Margin = new Thickness(ptCellPos.X % m_Board.SquareSize == 0 ? 3 : 0, ptCellPos.Y % m_Board.SquareSize == 0 ? 3 : 0, 0, 0);
                btnCell.Click += Cell_Click;

                m_arrCellButton[iPos] = btnCell;
                grdBoard.Children.Add(btnCell);
                ShowCell(ptCellPos);
            }
        }

        /// <summary>
        /// Shows the value of a cell, empty for 0; fixed cells are bold.
        /// </summary>
        /// <param name="ptCellPos">Position of the cell</param>
        private void ShowCell(CellPos ptCellPos)
        {
            Button btnCell = m_arrCellButton[ptCellPos.Y * m_Board.LineSize + ptCellPos.X];
            int iVal = m_Board[ptCellPos];

            btnCell.Content = (iVal == 0) ? "" : iVal.ToString();
            btnCell.FontWeight = (m_Board.ValueType(ptCellPos) == SudBoard.ValueTypeE.Fix) ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Shows every cell of the board.
        /// </summary>
        private void ShowBoard()
        {
            for (int iPos = 0; iPos < m_Board.BoardSize; iPos++)
            {
                ShowCell(new CellPos(iPos % m_Board.LineSize, iPos / m_Board.LineSize));
            }
        }

        /// <summary>
        /// Turns the commands on or off; Undo and Redo are on only while they have moves.
        /// </summary>
        /// <param name="bEnabled">False while a board is generated.</param>
        private void SetCommandsEnabled(bool bEnabled)
        {
            cboSize.IsEnabled = bEnabled;
            cboLevel.IsEnabled = bEnabled;
            btnNew.IsEnabled = bEnabled;
            btnSolve.IsEnabled = bEnabled;
            grdBoard.IsEnabled = bEnabled;
            btnUndo.IsEnabled = bEnabled && m_Board.UndoMoveCount != 0;
            btnRedo.IsEnabled = bEnabled && m_Board.RedoMoveCount != 0;
        }

        /// <summary>
        /// Plays the next valid value in the clicked cell.
        /// </summary>
        private void Cell_Click(object sender, RoutedEventArgs e)
        {
            CellPos ptCellPos = (CellPos)((Button)sender).Tag;

            if (m_Board.PlayNextCellVal(ptCellPos, true))
            {
                ShowCell(ptCellPos);
                SetCommandsEnabled(true);

                if (m_Board.IsSolutionFound())
                {
                    MessageBox.Show(this, "The puzzle is solved!", Title);
                }
            }
        }

        /// <summary>
        /// Starts a new game.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            NewGame();
        }

        /// <summary>
        /// Undoes the last move.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            CellPos ptCellPos;

            if (m_Board.UndoMove(out ptCellPos, true))
            {
                ShowCell(ptCellPos);
            }
            SetCommandsEnabled(true);
        }

        /// <summary>
        /// Redoes the last undone move.
        /// </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            CellPos ptCellPos;

            if (m_Board.RedoMove(out ptCellPos))
            {
                ShowCell(ptCellPos);
            }
            SetCommandsEnabled(true);
        }

        /// <summary>
        /// Solves the board from its fixed cells and shows the solution and its level.
        /// </summary>
        private void btnSolve_Click(object sender, RoutedEventArgs e)
        {
            SudBoard.LevelE eLevel;

            // Solve takes back the player's moves first, so every cell is shown again.
            int iSolutionCount = m_Board.Solve(true, out eLevel);
            ShowBoard();
            SetCommandsEnabled(true);

            if (iSolutionCount == 1)
            {
                txtStatus.Text = "Level: " + eLevel;
            }
            else
            {
                MessageBox.Show(this, "This board has no solution.", Title);
            }
        }
    }
}
