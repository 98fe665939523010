using System;
using System.Resources;      // ResourceManager
using System.IO;             

using System.Collections;

namespace Symbol
{
	/// <summary>
	/// Caches file based resource managers and looks up strings from them.
	/// </summary>
	public class Resources
	{
		/// <summary>
		/// Cache of resource managers, looked up by BaseName with a linear search.
		/// </summary>
		static ArrayList m_ar;

		/// <summary>
		/// Actual path of the resource directory
		/// </summary>
		static string m_Path = "\\Windows";
		/// <summary>
		/// Returns the cached manager for BaseName or creates one from files under Path. A manager
		/// created before a Path change keeps its old directory.
		/// </summary>
		public static ResourceManager Manager(string BaseName)
		{
			ResourceManager rm;
			if (m_ar != null)
			{
				foreach (ResourceManager rAvailable  in m_ar)
				{
					if (rAvailable.BaseName == BaseName)
					{
						return rAvailable;
					}
				}
			}
			else
			{
				m_ar = new ArrayList();
			}
			// The null third argument lets the default resource set type be used.
			rm = ResourceManager.CreateFileBasedResourceManager(BaseName, m_Path, null);
			m_ar.Add(rm);
			return rm;
		}

		public static string Path
		{
			get {return m_Path;}
			set { m_Path = value; }
		}
		/// <summary>
		/// This function returns the string from the   project resource file
		/// </summary>
		/// <param name="s">string value which is passed to get its corresponding value from compact Framework </param>
		/// <param name="srb">string value which is passed to get that file</param>
		/// <returns>This method return the string which consist of the key value</returns>
		public static string GetString(string s, string srb)
		{
			// Any lookup failure returns the literal text "Exception" and does not throw.
			try
			{
				ResourceManager rm = Manager(srb);
				// May return null when the key is missing, since no exception is raised in that
				// case.
				return rm.GetString(s);
			}
			catch(System.Exception)
			{
				return "Exception";
			}
		}
	}
}
