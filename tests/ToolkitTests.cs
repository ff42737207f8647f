/*
 * Tests the DrareNo toolkit classes: the CRC64 checksum, S19 record building and parsing,
 * ByteBuffer, Set, FairMutex, named RWLock handles, Ribbon layout, Synchronizer checkpoints, and
 * the file, tree and registry helpers. The threading tests share three helpers. Start runs an
 * action on a background thread. Join fails the test if a thread has not ended within ten seconds.
 * WaitFor polls a condition every 10 ms for up to about five seconds. Named locks and
 * synchronizers get GUID-based names, so no two runs share them. The file and registry tests
 * remove what they create in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DrareNo;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ToolkitTests
    {
        /// <summary>
        /// Background threads keep a hung thread from holding the test process open after the run.
        /// </summary>
        static Thread Start(Action a) { var t = new Thread(() => a()) { IsBackground = true }; t.Start(); return t; }
        static void Join(Thread t) => Assert.True(t.Join(10000), "thread hung");
        /// <summary>
        /// The final Assert evaluates cond again, so a condition that becomes true during the last
        /// sleep still passes.
        /// </summary>
        static void WaitFor(Func<bool> cond) { for (int i = 0; i < 500 && !cond(); i++) Thread.Sleep(10); Assert.True(cond()); }

        // Bit-by-bit CRC with the ECMA-182 polynomial, independent of the class's table.
        static ulong Crc64Bitwise(byte[] data)
        {
            // The register starts at all ones, and the result is complemented at the end. These
            // are the init and xorout of CRC-64/WE.
            ulong c = ulong.MaxValue;
            foreach (byte b in data)
            {
                // The CRC works MSB-first: each byte is XORed into the top 8 bits of the register.
                c ^= (ulong)b << 56;
                // For each bit, the register shifts left, and the polynomial is XORed in when the
                // bit shifted out was set.
                for (int i = 0; i < 8; i++) c = (c >> 63) != 0 ? (c << 1) ^ 0x42F0E1EBA9EA3693UL : c << 1;
            }
            return ~c;
        }

        [Fact]
        public void Crc64GivesTheCrc64WeCheckValueWhateverTheFeedSplit()
        {
            var crc = new CRC64();
            crc.Feed(Encoding.ASCII.GetBytes("123456789"));
            // CRC-64/WE (poly 42F0E1EBA9EA3693, init and xorout all ones): check value 62EC59E3F1A4F00A
            Assert.Equal(0x62EC59E3F1A4F00AUL, crc.Obtain());
            // GetBytes gives the same value as Obtain, in big-endian byte order.
            Assert.Equal(new byte[] { 0x62, 0xEC, 0x59, 0xE3, 0xF1, 0xA4, 0xF0, 0x0A }, crc.GetBytes());

            var data = new byte[1000];
            // A fixed seed makes the 1000 bytes the same on every run.
            new Random(1).NextBytes(data);
            // Without Reset, the state left by the "123456789" feed would carry into this
            // checksum.
            crc.Reset();
            crc.Feed(data);
            ulong whole = crc.Obtain();
            Assert.Equal(Crc64Bitwise(data), whole);
            crc.Reset();
            // The three feeds cover 0..6 (7 bytes), 7..176 (170 bytes) and, through the
            // offset-only overload, 177..999 (823 bytes). Together they match the single 1000-byte
            // feed.
            crc.Feed(data, 0, 7);
            crc.Feed(data, 7, 170);
            crc.Feed(data, 177);
            Assert.Equal(whole, crc.Obtain());
        }

        [Fact]
        public void S19RecordsAreBuiltAndParsedRecordByRecord()
        {
            // The file holds an S0 header, two S1 data records and an S9 terminator.
            string[] file =
            {
                "S00F000068656C6C6F202020202000003C",
                "S11F00007C0802A6900100049421FFF07C6C1B787C8C23783C6000003863000026",
                "S111003848656C6C6F20776F726C642E0A0042",
                "S9030000FC",
            };
            // S19Record builds the whole line from the type, address and data, including the count
            // and checksum.
            Assert.Equal(file[2], S19Toolkit.S19Record(1, 0x38, Encoding.ASCII.GetBytes("Hello world.\n\0")));
            // The count 03 covers the two address bytes and the checksum, and FC is the ones'
            // complement of 03.
            Assert.Equal(file[3], S19Toolkit.S19Record(9, 0, new byte[0]));

            var calls = new List<string>();
            var progress = new List<float>();
            S19Toolkit.S19Processor proc = (u, type, addr, data) =>
            {
                // Each callback is logged as user:type:address in four hex digits:data, with "-"
                // when data is null.
                calls.Add(u + ":" + type + ":" + addr.ToString("X4") + ":" + (data == null ? "-" : Toolkit.ToHexaString(data)));
                return true;
            };
            Assert.True(S19Toolkit.WriteS19("me", file, proc, (s, p) => progress.Add(p)));
            // Only three calls come from four lines: the S0 header reaches the callback with null
            // data, and the S9 record does not reach it at all.
            Assert.Equal(new[]
            {
                "me:0:0000:-",
                "me:1:0000:7C0802A6900100049421FFF07C6C1B787C8C23783C60000038630000",
                "me:1:0038:48656C6C6F20776F726C642E0A00",
            }, calls);
            // Progress values are fractions of the four lines: 2/4, 3/4 and 4/4, with no report
            // for the first line.
            Assert.Equal(new[] { 0.5f, 0.75f, 1f }, progress);

            // An S2 record rejects the file after earlier records went through; a false callback stops.
            calls.Clear();
            // A null user object and a null progress callback are accepted. The S2 line makes
            // WriteS19 return false.
            Assert.False(S19Toolkit.WriteS19(null, new[] { file[2], "S2080000000102FF00", file[2] }, proc, null));
            // Only the S1 record before the S2 line reached the callback.
            Assert.Single(calls);
            int seen = 0;
            // The callback returns true on the first call and false on the second, which stops
            // WriteS19. That is why exactly two calls happen.
            Assert.False(S19Toolkit.WriteS19(null, file, (u, t, a, d) => ++seen < 2, null));
            Assert.Equal(2, seen);
        }

        [Fact]
        public void ByteBufferPopsStackedThenPushedArraysAndWaitsForData()
        {
            // A short PopTimeout makes Pop on an empty buffer return null quickly instead of
            // blocking.
            var buf = new ByteBuffer { PopTimeout = 50 };
            byte[] a = { 1 }, b = { 2, 3 }, c = { 4 };
            buf.Push(a);
            buf.Push(b);
            // Stack puts an array at the front, while Push appends at the back.
            buf.Stack(c);
            // Assert.Same shows that Pop returns the pushed array instance itself.
            Assert.Same(c, buf.Pop());
            Assert.Same(a, buf.Pop());
            Assert.Same(b, buf.Pop());
            Assert.Null(buf.Pop());
            buf.Push(a);
            // Clear drops the pending array, so the next Pop times out and returns null.
            buf.Clear();
            Assert.Null(buf.Pop());

            // With an infinite timeout, Pop blocks until the producer pushes, about 100 ms later.
            buf.PopTimeout = Timeout.Infinite;
            var producer = Start(() => { Thread.Sleep(100); buf.Push(b); });
            Assert.Same(b, buf.Pop());
            Join(producer);
        }

        [Fact]
        public void SetKeepsFirstOccurrencesOnly()
        {
            var s = new Set<string> { "a" };
            s.Add("a");
            s.AddRange(new[] { "b", "a", "c", "b" });
            // Duplicates are ignored and the order of first insertion is kept.
            Assert.Equal(new[] { "a", "b", "c" }, s);
        }

        [Fact]
        public void FairMutexIsReentrantExclusiveAndServesWaitersInArrivalOrder()
        {
            var m = new FairMutex();
            Assert.True(m.WaitOne(0));
            // The owner acquires the mutex twice, so it must release twice before anyone else can
            // enter.
            Assert.True(m.WaitOne(0));
            bool got = true;
            // Another thread times out, and its ReleaseMutex (not the owner) is ignored.
            Join(Start(() => { got = m.WaitOne(100); m.ReleaseMutex(); }));
            Assert.False(got);
            // One release leaves the second acquisition held.
            m.ReleaseMutex();
            Join(Start(() => got = m.WaitOne(100)));
            Assert.False(got); // still held once

            var order = new List<int>();
            int inside = 0, maxInside = 0;
            var waiters = new List<Thread>();
            for (int i = 1; i <= 3; i++)
            {
                int id = i;
                waiters.Add(Start(() =>
                {
                    m.WaitOne();
                    // maxInside records the largest number of threads inside the section at the
                    // same time. 1 means the section stayed exclusive.
                    maxInside = Math.Max(maxInside, Interlocked.Increment(ref inside));
                    lock (order) order.Add(id);
                    Thread.Sleep(30);
                    Interlocked.Decrement(ref inside);
                    m.ReleaseMutex();
                }));
                // Starting the waiters 100 ms apart fixes their arrival order as 1, 2, 3.
                Thread.Sleep(100);
            }
            // The owner still holds the mutex, so no waiter has entered yet.
            Assert.Empty(order);
            m.ReleaseMutex();
            waiters.ForEach(Join);
            Assert.Equal(new[] { 1, 2, 3 }, order);
            Assert.Equal(1, maxInside);
            // When the waiters are done the mutex is free, and the main thread takes it again. It
            // keeps the mutex for the next part.
            Assert.True(m.WaitOne(0));

            // A waiter aborted while the owner is inside hands nothing on.
            Thread aborted = Start(() => m.WaitOne());
            Thread.Sleep(100);
            got = true;
            // This waiter queues behind the one about to be aborted, while the main thread still
            // holds the mutex.
            Thread next = Start(() => got = m.WaitOne(500));
            Thread.Sleep(100);
            aborted.Abort();
            Join(aborted);
            Join(next);
            // After the abort, next still times out, because the owner never released.
            Assert.False(got);

            // A waiter timing out as the owner releases neither deadlocks nor keeps the section.
            for (int i = 0; i < 200; i++)
            {
                var f = new FairMutex();
                // The spin ranges from 0 to 39000 iterations across rounds. This moves the release
                // around the waiter's 5 ms timeout.
                int spin = i % 40 * 1000;
                Thread w = null;
                Join(Start(() =>
                {
                    f.WaitOne();
                    // The waiter releases only if it acquired the mutex.
                    w = Start(() => { if (f.WaitOne(5)) f.ReleaseMutex(); });
                    Thread.Sleep(5);
                    Thread.SpinWait(spin);
                    f.ReleaseMutex();
                }));
                Join(w);
                // A new thread must get the mutex at once, which shows nobody still holds it.
                Join(Start(() => got = f.WaitOne(0)));
                Assert.True(got);
            }
        }

        [Fact]
        public void RWLockLetsReadersShareAndKeepsTheWriterAlone()
        {
            // GetLock handles made with the same name share one lock. The GUID keeps the name
            // unique.
            string name = "tests-" + Guid.NewGuid();
            RWLock r1 = RWLock.GetLock(name), r2 = RWLock.GetLock(name), w = RWLock.GetLock(name);
            r1.Enter();
            // A second reader enters while the first is still inside: readers share.
            r2.Enter(100);
            // Assert.Throws matches the exact type, so asking a reader handle that is inside for
            // the write lock throws a plain Exception.
            Assert.Throws<Exception>(() => r1.Lock(0));
            // The writer cannot lock while readers are inside.
            Assert.Throws<TimeoutException>(() => w.Lock(100));

            bool writing = false, done = false;
            var writer = Start(() => { w.Lock(); writing = true; Thread.Sleep(300); writing = false; w.Leave(); done = true; });
            // LockPending becomes true once the writer thread is waiting for the lock.
            WaitFor(() => w.LockPending);
            r1.Leave();
            Thread.Sleep(100);
            // One reader is still inside, so the writer has not started.
            Assert.False(writing || done);
            r2.Leave();
            WaitFor(() => writing);
            var r3 = RWLock.GetLock(name);
            Assert.Throws<TimeoutException>(() => r3.Enter(50)); // no reader beside the writer
            r3.Enter(); // blocks until the writer leaves
            Assert.False(writing);
            r3.Leave();
            Join(writer);
        }

        [Fact]
        public void RibbonLaysItsButtonsOutWithoutTheGapOfARemovedOne()
        {
            var ribbon = new Ribbon();
            Button one = new Button { Text = "one" }, two = new Button { Text = "two" };
            ribbon.Add(one);
            ribbon.Add(two);
            ribbon.Remove(one);
            // After one is removed, the remaining button sits at its left margin. The owner is
            // exactly as wide as the button plus its horizontal margins.
            Assert.Equal((two.Margin.Left, two.Width + two.Margin.Horizontal), (two.Left, ribbon.GetControls().Owner.Width));
        }

        [Fact]
        public void SynchronizerHoldsACheckpointUntilEveryRegisteredThreadReachesIt()
        {
            string id = "tests-" + Guid.NewGuid();
            var sync = Synchronizer.GetSynchronizer(id);
            Assert.Same(sync, Synchronizer.GetSynchronizer(id));
            // Calling CheckPoint without Register throws SynchronizerException.
            Assert.Throws<Synchronizer.SynchronizerException>(() => sync.CheckPoint(1));

            var log = new List<string>();
            var last = new bool[2];
            Func<int, Thread> job = i => Start(() =>
            {
                sync.Register(1);
                // Thread 1 arrives 300 ms late, so thread 0 must wait at the checkpoint.
                if (i == 1) Thread.Sleep(300);
                lock (log) log.Add("arrive" + i);
                // Each thread stores what CheckPoint returned, and exactly one of them gets true.
                last[i] = sync.CheckPoint(1);
                lock (log) log.Add("leave" + i);
                sync.AssemblyPoint(1);
                sync.Unregister();
            });
            Thread t0 = job(0), t1 = job(1);
            // Once a thread has logged, the session is running.
            WaitFor(() => { lock (log) return log.Count > 0; });
            // The session is in progress: late subscribers are refused.
            Assert.Throws<Synchronizer.SynchronizerException>(() => sync.Register(0));
            Join(t0);
            Join(t1);
            // Both arrivals are logged before any leave, so the checkpoint held thread 0 until
            // thread 1 came.
            Assert.Equal(new[] { "arrive0", "arrive1" }, log.Take(2).OrderBy(s => s));
            Assert.Equal(1, last.Count(b => b));
            // Once everybody unregistered, a new session can start.
            sync.Register(0);
            sync.Unregister();
        }

        [Fact]
        public void FilesToolkitHashesFindsLocatesCopiesAndDeletesFiles()
        {
            string root = Path.Combine(Path.GetTempPath(), "tk-" + Guid.NewGuid()), sub = Path.Combine(root, "sub");
            Directory.CreateDirectory(sub);
            string a = Path.Combine(root, "a.txt"), fw = Path.Combine(root, "fw_1_20_3.s19");
            File.WriteAllText(a, "abc");
            // The upper-case extension checks that the extension and pattern filters do not match
            // it.
            File.WriteAllText(Path.Combine(root, "b.TXT"), "");
            File.WriteAllText(fw, "");
            File.WriteAllText(Path.Combine(sub, "c.txt"), "");
            string tmpName = "tk-" + Guid.NewGuid() + ".bin", tmp = Path.Combine(Path.GetTempPath(), tmpName);
            try
            {
                // This is the standard MD5 of "abc", as lower-case hex.
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FilesToolkit.GetMD5Hash(a));

                var found = new List<string>();
                // The non-recursive search skips sub, and the ".txt" filter does not match b.TXT.
                FilesToolkit.FindFiles(root, false, new[] { ".txt" }, (b, c, f) => found.Add(Path.GetFileName(f)), null);
                Assert.Equal(new[] { "a.txt" }, found);
                found.Clear();
                // A recursive search also enters sub. The sort makes the order-free comparison
                // possible.
                FilesToolkit.FindFiles(root, true, new[] { ".txt", ".s19" }, (b, c, f) => found.Add(Path.GetFileName(f)), null);
                Assert.Equal(new[] { "a.txt", "c.txt", "fw_1_20_3.s19" }, found.OrderBy(f => f));

                // The three regex groups are joined with dots into the dictionary key "1.20.3",
                // which maps to the file path.
                var fws = FilesToolkit.LocateFirmwareFiles(root, @"fw_(\d+)_(\d+)_(\d+)\.s19$");
                Assert.Single(fws);
                Assert.Equal(fw, fws["1.20.3"]);

                string dst = Path.Combine(root, "dst"), copy = Path.Combine(dst, "a.txt");
                // The first call creates dst and copies the file. The later calls leave the
                // changed copy alone and ignore a missing source.
                FilesToolkit.CopyIfNotExists(root, dst, "a.txt");
                File.WriteAllText(copy, "changed");
                FilesToolkit.CopyIfNotExists(root, dst, "a.txt");
                FilesToolkit.CopyIfNotExists(root, dst, "missing.txt");
                Assert.Equal("changed", File.ReadAllText(copy));
                Assert.False(File.Exists(Path.Combine(dst, "missing.txt")));

                // The older, longer file must be replaced completely, not just overwritten at the
                // start.
                File.WriteAllText(tmp, "longer old content");
                Assert.Equal(tmp, FilesToolkit.CopyToTempFile(new MemoryStream(new byte[] { 7, 8 }), tmpName));
                Assert.Equal(new byte[] { 7, 8 }, File.ReadAllBytes(tmp));

                // The recursive regex delete removes a.txt and sub/c.txt but keeps b.TXT, so the
                // match is case-sensitive.
                FilesToolkit.DeleteFiles(root, @"\.txt$", true);
                Assert.Equal(new[] { "b.TXT", "fw_1_20_3.s19" },
                    Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            }
            finally { Directory.Delete(root, true); File.Delete(tmp); }
        }

        /// <summary>
        /// A TreeNode subclass lets the tests tell type searches apart.
        /// </summary>
        class TypedNode : TreeNode { public TypedNode(string text) : base(text) { } }

        [Fact]
        public void TreesToolkitSearchesDepthFirstAndExpandsAncestors()
        {
            using (var tv = new TreeView())
            {
                TreeNode root = tv.Nodes.Add("root", "Root"), a = root.Nodes.Add("a", "Same");
                var leaf = new TypedNode("Same") { Name = "leaf" };
                a.Nodes.Add(leaf);
                TreeNode b = root.Nodes.Add("b", "B");

                Assert.Same(leaf, TreesToolkit.FindTreeNodeByText(tv, "Same", true)); // descendant first
                Assert.Same(a, TreesToolkit.FindTreeNodeByText(root, "Same", false));
                // Non-recursive from the TreeView checks only the top-level node, whose text is
                // "Root".
                Assert.Null(TreesToolkit.FindTreeNodeByText(tv, "Same", false));
                Assert.Same(leaf, TreesToolkit.FindTreeNodeByName(tv, "leaf", true));
                Assert.Null(TreesToolkit.FindTreeNodeByName(root, "leaf", false));

                // The arguments are the node first, then the candidate ancestor.
                Assert.True(TreesToolkit.TreeNodeIsAncestorOf(leaf, root));
                Assert.False(TreesToolkit.TreeNodeIsAncestorOf(root, leaf));
                Assert.True(TreesToolkit.IsOrHasChildOfType(root, typeof(TypedNode)));
                Assert.False(TreesToolkit.HasChildOfType(b, typeof(TypedNode)));
                // FindChildren returns every descendant in depth-first pre-order, without the
                // start node.
                Assert.Equal(new[] { a, leaf, b }, TreesToolkit.FindChildren(root));
                // Searching for TreeNode leaves out the TypedNode leaf, so the match is on the
                // exact type. The start node is included.
                Assert.Equal(new[] { root, a, b }, TreesToolkit.FindTreeNodesOfType(root, typeof(TreeNode)));

                // With false, the ancestors are expanded but nothing is selected.
                TreesToolkit.ReverseExpand(leaf, false);
                Assert.True(root.IsExpanded && a.IsExpanded);
                Assert.Null(tv.SelectedNode);
                TreesToolkit.ReverseExpand(b, true);
                Assert.Same(b, tv.SelectedNode);
            }
        }

        [Fact]
        public void RegistryToolkitWritesReadsAndRemovesUnderItsBaseKey()
        {
            const string testKey = @"Software\DrareNo\Tests";
            string saved = RegistryToolkit.BaseKey;
            // BaseKey is global state, so it is swapped here and restored in finally.
            RegistryToolkit.BaseKey = testKey;
            try
            {
                RegistryToolkit.WriteValue("k", "v1");
                RegistryToolkit.WriteValue("k", "v2");
                Assert.Equal("v2", RegistryToolkit.ReadValue("k"));
                // The value is stored directly under BaseKey in HKEY_CURRENT_USER.
                using (var key = Registry.CurrentUser.OpenSubKey(testKey))
                    Assert.Equal("v2", key.GetValue("k"));
                RegistryToolkit.RemoveValue("k");
                Assert.Null(RegistryToolkit.ReadValue("k"));
                RegistryToolkit.RemoveValue("k"); // a missing value is ignored
            }
            finally
            {
                // With false, deleting the key does not throw if it is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(testKey, false);
                RegistryToolkit.BaseKey = saved;
            }
        }
    }
}
