/*
 * A non-focusable item that lays out other menu items in a grid. Every added row must have the
 * configured number of columns. A column's width grows to its widest item, and a row's height is
 * its tallest item. Draw places each cell at its column's start, centers it within the column when
 * asked, centers it vertically in its row, and draws it without focus. Widths are measured when a
 * row is added and not recomputed later.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Meerkat.Menus
{
    public class Table : MenuItem
    {
        /// <summary>
        /// Spacing is added after every column, including the last, so the width from GetSize ends
        /// with a trailing 30.
        /// </summary>
        const int ColumnSpacing = 30;

        List<MenuItem[]> m_rows;
        int m_nb_columns;
        int[] m_col_width;
        Alignment[] m_col_text_alignment;

        public Table(int nb_columns, Alignment[] col_text_alignment, Menu menu)
            : base("", menu)
        {
            m_nb_columns = nb_columns;
            m_col_text_alignment = col_text_alignment;
            m_col_width = new int[m_nb_columns];
            m_rows = new List<MenuItem[]>();
            m_focusable = false;
        }

        public override Vector2 GetSize()
        {
            int width = 0, height = 0;

            for (int i = 0; i < m_col_width.Length; i++)
            {
                // Two columns of 100 and 50 give 130 + 80 = 210.
                width += m_col_width[i] + ColumnSpacing;
            }

            foreach (MenuItem[] columns in m_rows)
            {
                height += GetMaxItemHeight(columns);
            }

            return new Vector2(width, height);
        }

        private int GetMaxItemHeight(MenuItem[] row)
        {
            int height = 0;
            float cur_height;

            foreach (MenuItem item in row)
            {
                cur_height = item.GetSize().Y;
                if (cur_height > height)
                {
                    // Heights are truncated to int here, so fractional item heights round down per
                    // row.
                    height = (int)cur_height;
                }
            }

            return height;
        }

        public void AddRow(params MenuItem[] columns)
        {
            // A row with the wrong number of cells is logged to the console and dropped.
            if (columns.Length != m_nb_columns)
            {
                Console.WriteLine(String.Format("Mauvais nb. colonnes : {0} != {1}", columns.Length, m_nb_columns));
                return;
            }

            for (int i = 0; i < columns.Length; i++)
            {
                int width = (int)columns[i].GetSize().X;
                // Column widths only ever grow, so removing nothing can shrink them later.
                if (width > m_col_width[i])
                {
                    m_col_width[i] = width;
                }
            }

            m_rows.Add(columns);
        }

        public override void Draw(SpriteBatch batch, Vector2 position, bool has_focus)
        {
            Vector2 cur_pos = new Vector2(position.X, position.Y);
            
            float row_y = position.Y;

            for (int i = 0; i < m_rows.Count; i++)
            {
                MenuItem[] row = m_rows[i];

                int cur_height = GetMaxItemHeight(row);

                // Draw each columns
                for (int j = 0; j < row.Length; j++)
                {
                    // Each cell's X is rebuilt from the row start by summing the earlier column
                    // widths and spacing.
                    cur_pos.X = position.X;

                    // Compute start of current column
                    for (int p = 0; p < j; p++)
                    {
                        cur_pos.X += m_col_width[p] + ColumnSpacing;
                    }

                    // Offset for column text alignment
                    if (m_col_text_alignment[j] == Alignment.Center)
                    {
                        // Only Center shifts the cell, e.g. a 60-wide item in a 100-wide column
                        // moves right by 20; other alignments start at the column edge.
                        cur_pos.X += (m_col_width[j] / 2) - (row[j].GetSize().X / 2);
                    }

                    // Centers the cell vertically within the row's tallest height.
                    cur_pos.Y = row_y + cur_height / 2 - row[j].GetSize().Y / 2;
                    row[j].Draw(batch, cur_pos, false);
                }

                // Compute next row y position
                row_y += cur_height;
            }
        }
    }
}
