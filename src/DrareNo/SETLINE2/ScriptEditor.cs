/*
 * Provides an editor activity that creates, loads, compiles and runs Visual Basic scripts against
 * a list of interactive devices. A file watcher and a one-shot one-second timer reload the script
 * text into the editor UI after the file is written to disk. Compile and run requests start a
 * single STA worker thread under a lock, and only when no worker is alive. That worker compiles
 * the file from disk with CodeDom, reports errors to the UI and console, then instantiates the
 * type implementing ScriptInterface and calls Initialize, Run and CleanUp in that order. A
 * background thread serves one live-feed client at a time, forwarding console messages as ASCII
 * lines, and the activity saves and restores its script and device names through XML.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Timers;

using DrareNo.SETLINE2.Devices;
using TOOLKIT = DrareNo;

namespace DrareNo.SETLINE2
{
    public class ScriptEditor : Activity
    {
        /// <summary>
        /// Raised on the worker thread, not the UI thread, at the start of both the compile-only
        /// and the run paths.
        /// </summary>
        public event ScriptEditorEventHandler ScriptStarted;
        /// <summary>
        /// Raised from the worker's finally block, so it follows every ScriptStarted, including
        /// after an exception or an abort.
        /// </summary>
        public event ScriptEditorEventHandler ScriptFinished;

        public const string ACTIVITY_NAME = "script_editor";

        private readonly ScriptEditorUI scriptEditorUI;
        /// <summary>
        /// Delays the reload after a watcher event, so the file is re-read one second after a
        /// change is seen rather than on each raw notification.
        /// </summary>
        private readonly System.Timers.Timer scriptFileChangedTimer;

        private string scriptFile;
        /// <summary>
        /// Devices the script can use; the console is always added by the constructor, and Add
        /// keeps each device in the list at most once.
        /// </summary>
        private readonly List<InteractiveObject> interactiveObjects;
        private readonly ScriptConsole console;
        /// <summary>
        /// The current compile or run worker, shared by both paths; it is read and replaced only
        /// under _lock_, so at most one worker is started at a time.
        /// </summary>
        private Thread _scriptThread_;

        /// <summary>
        /// Starts with no script file, so the editor is empty and the file watcher stays disabled
        /// until SetScriptFile gets a path.
        /// </summary>
        public ScriptEditor() : this(null)
        {
        }

        /// <summary>
        /// The UI and the watcher must exist before SetScriptFile runs, because it disables the
        /// watcher and then pushes the file's text and path into the UI.
        /// </summary>
        public ScriptEditor(string file)
        {
            interactiveObjects = new List<InteractiveObject>();
            console = new ScriptConsole();

            scriptEditorUI = new ScriptEditorUI(this);

            // obligatoire, sinon on ne pourra pas executer le programme
            this.Add(console);

            // Watch file changed.
            scriptFileWatcher = new FileSystemWatcher();
            scriptFileWatcher.NotifyFilter = NotifyFilters.LastWrite;
            scriptFileWatcher.Filter = "*.*";
            scriptFileWatcher.Changed += new FileSystemEventHandler(this.scriptFileWatcher_Changed);
            SetScriptFile(file);

            scriptFileChangedTimer = new System.Timers.Timer();
            scriptFileChangedTimer.Interval = 1000;
            scriptFileChangedTimer.AutoReset = false;
            scriptFileChangedTimer.Elapsed += new ElapsedEventHandler(scriptFileChangedTimer_Elapsed);

            // The flag is set before the thread starts so that liveThread's outer loop is entered;
            // Dispose clears it to end the loop.
            _liveFeedEnabled_ = true;
            _liveFeedThread_ = new Thread(new ParameterizedThreadStart(liveThread));
            _liveFeedThread_.Name = "ScritEditor live feed";
            _liveFeedThread_.IsBackground = true;
            _liveFeedThread_.Priority = ThreadPriority.BelowNormal;
            _liveFeedThread_.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread one second after a change. If the read throws, for example
        /// while another program still holds the file, Stop then Start restarts the countdown, so
        /// the read is retried every second until it succeeds.
        /// </summary>
        void scriptFileChangedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                OpenScriptFile();
            }
            catch
            {
                scriptFileChangedTimer.Stop();
                scriptFileChangedTimer.Start();
            }
        }

        void scriptFileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // The watcher observes the whole directory with the *.* filter, so only events for the
            // current script, compared as exact, case-sensitive strings, trigger a reload.
            if (e.FullPath == this.scriptFile)
            {
                scriptFileChangedTimer.Start();
            }
        }

        /// <summary>
        /// Guards _scriptThread_ between the UI calls that start, abort or test the worker.
        /// </summary>
        readonly private object _lock_ = new object();

        internal ScriptConsole Console
        {
            get { return console; }
        }

        /// <summary>
        /// Used both to read and to write script files, so a skeleton written by NewScriptFile is
        /// read back with the same encoding.
        /// </summary>
        private Encoding Encoding
        {
            // attention: sur windows le formattage des caractères (accents notamment) est très lié a l'encoding de l'OS
            // default = localized system default (Windows-1252 in France)
            get { return Encoding.Default; }
        }

        /// <summary>
        /// Raising events is turned off first so the old directory stops reporting while the path
        /// changes. A null path clears the file and leaves the watcher off. If reading the new file
        /// throws, the exception propagates and the watcher stays disabled.
        /// </summary>
        internal void SetScriptFile(string path)
        {
            scriptFileWatcher.EnableRaisingEvents = false;
            this.scriptFile = path;

            if (scriptFile != null)
            {
                OpenScriptFile();

                scriptEditorUI.Path = path;

                scriptFileWatcher.Path = Path.GetDirectoryName(path);
                scriptFileWatcher.EnableRaisingEvents = true;
            }
        }

        readonly FileSystemWatcher scriptFileWatcher;

        /// <summary>
        /// Replaces the whole editor text with the file's current content.
        /// </summary>
        private void OpenScriptFile()
        {
            String codeFromFile = File.ReadAllText(this.scriptFile, Encoding);
            scriptEditorUI.Script = codeFromFile;
        }

        /// <summary>
        /// Adds a reference only when the named DLL sits beside the executable; a missing DLL is
        /// skipped without error, and any type the script takes from it then fails at compile time.
        /// </summary>
        private static void AddAssembly(CompilerParameters p, string name)
        {
            string dir = Path.GetDirectoryName(Application.ExecutablePath);
            dir = Path.Combine(dir, name);
            if (File.Exists(dir))
            {
                p.ReferencedAssemblies.Add(dir);
            }
        }

        /// <summary>
        /// Keeps only letters and digits so a device alias can serve as a variable name in the
        /// generated script; for example, "Power Supply #2" becomes "PowerSupply2", and an alias
        /// with no letters or digits gives an empty string.
        /// </summary>
        private string Comply(string input)
        {
            char[] inputArray = input.ToCharArray();
            char[] outputArray = new char[inputArray.Length];
            int j = 0;
            for (int i = 0; i < inputArray.Length; i++)
            {
                if (Char.IsLetterOrDigit(inputArray[i]))
                {
                    outputArray[j] = inputArray[i];
                    j++;
                }
            }
            return new string(outputArray, 0, j);
        }

        /// <summary>
        /// Writes a fresh Visual Basic skeleton to path, overwriting any existing file, and then
        /// loads it through SetScriptFile. The class declares one field per device. Its Initialize
        /// looks each device up by alias and throws DeviceNotFoundException if it is missing. Run
        /// is left empty, and CleanUp sets each device offline while swallowing errors.
        /// </summary>
        internal void NewScriptFile(string path)
        {
            StringBuilder o = new StringBuilder();

            o.AppendLine("Imports Microsoft.VisualBasic");
            o.AppendLine("Imports System");
            o.AppendLine("Imports DrareNo");
            o.AppendLine("Imports DrareNo.SETLINE2");
            o.AppendLine("Imports DrareNo.SETLINE2.Devices");
            o.AppendLine("Imports Jalnerix.BLOG.Devices");
            o.AppendLine();

            o.AppendLine("Public Class ScriptEditorScript");
            o.AppendLine("Implements DrareNo.SETLINE2.ScriptInterface");
            o.AppendLine();

            foreach (InteractiveObject io in interactiveObjects)
            {
                // Uses the short type name, which resolves through the Imports lines above; an
                // alias "Meter 1" of class T gives "DIM Meter1 AS T = Nothing".
                o.AppendLine(String.Format("DIM {0} AS {1} = Nothing", Comply(io.Alias), io.GetType().Name));
            }

            o.AppendLine();
            o.AppendLine("Public Function Version() as string Implements ScriptInterface.Version");
            o.AppendLine("    return \"v1.00\"");
            o.AppendLine("End function");
            o.AppendLine();

            o.AppendLine("Public Sub Initialize( ioList As IOList, title As string, dir As string) Implements ScriptInterface.Initialize");
            foreach (InteractiveObject io in interactiveObjects)
            {
                // The cleaned name is the variable, while the unmodified alias is the lookup key
                // passed to ioList.get and shown in the exception.
                o.AppendLine(String.Format("    {0} = ioList.get(\"{1}\")", Comply(io.Alias), io.Alias));
                o.AppendLine(String.Format("    If {0} Is Nothing Then", Comply(io.Alias)));
                o.AppendLine(String.Format("        Throw New DeviceNotFoundException(\"{0}\")", io.Alias));
                o.AppendLine(String.Format("    End If"));
            }
            o.AppendLine("End Sub");
            o.AppendLine();

            o.AppendLine("Public Sub Run( ioList As IOList ) Implements ScriptInterface.Run");
            o.AppendLine("End Sub");
            o.AppendLine();

            o.AppendLine("Public Sub CleanUp( ioList As IOList, success AS Boolean ) Implements ScriptInterface.CleanUp");
            foreach (InteractiveObject io in interactiveObjects)
            {
                o.AppendLine(String.Format("    Try"));
                o.AppendLine(String.Format("       {0}.Online = False", Comply(io.Alias)));
                o.AppendLine(String.Format("    Catch"));
                o.AppendLine(String.Format("    End Try"));
            }
            o.AppendLine("End Sub");
            o.AppendLine();

            o.AppendLine("End Class");

            File.WriteAllText(path, o.ToString(), Encoding);
            SetScriptFile(path);
        }

        /// <summary>
        /// Compiles the saved file, not the text shown in the editor, so edits that have not
        /// reached disk are not compiled.
        /// </summary>
        private CompilerResults compileScript()
        {
            string[] codes = new string[] { File.ReadAllText(this.scriptFile, Encoding) };
            return CompileScript(codes);
        }

        /// <summary>
        /// Builds an in-memory class library from the given sources. Compilation errors come back
        /// inside the results and are not thrown, so callers must check Errors.
        /// </summary>
        public static CompilerResults CompileScript(string[] sourceCode)
        {
            CodeDomProvider codeProvider = new VBScriptCodeProvider();
            CompilerParameters compilParams = new CompilerParameters();
            compilParams.GenerateExecutable = false;
            compilParams.GenerateInMemory = true;

            // Add default assemblies
            compilParams.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            compilParams.ReferencedAssemblies.Add("System.dll");

            // Add our assemblies
            AddAssembly(compilParams, "TOOLKIT.dll");
            AddAssembly(compilParams, "SCRIPT_ITF.dll");
            AddAssembly(compilParams, "SL2_ITF.dll");
            AddAssembly(compilParams, "REPORT.dll");
            AddAssembly(compilParams, "DEVICES.dll");
            AddAssembly(compilParams, "AOIP.dll");
            AddAssembly(compilParams, "FTDI.dll");
            AddAssembly(compilParams, "FTD2XX_NET.dll");
            AddAssembly(compilParams, "LIBUSB1wrapper.dll");
            // References the assembly that contains ScriptEditor by its location on disk, so
            // scripts can use the types it defines.
            compilParams.ReferencedAssemblies.Add(typeof(ScriptEditor).Assembly.Location); // the program's one library
            AddAssembly(compilParams, "JMCONTROL.dll");
            AddAssembly(compilParams, "ULCOS.dll");
            AddAssembly(compilParams, "XALIS.dll");
            AddAssembly(compilParams, "TELIS.dll");
            AddAssembly(compilParams, "EOLIS.dll");
            AddAssembly(compilParams, "LINE.dll");
            AddAssembly(compilParams, "TRANSMILLE.dll");
            AddAssembly(compilParams, "CENTRAD.dll");
            AddAssembly(compilParams, "ZENRETIX_SDK.dll");
            AddAssembly(compilParams, "THERMOEST.dll");
            AddAssembly(compilParams, "WK.dll");
            AddAssembly(compilParams, "JALNERIX.dll");

            CompilerResults results = codeProvider.CompileAssemblyFromSource(compilParams, sourceCode);
            return results;
        }

        /// <summary>
        /// The workers call this off the UI thread; Invoke marshals to the editor's thread and
        /// blocks until highlighting and console output are done.
        /// </summary>
        private void AnalyzeResults(CompilerResults results)
        {
            if (scriptEditorUI.InvokeRequired)
            {
                scriptEditorUI.Invoke(new MethodInvoker(delegate { AnalyzeResultsDelegate(results); }));
            }
            else
            {
                AnalyzeResultsDelegate(results);
            }
        }

        /// <summary>
        /// Each error is highlighted at its line and column and written to the console in full. A
        /// clean build clears earlier highlights.
        /// </summary>
        private void AnalyzeResultsDelegate(CompilerResults results)
        {
            if (results.Errors.Count > 0)
            {
                console.SetException("There is(are) compilation error(s):");

                foreach (CompilerError e in results.Errors)
                {
                    scriptEditorUI.Highlight(e.Line, e.Column, Color.Tomato);
                    console.SetDebug(e.ToString());
                }
            }
            else
            {
                scriptEditorUI.UnHighlight();
                console.SetComment("Compilation is successful.");
            }
        }

        /// <summary>
        /// Scans the types in declaration order and instantiates the first one whose implemented
        /// interfaces include one named name, matched ignoring case. Returns null when no type
        /// matches. CreateInstance needs a public parameterless constructor, and the generated
        /// skeleton class has one.
        /// </summary>
        private object findInterface(Assembly assembly, string name)
        {
            Type type;
            Type[] types = assembly.GetTypes();

            for (int i = 0; i < types.Length; i++)
            {
                type = types[i];

                if (type.GetInterface(name, true) != null)
                {
                    return assembly.CreateInstance(type.FullName);
                }
            }
            return null;
        }

        /// <summary>
        /// A null device throws. A device already in the list is ignored and the result is null;
        /// otherwise the device is appended and the new UI item is returned.
        /// </summary>
        public InteractiveObjectItem Add(InteractiveObject io)
        {
            if (io == null)
            {
                throw new NullReferenceException();
            }

            if (!interactiveObjects.Contains(io))
            {
                interactiveObjects.Add(io);
                return scriptEditorUI.Add(io);
            }

            return null;
        }

        /// <summary>
        /// The UI entry is removed even when the device was not in the list.
        /// </summary>
        internal void Remove(InteractiveObject io)
        {
            if (interactiveObjects.Contains(io))
            {
                interactiveObjects.Remove(io);
            }

            scriptEditorUI.Remove(io);
        }

        /// <summary>
        /// Compiles and reports only, without running anything. The request is dropped silently
        /// while any worker, compiling or running, is alive. The STA apartment lets code on this
        /// thread use Windows Forms components that need it.
        /// </summary>
        internal void TryCompileScript()
        {
            lock (_lock_)
            {
                if (_scriptThread_ == null || !_scriptThread_.IsAlive)
                {
                    _scriptThread_ = new Thread(new ThreadStart(compileScriptThread));
                    _scriptThread_.SetApartmentState(ApartmentState.STA);
                    _scriptThread_.Name = XmlTagName;
                    _scriptThread_.Start();
                }
            }
        }

        /// <summary>
        /// Same single-worker guard as TryCompileScript; the worker compiles and, if the build
        /// succeeds, runs the script.
        /// </summary>
        internal void StartScript()
        {
            lock (_lock_)
            {
                if (_scriptThread_ == null || !_scriptThread_.IsAlive)
                {
                    _scriptThread_ = new Thread(new ThreadStart(runScript));
                    _scriptThread_.SetApartmentState(ApartmentState.STA);
                    _scriptThread_.Name = XmlTagName;
                    _scriptThread_.Start();
                }
            }
        }

        /// <summary>
        /// Thread.Abort raises ThreadAbortException in the worker; its catch blocks record the
        /// error and its finally blocks still run CleanUp and raise ScriptFinished.
        /// </summary>
        internal void AbortScript()
        {
            lock (_lock_)
            {
                _scriptThread_.Abort();
            }
        }

        /// <summary>
        /// Mirrors the first half of runScript: it sets the console to active, compiles and
        /// reports, and sets an error state on failure. It stops before looking for an entry point.
        /// </summary>
        private void compileScriptThread()
        {
            console.SetDebug("======================================== START ");

            // Tell everybody that a script is running now.
            if (ScriptStarted != null) ScriptStarted(this);

            try
            {
                console.StateProperty.Set(IOStateLevels.ACTIVE, IOStateKeys.RUNNING, "script running");

                IOList ioList = new IOList(interactiveObjects);

                CompilerResults results = compileScript();
                AnalyzeResults(results);

                if (results.Errors.Count > 0)
                {
                    console.StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.RUNNING, "A compilation error occured");
                    console.SetException("A compilation error occured");
                }
            }
            catch (Exception e)
            {
                console.StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.RUNNING, e.Message);
                console.SetException(e.Message);
                console.SetDebug(e.ToString());
            }
            finally
            {
                // Tell everybody that the script has finished executing.
                if (ScriptFinished != null) ScriptFinished(this);
                console.SetDebug("======================================== STOP ");
            }
        }

        /// <summary>
        /// Runs in order: compile, report, find the entry type, clear device states, then call
        /// Initialize and Run. CleanUp is called with success false if Initialize or Run threw, and
        /// is skipped only when compilation fails or no entry type exists. An exception from
        /// CleanUp itself reaches the outer catch, and ScriptFinished is raised in every case.
        /// </summary>
        private void runScript()
        {
            console.SetDebug("======================================== START ");

            // Tell everybody that a script is running now.
            if (ScriptStarted != null) ScriptStarted(this);

            try
            {
                console.StateProperty.Set(IOStateLevels.ACTIVE, IOStateKeys.RUNNING, "script running");

                IOList ioList = new IOList(interactiveObjects);

                CompilerResults results = compileScript();
                AnalyzeResults(results);

                if (results.Errors.Count > 0)
                {
                    console.StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.RUNNING, "A compilation error occured");
                    console.SetException("A compilation error occured");
                }
                else
                {
                    console.SetComment("Looking for entry points...");
                    ScriptInterface script = (ScriptInterface)findInterface(results.CompiledAssembly, "ScriptInterface");
                    if (script == null)
                    {
                        console.StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.RUNNING, "ScriptInterface not implemented");
                        console.SetException("ScriptInterface not implemented");
                    }
                    else
                    {
                        console.SetComment("Starting devices...");

                        bool success = true;
                        try
                        {
                            // Clear previouses states before startup sequence
                            foreach (InteractiveObject io in interactiveObjects)
                            {
                                // The console carries this run's state, which was set just above,
                                // so it is left out of the reset.
                                if (io != console)
                                {
                                    io.ClearState();
                                }
                            }

                            console.SetComment("Executing script...");
                            // The script receives the same device list used for Run and CleanUp,
                            // plus the activity's title and the full script file path.
                            script.Initialize(ioList, InstanceTitle, scriptFile);
                            script.Run(ioList);
                            // Reached only if both Initialize and Run return normally.
                            console.StateProperty.Set(IOStateLevels.READY, IOStateKeys.RUNNING, "Ready");
                        }
                        catch (Exception e)
                        {
                            console.StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.RUNNING, e.Message);
                            console.SetException(e.Message);
                            console.SetDebug(e.ToString());
                            success = false;
                        }
                        finally
                        {
                            // Runs after success, failure or abort, so generated scripts can take
                            // their devices offline.
                            script.CleanUp(ioList, success);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                console.StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.RUNNING, e.Message);
                console.SetException(e.Message);
                console.SetDebug(e.ToString());
            }
            finally
            {
                // Tell everybody that the script has finished executing.
                if (ScriptFinished != null) ScriptFinished(this);

                console.SetDebug("======================================== STOP ");
            }
        }

        /// <summary>
        /// Embeds the script via XMLToolkit relative to the destination's directory, then lists
        /// devices by escaped display name. The console is left out because every constructor adds
        /// it again.
        /// </summary>
        protected override void WriteXML(string dstFile, StreamWriter output)
        {
            // Writing script content
            string str = XMLToolkit.FileToXML(Path.GetDirectoryName(dstFile), this.scriptFile, "script");
            output.WriteLine(str);

            // Writing context: all devices
            output.WriteLine("<context>");

            foreach (InteractiveObject io in interactiveObjects)
            {
                if (io != console)
                {
                    string line = String.Format("<device name=\"{0}\" />", System.Security.SecurityElement.Escape(io.DisplayName));
                    output.WriteLine(line);
                }
            }
            output.WriteLine("</context>");
        }

        /// <summary>
        /// Called once for each element. A script element is restored to a file and loaded; a
        /// context element rebuilds the device list; any other element is ignored.
        /// </summary>
        protected override void ReadXML(string srcFile, XmlReader input)
        {
            switch (input.Name)
            {
                case "script":
                    string path = XMLToolkit.XMLToFile(Path.GetDirectoryName(srcFile), input);
                    SetScriptFile(path);
                    break;

                case "context":
                    // The subtree reader limits ImportContext to the context element; Skip then
                    // moves the outer reader past that element so reading can go on.
                    XmlReader element = input.ReadSubtree();
                    ImportContext(element);

                    input.Skip();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Resolves each device element by display name through DeviceRegistry. An unknown name
        /// throws and stops the import, but devices added before it stay in the list. Other
        /// elements are skipped, and names already present are ignored by Add.
        /// </summary>
        private void ImportContext(XmlReader input)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    InteractiveObject io;

                    switch (input.Name)
                    {
                        case "device":
                            string name = input.GetAttribute("name");
                            io = DeviceRegistry.FindDeviceByDisplayName(name);
                            if (io == null) throw new DeviceNotFoundException(String.Format("Import error: no device found with DisplayName=\"{0}\"", name));
                            break;

                        default:
                            continue;
                    }

                    Add(io);
                }
            }
        }

        #region ACTIVITY MANAGEMENT
        public override Control ActivityUI
        {
            get { return scriptEditorUI; }
        }

        /// <summary>
        /// Shows only the file name; for example, C:\scripts\test.vb gives "test.vb".
        /// </summary>
        public override string BaseTitle
        {
            get
            {
                if (this.scriptFile == null)
                {
                    return "Script editor";
                }
                else
                {
                    return Path.GetFileName(this.scriptFile);
                }
            }
        }

        /// <summary>
        /// Also used as the name of every worker thread.
        /// </summary>
        protected override string XmlTagName
        {
            get
            {
                return ACTIVITY_NAME;
            }
        }

        public override bool MultipleInstancesAllowed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The script's full path, or null when no file is set.
        /// </summary>
        public override string ActivityContext
        {
            get
            {
                return this.scriptFile;
            }
        }

        /// <summary>
        /// Reports false while a compile or run worker is alive.
        /// </summary>
        public override bool IsActivitySafeToClose
        {
            get
            {
                lock (_lock_)
                {
                    if (_scriptThread_ != null && _scriptThread_.IsAlive)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override bool IsActivitySafeToSwitch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Aborts any live worker. It then clears the feed flag and interrupts the feed thread to
        /// wake it from its 250 ms sleep. Finally it removes every device without a veto.
        /// </summary>
        public override void Dispose()
        {
            lock (_lock_)
            {
                if (_scriptThread_ != null && _scriptThread_.IsAlive)
                {
                    _scriptThread_.Abort();
                }
            }

            _liveFeedEnabled_ = false;
            _liveFeedThread_.Interrupt();
            _liveFeedThread_ = null;

            // ToArray takes a copy because Remove changes the list during the loop.
            RemoveFromActivity(interactiveObjects.ToArray(), false);
        }

        /// <summary>
        /// With vetoable set, nothing is removed; the result is false if any given object is one of
        /// this editor's devices, true otherwise. Without it, each InteractiveObject is removed,
        /// other objects are ignored, and the result is always true.
        /// </summary>
        public override bool RemoveFromActivity(object[] objects, bool vetoable)
        {
            if (vetoable)
            {
                foreach (object o in objects)
                {
                    if (o is InteractiveObject)
                    {
                        if (interactiveObjects.Contains((InteractiveObject)o))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            else
            {
                foreach (object o in objects)
                {
                    if (o is InteractiveObject)
                    {
                        this.Remove((InteractiveObject)o);
                    }
                }
                return true;
            }
        }

        public override bool TiedToAnObject
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Debug
        /// <summary>
        /// Pauses and resumes the current worker at whatever point it has reached.
        /// </summary>
        internal void Suspend()
        {
            _scriptThread_.Suspend();
        }

        internal void Resume()
        {
            _scriptThread_.Resume();
        }
        #endregion

        #region Logging: FEED SERVER COMMS

        /// <summary>
        /// Serializes sends, since console events from the worker and messages from the feed thread
        /// can write to the client at the same time.
        /// </summary>
        readonly private object _sendLock_ = new object();
        /// <summary>
        /// Keeps the feed loop running; when cleared, the loop ends after the current client.
        /// </summary>
        private bool _liveFeedEnabled_ = false;
        /// <summary>
        /// The current feed client, replaced by each Accept.
        /// </summary>
        private TcpClient liveFeedClient = null;

        /// <summary>
        /// ASCII encoding turns each non-ASCII character, such as an accented letter, into '?'.
        /// Send errors propagate to the caller.
        /// </summary>
        private void SendString(string s)
        {
            Byte[] data = System.Text.Encoding.ASCII.GetBytes(s);

            // Si je n'ajoute pas le lock, j'ai des comportements bizzares sur release (build mode)
            // Ca bug dès qu'on change de fenêtre. Le NetworkStream throw une exception.
            // Une alternative est d'utiliser les Synchronous sockets
            // More: https://groups.google.com/forum/?fromgroups=#!topic/microsoft.public.dotnet.framework/3whTbP3xm9A
            lock (_sendLock_)
            {
                liveFeedClient.SendBytes(data, 0, data.Length);
            }
        }

        Thread _liveFeedThread_ = null;

        /// <summary>
        /// Serves feed clients one at a time. It waits in Accept, sends a greeting, and subscribes
        /// to the console messages. It then polls Online every 250 ms until the client drops or the
        /// feed is disabled. Finally it sends a farewell if the client is still online, marks it
        /// offline and unsubscribes.
        /// </summary>
        private void liveThread(Object arg)
        {
            ScriptFeedServer fs = ScriptFeedServer.GetInstance();

            while (_liveFeedEnabled_)
            {
                liveFeedClient = fs.Accept();

                // note: sometimes, the socket won't be dead when the client goes offline,
                //       and will throw an exception on send.

                string s = string.Format("Starting \"{0}\" live feed...\r\n", this.InstanceTitle);
                try
                {
                    SendString(s);
                }
                catch
                {
                    // A failed greeting marks the client offline, so the wait loop below exits at
                    // once and the thread returns to Accept.
                    liveFeedClient.Online = false;
                }

                // One handler serves all four events. Handlers are removed at the end of each
                // round, so they do not pile up across clients.
                console.StatusChanged += console_CommentChanged;
                console.CommentChanged += console_CommentChanged;
                console.DebugAdded += console_CommentChanged;
                console.ExceptionSet += console_CommentChanged;

                while (liveFeedClient.Online && _liveFeedEnabled_)
                {
                    try
                    {
                        // The interrupt from Dispose lands here; it is swallowed and the loop
                        // condition then sees the cleared flag.
                        Thread.Sleep(250);
                    }
                    catch (ThreadInterruptedException)
                    {
                    }
                }

                if (liveFeedClient.Online)
                {
                    try
                    {
                        s = string.Format("Stopping \"{0}\" live feed.\r\n", this.InstanceTitle);
                        SendString(s);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        liveFeedClient.Online = false;
                    }
                }

                console.StatusChanged -= console_CommentChanged;
                console.CommentChanged -= console_CommentChanged;
                console.DebugAdded -= console_CommentChanged;
                console.ExceptionSet -= console_CommentChanged;
            }
        }

        /// <summary>
        /// Appends CRLF to each message. Send errors are swallowed so that a dead socket never
        /// throws back into the code raising the console event, which may be the script worker.
        /// </summary>
        private void console_CommentChanged(String s)
        {
            string t = string.Format("{0}\r\n", s);
            try
            {
                SendString(t);
            }
            catch
            {
            }
        }
        #endregion
    }
}
