/*
 * Builds a Sudoku puzzle in a 9x9 grid in two phases. First it fills a complete grid from 3x3
 * Latin squares and interleaves its rows or columns. It then applies random mirrors, transposes,
 * rotations and digit swaps, all of which keep a filled grid valid. Next it blanks random cells
 * one at a time, keeping a blank only if SudokuSolver can still fill the whole grid by deduction.
 * This stops once the target number of givens is reached or too many attempts fail in a row.
 * Results are read through SudokuLevel, the indexer or ToString, where 0 marks a blank.
 */
using System;
using System.Text;

using System.Collections.Generic;

using UnityEngine;

public class SudokuGenerator
{
    public enum SudokuType
    {
        NoSolution,
        NotUnique,
        Unique
    }

    /// <summary>
    /// A 3x3 Latin square of the symbols 0 to 2 in row-major order; Get takes the column first, so
    /// Get(a, b) reads values[a + b * 3]. Every entry of latinSquares below has each symbol once
    /// per row and column.
    /// </summary>
    public class LatinSquare
    {
        // 0 1 2
        // 1 2 0
        // 2 0 1

        public int[] values = new int[9];

        public LatinSquare(int a,
                           int b,
                           int c,
                           int d,
                           int e,
                           int f,
                           int g,
                           int h,
                           int i)
        {
            values[0] = a;
            values[1] = b;
            values[2] = c;
            values[3] = d;
            values[4] = e;
            values[5] = f;
            values[6] = g;
            values[7] = h;
            values[8] = i;
        }

        public int Get(int a, int b)
        {
            return values[a + b * 3];
        }
    };

    /// <summary>
    /// Cells still eligible for blanking; a cell leaves the list once it has been blanked.
    /// </summary>
    public List<Cell> cells = new List<Cell>();

    public LatinSquare[] latinSquares =
    {
        new LatinSquare( 0, 1, 2, 2, 0, 1, 1, 2, 0 ),
        new LatinSquare( 0, 2, 1, 1, 0, 2, 2, 1, 0 ),
        new LatinSquare( 1, 0, 2, 0, 2, 1, 2, 1, 0 ),
        new LatinSquare( 2, 0, 1, 0, 1, 2, 1, 2, 0 ),
        new LatinSquare( 1, 2, 0, 0, 1, 2, 2, 0, 1 ),
        new LatinSquare( 2, 1, 0, 0, 2, 1, 1, 0, 2 ),
        new LatinSquare( 0, 1, 2, 1, 2, 0, 2, 0, 1 ),
        new LatinSquare( 0, 2, 1, 2, 1, 0, 1, 0, 2 ),
        new LatinSquare( 1, 0, 2, 2, 1, 0, 0, 2, 1 ),
        new LatinSquare( 2, 0, 1, 1, 2, 0, 0, 1, 2 ),
        new LatinSquare( 1, 2, 0, 2, 0, 1, 0, 1, 2 ),
        new LatinSquare( 2, 1, 0, 1, 0, 2, 0, 2, 1 ),
    };

    /// <summary>
    /// Indexed [row, col]; 1 to 9 for a filled cell, 0 for a blank.
    /// </summary>
    private int[,] sudoku = new int[9, 9];

    private string sudokuS = string.Empty;

    public int[,] SudokuLevel { get { return sudoku; } }

    public int this[int row, int col] {
        get{ return sudoku[row, col]; }
    }

    private void ResetCells()
    {
        cells.Clear();
        
        for(int row = 0; row < 9; row++)
        {
            for(int col = 0; col < 9; col++)
            {
                cells.Add(new Cell { col = col, row = row });
            }
        }
    }

    public void SwapRow(int s, int t)
    {
        for (int i = 0; i < 9; i++)
        {
            int swp = sudoku[s, i];
            
            sudoku[s, i] = sudoku[t, i];
            sudoku[t, i] = swp;
        }
    }

    public void SwapCol(int a, int b)
    {
        for (int i = 0; i < 9; i++)
        {
            int swp = sudoku[i, a];

            sudoku[i, a] = sudoku[i, b];
            sudoku[i, b] = swp;
        }
    }

