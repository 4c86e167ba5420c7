using System.Collections;
using System.IO;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;
using CaldaLia.Processes;

namespace GarreDex.Core.Processes
{
	/// <summary>
	/// Process for saving the Logic File to disk
	/// </summary>
	public class SaveLogicFileProcess : Process
	{
		private readonly string m_LogicFilePath;
		private readonly string m_FilePath;
		
		#region Contructor

		public SaveLogicFileProcess(string logicFilePath, string filePath) : base("Save Logic File to: " + filePath, null)
		{
			m_LogicFilePath = logicFilePath;
			m_FilePath = filePath;
		}

		#endregion

		#region Processing

		protected override IEnumerator ProcessFunc() 
		{
			// The location's logic file is copied as it is, replacing an older copy; saved into its own folder, it stays.
			if (File.Exists(m_LogicFilePath) && Path.GetFullPath(m_LogicFilePath) != Path.GetFullPath(m_FilePath))
			{
				File.Copy(m_LogicFilePath, m_FilePath, true);
			}
			yield break;
		}

		#endregion
	}
}
