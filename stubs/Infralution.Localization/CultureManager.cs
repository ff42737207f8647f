// Stand-in for Infralution.Localization's CultureManager, which no package registry here serves:
// only the members this project calls. Setting ApplicationUICulture sets the calling thread's UI
// culture, then raises UICultureChanged on every CultureManager alive, also when the culture is
// unchanged. The forms themselves fill their texts in that event.

using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Infralution.Localization
{
    public class CultureManager : Component
    {
        public delegate void CultureChangedHandler(CultureInfo newCulture);

        private static readonly List<CultureManager> managers = new List<CultureManager>();

        public event CultureChangedHandler UICultureChanged;

        public CultureManager(IContainer container)
        {
            container.Add(this);
            lock (managers)
                managers.Add(this);
        }

        /// <summary>
        /// The form or control whose texts follow the culture.
        /// </summary>
        public Control ManagedControl { get; set; }

        public static CultureInfo ApplicationUICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureManager[] all;
                lock (managers)
                    all = managers.ToArray();
                foreach (CultureManager manager in all)
                    if (manager.UICultureChanged != null)
                        manager.UICultureChanged(value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            lock (managers)
                managers.Remove(this);
            base.Dispose(disposing);
        }
    }
}
