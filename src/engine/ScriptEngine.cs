/*
 * Runs scripts and single work items on a worker thread that the caller joins, so each public Run
 * blocks until the work ends and reads the outcome from a shared field. Each script item is first
 * copied with macro text substituted into its string properties; the copy does the work while the
 * original receives the OnStart and OnDone notifications. Link items launch an external process
 * whose merged output is gathered under a mutex and then judged, with the exit code, by the
 * original item. Output and errors go to static handlers shared by every engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Core;

namespace Scripter
{
	/// <summary>
	/// Class <c>ScriptEngine</c>. Provides a mechanism that can run any IWorkItem.
	/// </summary>
    public class ScriptEngine
    {
        /// <summary>
        /// Carries the result from the worker thread back to the Run call that joined it, since a
        /// thread start delegate returns nothing.
        /// </summary>
        private bool runReturnValue;
        private void InternalRunScript(object scriptObject)
        {
            Core.Script script = scriptObject as Core.Script;
            // Macro-substituted copy of the script; only its item count is used as the loop bound,
            // while items are read from the original script.
            Core.Script transformedScript = ApplyMacros(script.Macros, script) as Core.Script;
            for (int X = 0; X < transformedScript.Items.Count; X++)
            {
                // Each item is expanded separately; the copy runs while the original item gets the
                // notifications and result checks.
                Core.IWorkItem macroedItem = ApplyMacros(script.Macros, script.Items[X]) as Core.IWorkItem;
                // The first failing item ends the run: later items are skipped and the script
                // reports failure.
                if (!Run(macroedItem, script.Items[X]))
                {
                    script.OnDone(false, script);
                    runReturnValue = false;
                    return;
                }
            }
            script.OnDone(true, script);
            runReturnValue = true;
        }
        
        /// <summary>
        /// Runs an IWorkItem.
        /// </summary>
        /// <param name="script">IWorkItem to be ran</param>
        /// <returns>True if the item ran successfully</returns>
        public bool Run(Core.Script script)
        {
            // The work has its own thread, but Join blocks the caller until it ends, so the call
            // is synchronous.
            Thread scriptRunner = new Thread(new ParameterizedThreadStart(InternalRunScript));
            scriptRunner.Name = "Script engine thread";
            scriptRunner.Start(script);
            scriptRunner.Join();
            return runReturnValue;
        }
        
        /// <summary>
        /// Runs an IWorkItem.
        /// </summary>
        /// <param name="script">IWorkItem to be ran</param>
        /// <param name="standardOutput">Handler for work items's standard output, also used in any macro processing</param>
        /// <param name="errorOutput">Hander for work item's error output</param>
        /// <returns>True if the item ran successfully</returns>
        public bool Run(Core.Script script, OnOutputDelegate standardOutput, OnOutputDelegate errorOutput)
        {
            // The handlers are static, so they replace those of every engine and stay in place for
            // later runs.
            StandardOutput = standardOutput;
            ErrorOutput = errorOutput;
            return Run(script);
        }
        
        private void InternalRunWorkItem(object itemObj)
        {
            // A lone item gets no macro expansion: the same object is both run and notified.
            runReturnValue = Run(itemObj as Core.IWorkItem, itemObj as Core.IWorkItem);
        }
        
        /// <summary>
        /// Runs an IWorkItem.
        /// </summary>
        /// <param name="item">IWorkItem to be ran</param>
        /// <returns>True if the item ran successfully</returns>
        public bool Run(Core.IWorkItem item)
        {
            Thread scriptRunner = new Thread(new ParameterizedThreadStart(InternalRunWorkItem));
            scriptRunner.Name = "Script engine thread";
            scriptRunner.Start(item);
            scriptRunner.Join();
            return runReturnValue;
        }
        
        private bool Run(Core.IWorkItem macroedItem, Core.IWorkItem realItem)
        {
            realItem.OnStart(realItem);
            // The macroed item's type picks the path; an item implementing both interfaces runs as
            // a link item.
            if (macroedItem is ILinkWorkItem)
                return runLinkWorkItem(macroedItem as ILinkWorkItem, realItem as ILinkWorkItem);
            else if (macroedItem is IExecutableWorkItem)
                return runExecutableWorkItem(macroedItem as IExecutableWorkItem, realItem as IExecutableWorkItem);
            else
                throw new Exception("Unknown work item type: " + macroedItem.GetType());
        }

        private IScriptItem ApplyMacros(Dictionary<string, string> macros, IScriptItem item)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            // A fresh instance is built by type name through its assembly, which needs a public
            // parameterless constructor; the original item is left untouched.
            IScriptItem retval = item.GetType().Assembly.CreateInstance(item.GetType().FullName) as IScriptItem;
            for (int X = 0; X < properties.Count; X++)
            {
                if (properties[X].PropertyType == typeof(string))
                {
                    string newValue = properties[X].GetValue(item) as string;
                    if (newValue != null)
                        foreach (KeyValuePair<string, string> macro in macros)
                        {
                            // Every key is replaced in dictionary order, so whether a value
                            // containing another key gets expanded again depends on that order;
                            // with $OUT mapped to C:\build, "copy $OUT\a" becomes "copy
                            // C:\build\a".
                            newValue = newValue.Replace(macro.Key, macro.Value);
                        }
                    properties[X].SetValue(retval, newValue);
                }
                else
                    properties[X].SetValue(retval, properties[X].GetValue(item));
            }
            return retval;
        }
        
        private bool runExecutableWorkItem(IExecutableWorkItem macroedItem, IExecutableWorkItem realItem)
        {
            bool retval = false;
            try
            {
                retval = macroedItem.Run(StandardOutput);
            }
            catch (Exception e)
            {
                retval = false;
                // The exception is reported in full and counted as failure; OnDone still fires on
                // the original item.
                ErrorOutput(e.ToString());
            }
            realItem.OnDone(retval, realItem);
            return retval;
        }
        
        private bool runLinkWorkItem(ILinkWorkItem macroedItem, ILinkWorkItem realItem)
        {
            try
            {
                // Prepare runs on the macroed copy, whose path, arguments and working folder start
                // the process.
                macroedItem.Prepare();
                ProcessStartInfo startInfo = new ProcessStartInfo(macroedItem.ExecutablePath, macroedItem.ExecutableArguments);
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardError = true;
                startInfo.RedirectStandardOutput = true;
                // Shell execute must be off for stream redirection to work.
                startInfo.UseShellExecute = false;
                startInfo.WorkingDirectory = macroedItem.WorkingDir;

                Process proc = new Process();
                proc.StartInfo = startInfo;
                // Clears text gathered by the previous process run through this engine.
                output = "";
                proc.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
                // Errors feed the same handler, so both streams are echoed to StandardOutput and
                // merged into one buffer in arrival order.
                proc.ErrorDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
                proc.Start();
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
                // The parameterless wait also waits for the asynchronous readers to reach end of
                // stream, so the buffer is complete afterwards.
                proc.WaitForExit();

                // Both exit code and output must pass for success.
                bool correctCode = realItem.ProcessExitCode(proc.ExitCode);
                outputMutex.WaitOne();
                bool correctOutput = realItem.ProcessOutput(output);
                outputMutex.ReleaseMutex();
                realItem.OnDone(correctCode && correctOutput, realItem);
                proc.Close();
                return correctCode && correctOutput;
            }
            catch (Exception e)
            {
                // Only the message is reported here, unlike the full text for in-process items.
                ErrorOutput(e.Message);
                realItem.OnDone(false, realItem);
                return false;
            }
        }
        
        /// <summary>
        /// Guards the buffer, since output events arrive on threads other than the one waiting for
        /// the process.
        /// </summary>
        private Mutex outputMutex = new Mutex();
        private string output = "";
        private void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of a stream and adds nothing.
            if (e.Data == null)
                return;
            StandardOutput(e.Data);
            outputMutex.WaitOne();
            output += e.Data + Environment.NewLine;
            outputMutex.ReleaseMutex();
        }

        private static void defaultOutput(string data)
        {
        }

        /// <summary>
        /// Handlers start as a no-op so they can be called without a null check.
        /// </summary>
        private static OnOutputDelegate standardOutput = new OnOutputDelegate(defaultOutput);
        /// <summary>
        /// Standard output handler. By default nothing happens to the output
        /// </summary>
        public static OnOutputDelegate StandardOutput
        {
            get { return ScriptEngine.standardOutput; }
            set { ScriptEngine.standardOutput = value; }
        }

        private static OnOutputDelegate errorOutput = new OnOutputDelegate(defaultOutput);
        /// <summary>
        /// Error output handler. By default nothing happens to the output
        /// </summary>
        public static OnOutputDelegate ErrorOutput
        {
            get { return ScriptEngine.errorOutput; }
            set { ScriptEngine.errorOutput = value; }
        }
    }
}
