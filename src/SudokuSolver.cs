/*
 * Tests whether a 9x9 Sudoku grid can be filled by pure deduction, without guessing. Each Cell
 * keeps a 0/1 flag per digit in possible and the number of flags still set in solvable, and an
 * Init overload loads a grid where 0 means empty. Solve repeats two steps. Update strikes digits
 * already in the same row, column or box, then pins any digit that fits only one empty cell of a
 * row, column or box. ReplaceValues fixes every empty cell left with a single candidate, and Solve
 * fails as soon as a pass fixes nothing.
 */
using System.Collections.Generic;

using UnityEngine;

public class SudokuSolver
{
    public class Cell
    {
        public int solvable;
        public int value;
        public int row, col;

        public int[] possible = new int[9];

        /// <summary>
        /// A given keeps its own digit as its only candidate with solvable 1, and an empty cell
        /// starts with all nine.
        /// </summary>
        public void Reset(int v, int r, int c)
        {
            row = r;
            col = c;
            value = v;

            if (v != 0)
            {
                for (int i = 0; i < 9; i++)
                {
                    possible[i] = 0;
                }

                solvable = 1;
                possible[value - 1] = 1;
            }
            else
            {
                for (int i = 0; i < 9; i++)
                {
                    possible[i] = 1;
                }

                solvable = 9;
            }
        }

        public bool IsSolved()
        {
            // Takes its value from the one remaining candidate; a cell whose candidates fell to 0
            // never counts as solved.
            if (solvable == 1)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (possible[i] == 1)
                    {
                        value = i + 1;
                        return true;
                    }
                }
            }

