using System.Collections.Generic;
using System.Xml.Serialization;

namespace Core
{
	/// <summary>
	/// Class <c>Macro</c>. A macro as a script file holds it: Name is replaced by Value
	/// </summary>
	public class Macro
	{
		private string name = "";
		/// <summary>
		/// Text to replace
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		private string value = "";
		/// <summary>
		/// Text put in its place
		/// </summary>
		[XmlAttribute]
		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}

	/// <summary>
	/// Class <c>Script</c>. A list of work items and the macros applied to them
	/// </summary>
	public class Script : IScriptItem
	{
		private List<IWorkItem> items = new List<IWorkItem>();
		/// <summary>
		/// The work items, run in order
		/// </summary>
		public List<IWorkItem> Items
		{
			get { return items; }
			set { items = value; }
		}

		/// <summary>
		/// XmlSerializer cannot write a Dictionary, so it skips this one and reads and writes
		/// MacroList in its place.
		/// </summary>
		private Dictionary<string, string> macros = new Dictionary<string, string>();
		/// <summary>
		/// Macros: each key is replaced by its value in the string properties of the script and its items
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, string> Macros
		{
			get { return macros; }
			set { macros = value; }
		}

		/// <summary>
		/// The macros as the script file holds them
		/// </summary>
		[XmlArray("Macros")]
		public Macro[] MacroList
		{
			// Each read builds a new array from the dictionary, so changing an element of it
			// leaves Macros as it was.
			get
			{
				List<Macro> list = new List<Macro>();
				foreach (KeyValuePair<string, string> pair in macros)
				{
					Macro macro = new Macro();
					macro.Name = pair.Key;
					macro.Value = pair.Value;
					list.Add(macro);
				}
				return list.ToArray();
			}
			set
			{
				// The setter replaces the whole dictionary. A repeated Name keeps the last Value,
				// and a null array throws.
				macros = new Dictionary<string, string>();
				foreach (Macro macro in value)
					macros[macro.Name] = macro.Value;
			}
		}
	}
}
