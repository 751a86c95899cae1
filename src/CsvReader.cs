/*
 * Splits CSV text into rows of cells in one pass, tracking whether it is inside quotes and whether
 * the current line has any content yet. EndRow closes a row and clears the shared row and cell
 * buffers for the next one.
 */
using System.Collections.Generic;
using System.Text;

public static class CsvReader
{
    /// <summary>
    /// Every row of the text, the header row included, as its cells. A quoted cell may hold commas,
    /// line breaks and doubled quotes (""), which stand for one quote. Blank lines are skipped.
    /// </summary>
    public static List<string[]> ReadCSV(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        bool rowHasContent = false;
        // Null text gives an empty list.
        text = text ?? string.Empty;

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                {
                    cell.Append(c);
                }
                else if (i + 1 < text.Length && text[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    // Closing the quotes does not end the cell, so text after the closing quote
                    // joins the same cell.
                    quoted = false;
                }
                continue;
            }

            switch (c)
            {
                case '"':
                    quoted = true;
                    rowHasContent = true;
                    break;
                case ',':
                    row.Add(cell.ToString());
                    cell.Length = 0;
                    // A bare comma makes the line count, so a line of only commas still yields
                    // empty cells. For example, a,b, gives three cells: a, b and an empty one.
                    rowHasContent = true;
                    break;
                case '\r':
                case '\n':
                    // A \r\n pair ends one row, not two, and a lone \r also ends a row.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    EndRow(rows, row, cell, rowHasContent);
                    rowHasContent = false;
                    break;
                default:
                    cell.Append(c);
                    rowHasContent = true;
                    break;
            }
        }
        // Flushes the last row when the text does not end with a line break. An unclosed quote
        // leaves everything after it in this last cell.
        EndRow(rows, row, cell, rowHasContent);
        return rows;
    }

    private static void EndRow(List<string[]> rows, List<string> row, StringBuilder cell, bool hasContent)
    {
        // Blank lines reach here with hasContent false and add no row, but the buffers are still
        // cleared.
        if (hasContent)
        {
            row.Add(cell.ToString());
            rows.Add(row.ToArray());
        }
        row.Clear();
        cell.Length = 0;
    }
}