            return false;
        }

        public bool IsPossibleColor(int a)
        {
            if(value == 0)
            {
                // Takes a digit from 1 to 9; a filled cell always reports false.
                return possible[a - 1] == 1;
            }

            return false;
        }

        public void SolvableWithValue(int a)
        {
            for (int i = 0; i < 9; i++)
            {
                possible[i] = 0;
            }

            possible[a - 1] = 1;

            solvable = 1;
        }

        public void RemoveValue(int a)
        {
            // Digit 0, an empty peer, and digits already removed are ignored, so solvable drops
            // once per digit and stays equal to the number of 1s in possible.
            if (a != 0 &&
                possible[a - 1] == 1)
            {
                possible[a - 1] = 0;
                --solvable;
            }
        }

        public override string ToString()
        {
            string s = string.Empty;

            for (int i = 0; i < 9; i++)
            {
                s += possible[i];
            }

            return "Cell[" + row + "|" + col + "] " + s;
        }
    }

    private int solvedCells = 0;

    public Cell[,] cells = new Cell[9, 9];

    public SudokuSolver()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                cells[i, j] = new Cell();
            }
        }
    }

    public int SolvedCells { get { return solvedCells; } }

    public void Init(int[,] table)
    {
        solvedCells = 0;

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Row i, column j; the table must be 9x9 with entries from 0 to 9.
                cells[i, j].Reset(table[i, j], i, j);

                if (table[i, j] != 0)
                {
                    solvedCells++;
                }
            }
        }
    }

    public void Init(List<NumberBox> boxes)
    {
        solvedCells = 0;

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // The list is read row-major and needs at least 81 boxes; box (i * 9) + j is row
                // i, column j, so box 10 is row 1, column 1.
                cells[i, j].Reset(boxes[(i * 9) + j].boxNumber, i, j);

                if (cells[i, j].value != 0)
                {
                    solvedCells++;
                }
            }
        }
    }

    public void Init(List<TableBox> boxes)
    {
        solvedCells = 0;

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // colorId is shifted by one, so colorId -1 loads as empty and 0 to 8 load as
                // digits 1 to 9.
                cells[i, j].Reset(boxes[(i * 9) + j].colorId + 1, i, j);

                if (cells[i, j].value != 0)
                {
                    solvedCells++;
                }
            }
        }
    }

    // Sudoku Solver

    public bool Solve()
    {
        // solvedCells starts at the number of givens and rises only in ReplaceValues. A pass that
        // fixes nothing returns false, which ends the loop when deduction is stuck.
        while(solvedCells < 81)
        {
            Update();

            if(!ReplaceValues())
            {
                return false;                
            }
        }

        return true;
    }

    public bool IsSolvable()
    {
        // Every given also has solvable 1, so this is true whenever the grid has any filled cell,
        // not only when a new digit can be deduced.
        Update();

        return HasSolvedCell();
    }

    public bool IsValid()
    {
        // Only fixed values are checked, and zeros fall into count[0], which is skipped, so a
        // partly filled grid passes as long as it has no repeats.
        for (int i = 0; i < 9; i++)
        {
            if(!IsValidColumn(i))
            {
                return false;
            }
        }

        for (int i = 0; i < 9; i++)
        {
            if (!IsValidRow(i))
            {
                return false;
            }
        }

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                if (!IsValidCell(j, i))
                {
                    return false;
                }
            }
        }

        return true;
    }

    // Table Implementations
    // -After Eliminate need to solve

    // Update cells
    public void Update()
    {
        for (int j = 0; j < 9; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                // The first pass strikes peers' fixed values from every empty cell; the
                // hidden-single pass runs afterwards so it sees the reduced candidates of the
                // whole grid.
                EliminateColumn(cells[j, i]);
                EliminateRow(cells[j, i]);
                EliminateCell(cells[j, i]);
            }
        }

        for (int j = 0; j < 9; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                EliminateOnlyColor(cells[j, i]);
            }
        }
    }

    // Show all cells
    public void Show()
    {
        for (int j = 0; j < 9; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                Debug.Log(cells[j, i].ToString());
            }
        }
    }

    // Get cell possibilities
    public int[] GetCellMarks(int r, int c)
    {
        // Returns the cell's own array, so it reflects later updates, and writes through it change
        // the solver's state.
        return cells[r, c].possible;
    }

    // Replace possible values
    public bool ReplaceValues()
    {
        int counter = 0;

        for (int j = 0; j < 9; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                // Givens and cells fixed earlier are skipped, so each cell adds to solvedCells
                // only once.
                if (cells[j, i].value == 0 && cells[j, i].IsSolved())
                {
                    counter++;
                    solvedCells++;
                }
            }
        }

        return counter > 0;
    }

    // Checks if solvable cell exist
    public bool HasSolvedCell()
    {
        for (int j = 0; j < 9; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                if (cells[j, i].solvable == 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsValidColumn(int x)
    {
        int[] count = new int[10];

        for (int i = 0; i < 9; i++)
        {
            // The value is used as an index, so cell values must be in 0 to 9.
            count[cells[i, x].value]++;
        }

        for (int i = 1; i < 10; i++)
        {
            if (count[i] > 1)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsValidRow(int x)
    {
        int[] count = new int[10];

        for (int i = 0; i < 9; i++)
        {
            count[cells[x, i].value]++;
        }

        for (int i = 1; i < 10; i++)
        {
            if (count[i] > 1)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsValidCell(int y, int x)
    {
        int[] count = new int[10];

        int bx = x * 3;
        int by = y * 3;

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                count[cells[by + j, bx + i].value]++;
            }
        }

        for (int i = 1; i < 10; i++)
        {
            if (count[i] > 1)
            {
                return false;
            }
        }

        return true;
    }

    public void EliminateColumn(Cell cell)
    {
        if (cell.value == 0)
        {
            for (int i = 0; i < 9; i++)
            {
                // Scans cells[cell.row, i], the cells that share this cell's row.
                Cell cl = cells[cell.row, i];

                if (cl != cell)
                {
                    cell.RemoveValue(cl.value);
                }
            }
        }
    }

    public void EliminateRow(Cell cell)
    {
        if (cell.value == 0)
        {
            for (int i = 0; i < 9; i++)
            {
                // Scans cells[i, cell.col], the cells that share this cell's column.
                Cell cl = cells[i, cell.col];

                if (cl != cell)
                {
                    cell.RemoveValue(cl.value);
                }
            }
        }
    }

    public void EliminateCell(Cell cell)
    {
        if (cell.value == 0)
        {
            // Rounds down to the box's top-left corner; row 7, col 4 gives (6, 3).
            int bx = (cell.col / 3) * 3;
            int by = (cell.row / 3) * 3;

            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    Cell cl = cells[by + j, bx + i];

                    if (cl != cell)
                    {
                        cell.RemoveValue(cl.value);
                    }
                }
            }
        }
    }

    public void EliminateNakedPairs(int col)
    {
        for (int i = 0; i < 9; i++)
        {
            Cell cl = cells[i, col];

            if (cl.solvable == 2)
            {
            }
        }
    }

    public void EliminateOnlyColor(Cell cell)
    {
        if (cell.value == 0)
        {
            for (int i = 0; i < 9; i++)
            {
                if (cell.possible[i] == 1)
                {
                    // Counts include this cell, so 1 means no other empty cell in that row, column
                    // or box can take the digit, and the cell is narrowed to it. i is 0-based,
                    // hence i + 1. After narrowing, the other flags are 0, so no further digit
                    // matches.
                    if (CountColumnColors(cell.row, i) == 1 ||
                        CountRowColors(cell.col, i) == 1 ||
                        CountCellColors(cell.row, cell.col, i) == 1)
                    {
                        cell.SolvableWithValue(i + 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts empty cells in row `row` that still allow the 0-based color; filled cells are never
    /// counted.
    /// </summary>
    public int CountColumnColors(int row, int color)
    {
        int counter = 0;

        for (int i = 0; i < 9; i++)
        {
            Cell cl = cells[row, i];

            if (cl.value == 0 && cl.possible[color] == 1)
            {
                counter++;
            }
        }

        return counter;
    }

    public int CountRowColors(int col, int color)
    {
        int counter = 0;

        for (int i = 0; i < 9; i++)
        {
            Cell cl = cells[i, col];

            if (cl.value == 0 && cl.possible[color] == 1)
            {
                counter++;
            }
        }

        return counter;
    }

    public int CountCellColors(int row, int col, int color)
    {
        int counter = 0;

        int bx = (col / 3) * 3;
        int by = (row / 3) * 3;

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                Cell cl = cells[by + j, bx + i];

                if (cl.value == 0 && cl.possible[color] == 1)
                {
                    counter++;
                }
            }
        }

        return counter;
    }

    public void EliminateXWingColumn(Cell cell)
    {

    }

    public void EliminateXWingRow(Cell cell)
    {

    }
}
