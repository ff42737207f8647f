/*
 * One row of report values, keyed by nickname. The values live in a Hashtable for lookup, and the
 * nicknames are kept in a separate Set, whose order the Values property follows. SetValue trims
 * the nickname and the text, creates a missing value, updates its title and color, and then calls
 * every registered handler with this group. The event handlers, the Tag and the BackColor are held
 * per instance and are not copied anywhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrareNo;
using System.Drawing;


namespace DrareNo.SETLINE2
{
    public class ReportGroup
    {
        public delegate void ReportGroupEventHandler(ReportGroup source);

        private readonly int groupId;
        private readonly Hashtable valuesByNickname = new System.Collections.Hashtable();
        private readonly Set<string> orderedNicknames = new Set<string>();
        /// <summary>
        /// The handlers are kept in a List rather than an event, so that Contains can stop the same
        /// delegate from being registered twice.
        /// </summary>
        private readonly List<ReportGroupEventHandler> eventHandlers = new List<ReportGroupEventHandler>();
        private object tag = null;
        private System.Drawing.Color backColor = Color.Empty;

        /// <summary>
        /// Instantiates a new ReportGroup with a specified id.
        /// </summary>
        /// <param name="groupId"></param>
        internal ReportGroup(int groupId)
        {
            this.groupId = groupId;
        }

        internal ReportGroup()
        {
            // Groups created without an id get -1.
            this.groupId = -1;
        }

        /// <summary>
        /// Gets or sets an object that contains data about the control.  
        /// The default value is null.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public void AddReportGroupEventHandler(ReportGroupEventHandler rgeh)
        {
            // Delegate equality compares both the method and the target, so adding the same
            // handler of the same object a second time does nothing.
            if (!this.eventHandlers.Contains(rgeh))
            {
                this.eventHandlers.Add(rgeh);
            }
        }

        public void RemoveReportGroupEventHandler(ReportGroupEventHandler rgeh)
        {
            if (this.eventHandlers.Contains(rgeh))
            {
                this.eventHandlers.Remove(rgeh);
            }
        }

        private void FireReportGroupEvent()
        {
            // The list is enumerated directly, so a handler must not add or remove handlers while
            // it is being called, or List throws InvalidOperationException.
            foreach (ReportGroupEventHandler rgeh in eventHandlers)
            {
                rgeh(this);
            }
        }


        public string GetValue(String nickname)
        {
            // GetValue trims the nickname before the lookup, but FindValueByNickname does not. A
            // call such as FindValueByNickname(" x ") therefore misses a value stored as "x",
            // while GetValue(" x ") finds it. A null nickname throws here.
            var val = FindValueByNickname(nickname.Trim());
            return val == null ? null : val.Title;
        }

        /// <summary>
        /// search and find (or return null) the report value by nickname
        /// </summary>
        /// <param name="nickname"></param>
        /// <returns></returns>
        public ReportValue FindValueByNickname(String nickname)
        {
            // The Hashtable indexer returns null for a missing key, and the as cast also yields
            // null, so a miss never throws.
            return (valuesByNickname[nickname] as ReportValue);
        }

        public ReportValue FindValueByParent(ReportValue parent)
        {
            // Hashtable enumeration does not follow insertion order, so if several values share a
            // parent, which one is returned is not defined.
            foreach (var val in valuesByNickname.Values)
            {
                var repValue = (ReportValue)val;
                if (repValue.Parent == parent)
                {
                    return val as ReportValue;
                }
            }
            return null;
        }

        internal void AddValue(ReportValue value)
        {
            // Adding a nickname that is already present replaces the stored ReportValue under that
            // key.
            valuesByNickname[value.Nickname] = value;
            orderedNicknames.Add(value.Nickname);
        }

        public void SetValue(String nickname, String value)
        {
            SetValue(nickname, value, Color.Empty);
        }

        public void SetValue(String nickname, String value, Color backColor)
        {
            nickname = nickname.Trim();
            // A null text is stored as an empty string, so Title is never null for values set
            // through this method.
            if (value == null)
            {
                value = "";
            }
            else
            {
                value = value.Trim();
            }
            
            ReportValue reportValue = FindValueByNickname(nickname);
            if (reportValue == null)
            {
                reportValue = new ReportValue(nickname);
                AddValue(reportValue);
            }
            reportValue.Title = value;
            reportValue.BackColor = backColor;
            // The handlers run after every call, even when the title and color have not changed.
            FireReportGroupEvent();
        }

        public List<ReportValue> Values
        {
            get
            {
                List<ReportValue> values = new List<ReportValue>();

                foreach (string nickname in orderedNicknames)
                {
                    // The list is built anew on each call, so changing it does not change the
                    // group, but the ReportValue objects in it are the stored ones.
                    values.Add(valuesByNickname[nickname] as ReportValue);
                }

                return values;
            }
        }


        /// <summary>
        /// Gets or sets the background color for the Group element.
        /// </summary>
        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

    }
}
