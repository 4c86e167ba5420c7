using System.Collections;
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
			// Ends at once without writing anything; the stored paths are never used.
			yield break;
		}

		#endregion
	}
}
