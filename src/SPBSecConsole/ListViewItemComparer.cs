/*
 * Orders ListViewItems by the text of one column, for sorting a ListView.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SPBSecConsole
{
    internal class ListViewItemComparer : IComparer
    {
        /// <summary>
        /// Sub-item index to compare; the parameterless constructor uses 0.
        /// </summary>
        private int col;

        public ListViewItemComparer()
        {
            this.col = 0;
        }

        public ListViewItemComparer(int column)
        {
            this.col = column;
        }

        public int Compare(object x, object y)
        {
            // Culture-sensitive, case-sensitive comparison; a non-ListViewItem argument or a
            // missing column throws.
            return String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
        }
    }
}