    public void SwapNumbers(int a, int b)
    {
        if (a != b)
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (sudoku[i, j] == a)
                    {
                        sudoku[i, j] = b;
                    }
                    else if (sudoku[i, j] == b)
                    {
                        sudoku[i, j] = a;
                    }
                }
            }
        }

    }

    private void FlipHorizontal()
    {
        for (int i = 0; i < 9; i++)
        {
            // j < 4 swaps column pairs 0-8 through 3-5; column 4 is the mirror axis and stays.
            for (int j = 0; j < 4; j++)
            {
                int swp = sudoku[i, j];

                sudoku[i, j] = sudoku[i, 8 - j];
                sudoku[i, 8 - j] = swp ;
            }
        }
    }

    private void FlipVertical()
    {
        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                int swp = sudoku[j , i];

                sudoku[j, i] = sudoku[8 - j, i];
                sudoku[8 - j, i] = swp;
            }
        }
    }

    private void FlipDiagonal0to8()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Swapping only where j > i touches each off-diagonal pair once; visiting both
                // halves would swap every pair back.
                if (j > i)
                {
                    int swp = sudoku[i, j];

                    sudoku[i, j] = sudoku[j, i];
                    sudoku[j, i] = swp;
                }
            }
        }
    }

    private void FlipDiagonal8to0()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (i < j)
                {
                    int swp = sudoku[i, j];

                    sudoku[i, j] = sudoku[j, i];
                    sudoku[j, i] = swp;
                }
            }
        }
    }

    private void Rotate()
    {
        int[,] matrix = new int[9, 9];

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                matrix[i, j] = sudoku[i, j];
            }
        }

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Rotates clockwise: row i becomes column 8 - i, so the value at [0,0] moves to
                // [0,8].
                sudoku[j, 8 - i] = matrix[i, j];
            }
        }
    }

    /// <summary>
    /// Fills the block at block column c, block row r with the Latin square shifted into the band
    /// 3m+1 to 3m+3; for example, m = 2 gives 7, 8, 9.
    /// </summary>
    public void SetLatinSquare(LatinSquare latin, int c, int r, int m)
    {
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                int col = (c * 3) + i;
                int row = (r * 3) + j;

                sudoku[row, col] = latin.Get(i, j) + (m * 3) + 1;
            }
        }
    }

    public void BuildSudokuNumbers()
    {
        sudokuS = string.Empty;

        for (int j = 0; j < 9; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                sudokuS += sudoku[j, i].ToString();
            }

            sudokuS += "\n";
        }
    }

    private int RandomValue(int max)
    {
        // Range(0, 9999) excludes 9999, so the value is 0 to 9998 reduced modulo max; max 12 gives
        // 0 to 11.
        return UnityEngine.Random.Range(0, 9999) % max;
    }

    public void Generate(int random, int cellMin, int cellMax, int numOfTrials)
    {
        // Reseeds Unity's shared random state, so the same seed and arguments reproduce the same
        // puzzle; Range(cellMin, cellMax) never returns cellMax.
        UnityEngine.Random.InitState(random);

        int numOfCells = UnityEngine.Random.Range(cellMin, cellMax);

        LatinSquare mid = latinSquares[RandomValue(12)];

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                // Each block gets its own random Latin square, offset by mid's symbol at the same
                // block position. Each row and column of blocks therefore holds the three bands
                // once, but a single block still holds only three distinct digits.
                SetLatinSquare(latinSquares[RandomValue(12)], i, j, mid.Get(i, j));
            }
        }

        // Mirror left to right or top to bottom?
        int mirror = RandomValue(2);

        if(mirror == 0)
        {
            // These swaps send old column 3b+a to new column 3a+b, gathering column a of each
            // block into one block. Because the bands differ across those blocks and each Latin
            // column holds 0 to 2, every block, row and column then holds 1 to 9 once. The row
            // branch interleaves rows the same way.
            SwapCol(1, 3);
            SwapCol(5, 7);
            SwapCol(2, 6);
        }
        else {
            SwapRow(1, 3);
            SwapRow(5, 7);
            SwapRow(2, 6);
        }

        // Range(1, 9) gives 1 to 8 passes, and each mirror, transpose or rotation keeps rows,
        // columns and blocks valid.
        int test = UnityEngine.Random.Range(1, 9);

        for (int i = 0; i < test; i++)
        {
            int type = RandomValue(5);

            switch (type)
            {
                case 0:
                    FlipHorizontal();
                    break;

                case 1:
                    FlipVertical();
                    break;

                case 2:
                    FlipDiagonal0to8();
                    break;

                case 3:
                    FlipDiagonal8to0();
                    break;

                case 4:
                    Rotate();
                    break;
            }
        }

        test = UnityEngine.Random.Range(1, 9);

        for (int i = 0; i < test; i++)
        {
            int numA = RandomValue(9) + 1;
            int numB = RandomValue(9) + 1;

            // Relabels two digits across the grid; equal picks are skipped, so a pass may change
            // nothing.
            SwapNumbers(numA, numB);
        }

        BuildSudokuNumbers();

        ResetCells();

        SudokuSolver solver = new SudokuSolver();

        int removeValid = 0;
        int removeCells = (81 - numOfCells);

        // Tries to blank 81 - numOfCells cells, so 30 givens means 51 blanks. removeValid counts
        // consecutive failures and resets on each success, so the loop can end with fewer blanks
        // than asked. A failed cell stays in the list and may be tried again.
        while (removeCells > 0 && removeValid < numOfTrials)
        {
            Cell cell = cells[RandomValue(cells.Count)];
            Cell safetyCell = FindSafetyCell(cell);

            int val = sudoku[cell.row, cell.col];
            
            sudoku[cell.row, cell.col] = 0;

            // The solver is reloaded from the current grid on every attempt; Solve works on its
            // own cells, so the grid keeps the blank.
            solver.Init(sudoku);

            if (solver.Solve())
            {
                if(cells.Contains(cell))
                {
                    cells.Remove(cell);
                }

                removeCells--;
                removeValid = 0;
            }
            else {
                sudoku[cell.row, cell.col] = val;
                removeValid++;
            }
        }
    }

    public Cell FindSafetyCell(Cell cell)
    {
        // The point-mirror position through the centre: (1, 2) maps to (7, 6), and (4, 4) maps to
        // itself. Returns null if that cell is no longer in the list.
        int r = 8 - cell.row;
        int c = 8 - cell.col;

        foreach (Cell sc in cells)
        {
            if (sc.col == c && sc.row == r)
            {
                return sc;
            }
        }

        return null;
    }

    public class Cell
    {
        public int col, row;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
    
        for (int y = 0; y < 9; y++)
        {
            for (int x = 0; x < 9; x++)
            {
                sb.AppendFormat(" {0}", sudoku[y, x]);
            }

            sb.AppendLine();
        }

        return sb.ToString();
    }
}
