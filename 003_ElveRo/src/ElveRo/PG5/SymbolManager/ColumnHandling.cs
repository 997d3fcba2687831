#region File Description
/*
 * Filename:	ColHand.cs
 * 
 * Function:	Column Handling - routines to save & reload column widths for 
 *				Database
 * 
 */
#endregion			
#region Using Directives
using System;
using System.Text;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;

using ElveRo.PG5;
#endregion

namespace ElveRo.PG5.SymbolManager
{
	/// <summary>
	/// Saves and restores the column widths of a data-bound grid as a single "name:width" line in a
	/// file under the user's local application data directory.
	/// </summary>
	public class ColumnHandling
	{
		/// <summary>
		/// Errors while writing are shown in a message box and not passed on, so the caller cannot
		/// tell whether the save worked.
		/// </summary>
		public static void SaveColumns(GridDataBoundGrid grid, string sFile)
		{
			string sLocalPath = String.Format("{0}\\{1}", LanverexLib.GetUserLocalAppDataDir(), sFile);
			string sConfig = GetConfigString(grid);
			try
			{
				System.IO.TextWriter oFile = new System.IO.StreamWriter(sLocalPath);
				oFile.WriteLine(sConfig);
				oFile.Flush();
				oFile.Close();
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message);
			}
		}
		
		public static string GetConfigString(GridDataBoundGrid grid)
		{
			StringBuilder sb = new StringBuilder();

			foreach (GridBoundColumn col in grid.Binder.InternalColumns)
			{
				// Each bound column gives "MappingName:width,", where the width is read from the
				// grid model by that mapping name.
				sb.Append(String.Format("{0}:{1},", col.MappingName, grid.Model.ColWidths[col.MappingName]));
			}
		
			// Removes the trailing comma. A grid with no bound columns gives an empty string.
			if (sb.Length > 0) return sb.ToString().Remove(sb.ToString().Length-1);
			return "";
		}
		
		public static void LoadColumns(GridDataBoundGrid grid, string sFile)
		{
			string sLocalPath = String.Format("{0}\\{1}", LanverexLib.GetUserLocalAppDataDir(), sFile);
			/* only do if file exist */
			if (System.IO.File.Exists(sLocalPath))
			{
				string sLine = "";
				try
				{
					System.IO.TextReader oFile = new System.IO.StreamReader(sLocalPath);
					sLine = oFile.ReadLine();
					oFile.Close();
				}
				catch (Exception err)
				{
					MessageBox.Show(err.Message);
				}
				// This runs even after a read error, with sLine still "". That splits to one empty
				// pair, which fails to parse and changes nothing. An empty file makes ReadLine
				// return null, which is skipped.
				InitFromConfigString(grid, sLine);
			}
		}
		
		private static bool InitFromConfigString(GridDataBoundGrid grid, string p_sInit)
		{
			bool bResult = true;
			if (p_sInit != null)
			{
				string[] arRet = p_sInit.Split(',');
				int iVal;
				iVal = 100;
				try
				{
					foreach (string sVal in arRet)
					{
						string[] parRet = sVal.Split(':');
						// Pairs are applied in file order. At the first malformed pair the loop
						// stops, and widths set before it stay applied.
						if (parRet.Length == 2 && Int32.TryParse(parRet[1], out iVal))
						{
							grid.Model.ColWidths[parRet[0]] = iVal;
						}
						else
						{
							bResult = false;
							break;
						}
					}
				} catch (Exception err)
				{
					MessageBox.Show(err.Message);
				}
			}
			return bResult;
		}
	}
}
