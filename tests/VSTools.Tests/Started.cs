/*
 * Gives tests an isolated copy of a data solution and a way to answer its dialogs. Started copies
 * the data folder tree into a fresh temporary folder and lets the test edit files there. Start
 * then creates the Host over the copied solution, with the requested documents opened by absolute
 * path, and Dispose deletes the copy. Windows runs a background thread that polls the open forms,
 * records each new form's text once and closes it on the form's own thread with whatever Answer
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VSHost;

namespace VSTools.Tests
{
    /// <summary>
    /// A copy of a solution from Data in a temporary folder, loaded by the stand-in host as the
    /// start command loads it.
    /// </summary>
    public sealed class Started : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps every copy in its own folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "vstools-" + Guid.NewGuid().ToString("N"));

        public Started(string data, string solution)
        {
            // The Data folder is looked up beside the test assembly.
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", data), Folder);
            Solution = Path.Combine(Folder, solution);
        }

        public string Solution { get; private set; }
        public Host Host { get; private set; }

        /// <summary>
        /// Open paths are relative to the copy and made absolute through File; returning this lets
        /// construction and Start chain inside a using.
        /// </summary>
        public Started Start(string addIn = "VSTools.VSToolsAddIn", bool afterStartup = false, params string[] open)
        {
            Host = new Host(Solution, open.Select(File), addIn, afterStartup);
            return this;
        }

        public string File(string relative)
        {
            return Path.Combine(Folder, relative);
        }

        public string Read(string relative)
        {
            // Carriage returns are removed so that assertions can use \n whatever the file's line
            // endings.
            return System.IO.File.ReadAllText(File(relative)).Replace("\r", "");
        }

        /// <summary>
        /// Copies the files, then recurses into each subfolder, recreating the whole tree below to.
        /// </summary>
        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                System.IO.File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var directory in Directory.GetDirectories(from))
                Copy(directory, Path.Combine(to, Path.GetFileName(directory)));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Answers the windows the add-in shows, from another thread, as a user would: each one's text
    /// is kept, then Answer, run on the window's thread, chooses how it closes (None: Answer
    /// closed it itself).
    /// </summary>
    public sealed class Windows : IDisposable
    {
        readonly System.Threading.Thread _Watcher;
        /// <summary>
        /// Forms already recorded, so that each window is answered only once.
        /// </summary>
        readonly HashSet<Form> _Answered = new HashSet<Form>();
        /// <summary>
        /// Volatile so that the watcher thread sees Dispose's stop request.
        /// </summary>
        volatile bool _Stop;
        public readonly List<string> Texts = new List<string>();
        public Func<Form, DialogResult> Answer = form => DialogResult.OK;

        public Windows()
        {
            // A background thread, so a watcher still running cannot keep the test process alive.
            _Watcher = new System.Threading.Thread(Watch) { IsBackground = true };
            _Watcher.Start();
        }

        public static T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name; for an unknown name GetField returns null
            // and the call throws.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        void Watch()
        {
            while (!_Stop)
            {
                System.Threading.Thread.Sleep(100);
                List<Form> forms;
                try
                {
                    // Forms opening or closing during the copy make enumeration throw; that round
                    // is skipped and retried after the next sleep.
                    forms = Application.OpenForms.Cast<Form>().ToList();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                foreach (var form in forms)
                {
                    // Hidden or handle-less forms cannot take BeginInvoke yet and are retried on a
                    // later round; StatusForm progress windows are never answered.
                    if (!form.Visible || !form.IsHandleCreated || _Answered.Contains(form) || form.GetType().Name == "StatusForm")
                        continue;
                    _Answered.Add(form);
                    // For a MessageBoxForm, the message body is read from its private field
                    // instead of the caption.
                    var text = form.GetType().Name == "MessageBoxForm" ? Field<string>(form, "msgbox_text") : form.Text;
                    lock (Texts)
                        Texts.Add(text);
                    // BeginInvoke queues Answer on the form's UI thread, where its controls must
                    // be touched.
                    form.BeginInvoke((Action)(() =>
                    {
                        var answer = Answer(form);
                        if (answer != DialogResult.None)
                            form.DialogResult = answer;
                    }));
                }
            }
        }

        /// <summary>
        /// Waits until a window whose text contains the given words has been answered.
        /// </summary>
        public bool WaitFor(string words, int seconds = 60)
        {
            // Polls every 100 ms until a recorded text holds the words or the deadline, 60 seconds
            // by default, passes.
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; System.Threading.Thread.Sleep(100))
            {
                lock (Texts)
                    if (Texts.Any(t => t.Contains(words)))
                        return true;
            }
            return false;
        }

        public void Dispose()
        {
            // Join waits for the current round to end, so no new window is recorded after Dispose
            // returns.
            _Stop = true;
            _Watcher.Join();
        }
    }
}
