using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core;

namespace Scripter
{
	/// <summary>
	/// Class <c>WorkItemLoader</c>. Loads and maintains the list of known IWorkItems and any supporting types
	/// </summary>
	public class WorkItemLoader
	{
        /// <summary>
        /// These lists are shared process-wide. The setters replace them, and later loads append to
        /// whichever list is current.
        /// </summary>
        static List<Type> workItemTypes = new List<Type>();
        /// <summary>
        /// List of types known to be derived from IWorkItem, usually for reflection purposes
        /// </summary>
        public static List<Type> WorkItemTypes
        {
            get { return WorkItemLoader.workItemTypes; }
            set { WorkItemLoader.workItemTypes = value; }
        }

        static List<Type> supportTypes = new List<Type>();
        /// <summary>
        /// List of known support types, usually types used in IWorkItems that aren't IWorkItems themselves
        /// </summary>
        public static List<Type> SupportTypes
        {
            get { return WorkItemLoader.supportTypes; }
            set { WorkItemLoader.supportTypes = value; }
        }
        
        /// <summary>
        /// Loads all the dll's in a directory
        /// </summary>
        /// <param name="directoryPath">Directory containing the dll's to load</param>
        public static void LoadDirectory(string directoryPath)
        {
            // Only the top-level directory is searched, and nothing is cleared, so loading the
            // same directory twice adds duplicates.
            string[] files = Directory.GetFiles(directoryPath, "*.dll");
            foreach (string file in files)
                LoadFileNoClear(file);
        }
        
        /// <summary>
        /// Loads a single dll.
        /// </summary>
        /// <param name="assemblyPath">Path to dll to load</param>
        public static void LoadFile(string assemblyPath)
        {
            // Clearing first makes both lists describe this assembly alone.
            workItemTypes.Clear();
            supportTypes.Clear();
            LoadFileNoClear(assemblyPath);
        }
        
        /// <summary>
        /// Loads a single dll keeping the current lists.
        /// </summary>
        /// <param name="assemblyPath">Path to dll to load</param>
        public static void LoadFileNoClear(string assemblyPath)
        {
            // A loaded assembly stays in the process. If GetTypes throws, nothing from this file
            // is added.
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                // Every type not matched here, including unrelated ones, is added to SupportTypes.
                if (type.IsSubclassOf(typeof(IWorkItem)))
                    workItemTypes.Add(type);
                else
                    supportTypes.Add(type);
            }
        }
	}
}
