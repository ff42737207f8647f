/*
 * Holds a report as levels of column headers plus a list of data rows, and tells registered
 * listeners whenever either one changes. Columns go in through AddColumn: top-level columns sit on
 * level 0, and each child sits one level below its parent. Rows are ReportGroups created by the
 * table, which subscribes to each new row so that cell changes reach the table's own handlers. The
 * search methods match rows by the Title text of their cells or by the row's Tag. GetColumnHeaders
 * flattens the header levels into a grid in which each header sits above the column of its first
 * child.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace DrareNo.SETLINE2
{
    /**********************************************************************
     *  class ReportTable
     *  
     *  This is the main work horse of the universal report tool class.
     *  It allows creating multi dimensional dynamic reports
     *     to have multi dimensional column patterns
     *  
     *  A table consists of a set of column headers (totally flexible number of hierarchical columns)
     *  and rows of cell values.
     * 
     *  Columns are grouped to create a category header
     *  
     * 
     **********************************************************************/
    public class ReportTable : ReportValue
    {
        /// <summary>
        /// Header levels: index 0 holds top-level columns, and each later index holds the children
        /// of values on the level above it. Nicknames are unique within one level.
        /// </summary>
        private readonly List<ReportGroup> reportColumns;
        /// <summary>
        /// Data rows in display order; each value's Nickname names its column and its Title carries
        /// the cell text.
        /// </summary>
        private readonly List<ReportGroup> reportRows;
        /// <summary>
        /// Listeners called on every structural or cell change; AddReportTableEventHandler keeps
        /// them free of duplicates.
        /// </summary>
        private readonly List<ReportTableEventHandler> eventHandlers;
        public delegate void ReportTableEventHandler(ReportTable source);

        /// <summary>
        /// Starts with no columns, no rows and no listeners; the nickname is passed to the
        /// ReportValue base.
        /// </summary>
        internal protected ReportTable(string nickname, string title)
            : base(nickname)
        {
            this.Title = title;
            reportColumns = new List<ReportGroup>();
            reportRows = new List<ReportGroup>();
            eventHandlers = new List<ReportTableEventHandler>();
        }
        /// <summary>
        /// Is Empty indicates if there are no report rows.
        /// </summary>
        public bool IsEmpty
        {
            get { return (reportRows.Count == 0) ? true : false; }

        }
        /// <summary>
        /// Rebuilds this table's columns and rows from the source's columns and rows, firing an
        /// event for each column and row added. Listeners registered on the source are not carried
        /// over.
        /// </summary>
        public void CloneTable(ReportTable source)
        {
            reportColumns.Clear();
            reportRows.Clear();
            // Levels are visited from the top down, so each parent already exists when AddColumn
            // looks it up for a child.
            foreach (ReportGroup group in source.reportColumns)
                foreach (ReportValue value in group.Values)
                    if (value.Parent == null)
                        this.AddColumn(value.Nickname, value.Title);
                    else
                        this.AddColumn(value.Parent.Nickname, value.Nickname, value.Title);
            // Each copied cell is written by nickname into a fresh row, so the copy has its own
            // ReportGroup objects.
            foreach (ReportGroup row in source.reportRows)
            {
                ReportGroup newRow = this.CreateRow();
                foreach (ReportValue value in row.Values)
                    newRow.SetValue(value.Nickname, value.Title);
            }
        }

        /// <summary>
        /// CreateRow method creates a new ReportGroup and adds it to the 
        /// list of ReportRows.
        /// </summary>
        /// <returns></returns>
        public ReportGroup CreateRow()
        {
            // The row's constructor argument is the row count before adding, so the first row gets
            // 0.
            ReportGroup row = new ReportGroup(reportRows.Count);
            reportRows.Add(row);
            // Subscribing here lets a cell change inside the row reach the table's listeners
            // through ReportGroupEventOccured.
            row.AddReportGroupEventHandler(new ReportGroup.ReportGroupEventHandler(ReportGroupEventOccured));
            FireReportTableEvent();
            return row;
        }
        /// <summary>
        /// Puts a new row directly after an existing one. A row that is not in this table raises
        /// IndexOutOfRangeException, and nothing is added.
        /// </summary>
        public ReportGroup InsertRowAfter(ReportGroup insertAfter)
        {
            int index = reportRows.IndexOf(insertAfter);
            if (index == -1)
            {
                throw new IndexOutOfRangeException("row not found");
            }
            // As in CreateRow, this passes the current row count, not the insert position.
            ReportGroup row = new ReportGroup(reportRows.Count);
            reportRows.Insert(index + 1, row);
            row.AddReportGroupEventHandler(new ReportGroup.ReportGroupEventHandler(ReportGroupEventOccured));
            FireReportTableEvent();
            return row;
        }
        public void DeleteRow(ReportGroup row)
        {
            if (row != null)
            {
                reportRows.Remove(row);
                // A new delegate built from the same method and target compares equal to the one
                // registered in CreateRow, so it can be used to unsubscribe.
                row.RemoveReportGroupEventHandler(new ReportGroup.ReportGroupEventHandler(ReportGroupEventOccured));
                // The event fires even when the row was not in the list.
                FireReportTableEvent();
            }
        }
        /// <summary>
        /// FindRowByContent iterates over the rows and checks the content of
        /// every value to a specified regex pattern (currently) to find the 
        /// desired row.
        /// </summary>
        /// <param name="regexPattern"></param>
        /// <returns></returns>
        public ReportGroup FindRowByContent(string regexPattern)
        {
            // Returns the first row in which any cell's Title matches. It returns null when no row
            // matches, including when the table has no rows.
            Regex regex = new Regex(regexPattern);
            foreach (ReportGroup row in reportRows)
                foreach (ReportValue value in row.Values)
                    if (regex.IsMatch(value.Title))
                        return row;
            return null;
        }
        /// <summary>
        /// FindRowsByContent is an extension of FindRowByContent, allowing
        /// mutiple similar rows to be found.
        /// </summary>
        /// <param name="regexPatterns"></param>
        /// <returns></returns>
        public ReportGroup[] FindRowsByContent(params string[] regexPatterns)
        {
            return FindRowsByContent(true, regexPatterns);
        }
        /// <summary>
        /// Compares pattern i with cell i, either as a regex or by exact culture-aware comparison.
        /// A null pattern is a wildcard, and patterns or cells beyond the shorter of the two lists
        /// are ignored.
        /// </summary>
        public ReportGroup[] FindRowsByContent(bool useRegex, params string[] patterns)
        {
            List<ReportGroup> foundrows = new List<ReportGroup>();
            foreach (ReportGroup row in reportRows)
            {
                bool matchesAll = true;
                bool matches = false;
                // Example: patterns {null, "^A"} against cells {"x", "Apple"}: position 0 is
                // skipped, position 1 matches, and the row is kept.
                int len = Math.Min(patterns.Length, row.Values.Count);
                for (int i = 0; i < len; i++)
                {
                    string pattern = patterns[i];
                    ReportValue value = row.Values[i];
                    if (pattern != null)
                    {
                        bool ok;
                        if (useRegex)
                            ok = Regex.IsMatch(value.Title, pattern);
                        else
                            ok = string.Compare(value.Title, pattern) == 0;

                        matchesAll &= ok;
                        matches |= ok;
                    }
                }
                // A row is kept only if at least one non-null pattern was compared and every
                // comparison succeeded. If all patterns are null, or the row has no cells, the row
                // is never kept.
                if (matches && matchesAll)
                    foundrows.Add(row);
            }
            // Returns null rather than an empty array when nothing matched.
            if (foundrows.Count == 0)
                return null;
            return foundrows.ToArray();
        }

        /// <summary>
        /// FindRowByTag looks for a row with the specified tag assigned.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public ReportGroup FindRowByTag(object tag)
        {
            foreach (ReportGroup row in reportRows)
            {
                // The first row whose Tag equals the argument wins. The call is made on the tag
                // argument, so it must not be null.
                if (tag.Equals(row.Tag))
                {
                    return row;
                }
            }
            return null;
        }
        /// <summary>
        /// Forwards every row-level change as a table change.
        /// </summary>
        void ReportGroupEventOccured(ReportGroup source)
        {
            FireReportTableEvent();
        }
        public void AddReportTableEventHandler(ReportTableEventHandler rteh)
        {
            if (!this.eventHandlers.Contains(rteh))
            {
                this.eventHandlers.Add(rteh);
            }
        }
        public void RemoveReportTableEventHandler(ReportTableEventHandler rteh)
        {
            if (eventHandlers.Contains(rteh))
            {
                eventHandlers.Remove(rteh);
            }
        }
        /// <summary>
        /// Handlers run in the order they were registered. They must not add or remove handlers
        /// while running, because the list is being enumerated.
        /// </summary>
        private void FireReportTableEvent()
        {
            foreach (ReportTableEventHandler eventhandler in this.eventHandlers)
                eventhandler(this);
        }

        /// <summary>
        /// Returns the first header level that contains the nickname, or null if no level does.
        /// </summary>
        private ReportGroup FindParent(string nickname, List<ReportGroup> list)
        {
            foreach (ReportGroup rrow in list)
            {
                ReportValue rvalue = rrow.FindValueByNickname(nickname);
                if (rvalue != null)
                    return rrow;
            }
            return null;
        }

        /// <summary>
        /// AddColumnHeader is used by AddColumn to prepare the data structure
        /// correctly.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="parent"></param>
        /// <param name="nickname"></param>
        /// <param name="title"></param>
        private void AddColumnHeader(int index, ReportValue parent, string nickname, string title)
        {
            // Appends empty levels until the target level exists, so the first child column
            // creates level 1.
            while (reportColumns.Count <= index)
            {
                reportColumns.Add(new ReportGroup());
            }
            ReportGroup rrow = reportColumns[index];
            ReportValue rvalue = rrow.FindValueByNickname(nickname);
            if (rvalue != null)
            {
                // An existing nickname on this level may only be re-added under the same parent
                // object; in that case only its title is updated.
                if (rvalue.Parent != parent)
                    throw new Exception("mismatch");
                rvalue.Title = title;
            }
            else
            {
                rvalue = new ReportValue(parent, nickname, title);
                rrow.AddValue(rvalue);
            }
            FireReportTableEvent();
        }

        public bool HasColumn(string nickname)
        {
            foreach (ReportGroup rg in reportColumns)
                if (rg.FindValueByNickname(nickname) != null)
                    return true;
            return false;
        }

        /// <summary>
        /// Adds or retitles a top-level column on level 0.
        /// </summary>
        public void AddColumn(string nickname, string title)
        {
            AddColumnHeader(0, null, nickname, title);
        }

        /// <summary>
        /// Adds a child one level below its parent. An unknown parent nickname raises
        /// ArgumentException with that nickname as the message.
        /// </summary>
        public void AddColumn(string parentNickname, string nickname, string title)
        {
            ReportGroup rrow = FindParent(parentNickname, reportColumns);
            if (rrow == null)
                throw new ArgumentException(parentNickname);
            ReportValue parent = rrow.FindValueByNickname(parentNickname);
            int index = reportColumns.IndexOf(rrow);
            int lineIndex = index + 1;
            AddColumnHeader(lineIndex, parent, nickname, title);
        }

        /// <summary>
        /// GetTotalSpan counts the leaf columns below the top level columns
        /// and returns it to the caller.
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        private int GetTotalSpan(List<ReportGroup> groups)
        {
            // Counts leaf columns. Example: A has A1 and A2, A2 has A2a and A2b, and B has none. A
            // gives 1 + 2 = 3, B gives 1, for a total of 4.
            int res = 0;
            if (groups.Count > 0)
                foreach (ReportValue rv in groups[0].Values)
                {
                    string nickname = rv.Nickname;
                    int value = GetTotalSpan(groups, nickname);
                    // A column with no children still takes one column.
                    if (value == 0)
                        ++res;
                    else
                        res += value;

                }
            return res;
        }

        /// <summary>
        /// Searches all levels for values whose parent has this nickname, then recurses into each
        /// of them. A column with no children returns 0.
        /// </summary>
        private int GetTotalSpan(List<ReportGroup> groups, string nickname)
        {
            int res = 0;
            foreach (ReportGroup group in groups)
                foreach (ReportValue value in group.Values)
                    if (value.Parent != null)
                        if (value.Parent.Nickname == nickname)
                        {
                            int val = GetTotalSpan(groups, value.Nickname);
                            if (val == 0)
                                ++res;
                            else
                                res += val;
                        }
            return res;
        }
        
        public int MaxColumnCount
        {
            get
            {
                return GetTotalSpan(reportColumns);
            }
        }

        /// <summary>
        /// Builds a grid with one row per header level, all rows the same width, and null where no
        /// header starts. At least one column must exist, because the last level is indexed
        /// directly.
        /// </summary>
        public ReportValue[][] GetColumnHeaders()
        {
            int count = reportColumns.Count;

            List<List<ReportValue>> colHeaders = new List<List<ReportValue>>();
            for (int i = 0; i < count; i++)
            {
                colHeaders.Add(new List<ReportValue>());
                ReportGroup group = reportColumns[i];
                for (int j = 0; j < group.Values.Count; j++)
                    colHeaders[i].Add(group.Values[j]);
            }

            #region expand parents into their child group
            // Copies every childless header down one level. Because the loop works top-down, a
            // copy keeps moving until the bottom level lists every leaf column. Example: levels
            // [A,B] and [A1,A2] (children of A) become [A,B] and [A1,A2,B].
            for (int i = 0; i < count - 1; i++)
            {
                List<ReportValue> lparent = colHeaders[i];
                foreach (ReportValue parent in lparent)
                {
                    bool hasChild = false;
                    List<ReportValue> lchild = colHeaders[i + 1];
                    foreach (ReportValue child in lchild)
                    {
                        if (child.Parent == parent)
                        {
                            hasChild = true;
                            break;
                        }
                    }
                    if (!hasChild)
                        lchild.Add(parent);
                }
            }
            #endregion

            #region sort child columns along parent columns
            // Reorders each lower level so that children follow the order of their parents,
            // counting a copied-down parent as its own child. j is the next free slot. Example:
            // parents [A,B] and children [B1,A1,A2] become [A1,A2,B1].
            for (int i = 0; i < count - 1; i++)
            {
                List<ReportValue> lparent = colHeaders[i];
                List<ReportValue> lchild = colHeaders[i + 1];
                int j = 0;
                foreach (ReportValue parent in lparent)
                {
                    for (int ii = j; ii < lchild.Count; ii++)
                    {
                        ReportValue child = lchild[ii];
                        if (child.Parent == parent || child == parent)
                        {   // exchange child from ii to j 
                            if (j != ii)
                                if (j < lchild.Count)
                                {
                                    ReportValue h = lchild[ii];
                                    lchild.RemoveAt(ii);
                                    lchild.Insert(j, h);
                                }
                            ++j;
                        }
                    }
                }
            }
            #endregion

            #region calc max cols

            // Works bottom-up and pads each parent level with nulls until each parent sits at the
            // index of its first child. Padding a level before it is used as the child level for
            // the one above keeps the offsets cumulative.
            int maxCols = colHeaders[count - 1].Count;
            for (int i = count - 1; i > 0; i--)
            {
                List<ReportValue> lchild = colHeaders[i];
                List<ReportValue> lparent = colHeaders[i - 1];

                int j = 0;
                while (j < lparent.Count)
                {
                    ReportValue parent = lparent[j];
                    if (parent == null)
                    {
                        ++j;
                        continue;
                    }

                    // Nulls from earlier padding may be present in the child level, so they are
                    // skipped.
                    ReportValue child = null;
                    foreach (ReportValue c in lchild)
                    {
                        if (c != null && (c.Parent == parent || c == parent))
                        {
                            child = c;
                            break;
                        }
                    }
                    if (child != null)
                    {
                        int idx = lchild.IndexOf(child);
                        // Example: bottom level [A1,A2,B] and parent level [A,B]. B's first child
                        // is its own copy at index 2, so one null goes in before B, giving
                        // [A,null,B].
                        while (lparent.IndexOf(parent) < idx)
                        {
                            lparent.Insert(j, null);
                            ++j;
                        }
                    }
                    ++j;
                }
                // The widest level, padding included, sets the width of every row in the result.
                maxCols = Math.Max(maxCols, lparent.Count);
            }

            #endregion

            int countCols = colHeaders.Count;
            ReportValue[][] result = new ReportValue[countCols][];
            // Each header is written only where it first appears, scanning levels from the top. In
            // the example, B shows on level 0 and its copy on level 1 stays null, giving
            // [[A,null,B],[A1,A2,null]].
            Set<ReportValue> added = new Set<ReportValue>();
            // populate header to result
            for (int i = 0; i < countCols; i++)
            {
                result[i] = new ReportValue[maxCols];
                int h = Math.Min(maxCols, colHeaders[i].Count);
                for (int j = 0; j < h; j++)
                {
                    ReportValue rv = colHeaders[i][j];
                    if (!added.Contains(rv))
                    {
                        result[i][j] = rv;
                        added.Add(rv);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the live list. Rows added or removed through it are not subscribed or
        /// unsubscribed, and fire no event.
        /// </summary>
        public List<ReportGroup> Rows
        {
            get { return reportRows; }
        }

        /// <summary>
        /// Removes rows only: column headers stay, no event fires, and the removed rows keep their
        /// subscription to this table.
        /// </summary>
        public void Clear()
        {
            reportRows.Clear();
        }
    }

}
