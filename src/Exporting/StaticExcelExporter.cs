using Microsoft.Office.Interop.Excel;
using System.CodeDom;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using MimeRo.ExcelHandlers;
using MimeRo.Forms.Export;
using MimeRo.Helpers;
using MimeRo.Localizations;
using System;
using Microsoft.Office.Core;
using System.Linq;
using MimeRo.Logging;
using Window = System.Windows.Window;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using Path = System.IO.Path;
using MimeRo.Forms;

namespace MimeRo.Exporting
{
	/// <summary>
	/// Class exporting visualizations and reports into static excel workbook
	/// </summary>
	public class StaticExcelExporter
	{
		/// <summary>
		/// sho static export options window and export
		/// </summary>
		public static void Export()
		{
			StaticExportOptions staticOptionsWin = new StaticExportOptions();            
			if (staticOptionsWin.ShowDialog() == true)
			{
				Export(staticOptionsWin.IsSnapshotExport);
			}
		}
		
		/// <summary>
		/// Exports visualizations and reports into new workbook
		/// </summary>
		/// <param name="snapshotExport">
		/// - false when only named ranges data is exported to static workbook            
		/// - true when additional worksheets snapshot is exported            
		/// </param>
		public static void Export(bool snapshotExport)
		{			
			// get active workbook
			Workbook workbook = WorkbookHelpers.GetActiveWorkbook();
			if (workbook == null)
			{
				return;
			}
			ExcelState excelState = new ExcelState();
			try
			{
				// Calculation and screen updating stay off for the whole export; the finally block
				// turns them back on on every path, including cancel and failure.
				excelState.DisableCalulationsAndScreenUpdating();

				/* Suggest user a new file name using the following pattern: 
                    for static export: activeWBname + ”_static.xlsx” 
                    for snapshot export: activeWBname + ”_snapshot.xlsx”                     
				*/
				string newFileName = Path.GetFileNameWithoutExtension(workbook.Name) + (snapshotExport ? "_snapshot.xlsx" : "_static.xlsx");
				// The source extension is read before the dialog, so an .xlsb or .xlsm source is
				// copied in its own format whatever extension the user picks.
				string sourceFileExtension = Path.GetExtension(workbook.Name);

				SaveFileDialog dialog = new SaveFileDialog();
				dialog.FileName = newFileName;
				string activeWorkbookDirectory = workbook.Path;
				dialog.InitialDirectory = activeWorkbookDirectory;

				// assuming that user wants to export in xlsx format
				dialog.DefaultExt = ".xlsx";
				dialog.Filter = "Excel Workbook |*.xlsx|Excel 2003 Workbook |*.xls";

				// show dialog where user can pick export name and directory
				if (dialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.FileName))
				{
					// let user selected name
					newFileName = dialog.FileName;
					// This extension is kept apart from newFileName because it later decides
					// whether the copy is converted to the old .xls format.
					string newFileExtension = Path.GetExtension(newFileName);
					// assuming that user wants to save with xlsx format
					// changin extension from xls to xlsx 
					string fileNameXlsx = newFileExtension == ".xls" ? newFileName.Replace(".xls", ".xlsx") : newFileName;

					//in case of xlsb or xlsm - converting: changing 'fileNameXlsx' file name extension from xlsx to the source's in order to save the file in its format
					if (sourceFileExtension == ".xlsb" || sourceFileExtension == ".xlsm")
					{
                        // SaveCopyAs keeps the source's format, so the copy takes the source's
                        // extension. A chosen .xls name stays for the conversion below, which
                        // then deletes the copy.
                        fileNameXlsx = Path.ChangeExtension(fileNameXlsx, sourceFileExtension);
						if (newFileExtension != ".xls")
						{
							newFileName = fileNameXlsx;
						}
					}          

					// save the active workbook copy with new name and include its extension. save as currently opened format.
					workbook.SaveCopyAs(fileNameXlsx);

					// use exported file
					Workbook newWorkbook = AddinModule.CurrentInstance.ExcelApp.Workbooks.Open(fileNameXlsx);

					// export visualizations to the new file
					ExportToStaticWorkbook(newWorkbook);

					// by default updating status error is empty
					string updatingStatusError = string.Empty;

					// if snapshot export is enabled, then snapshot saved and exported file name/path is returned 
					//        in case of error strating error string is returned
					if (snapshotExport)
					{
						updatingStatusError = ExportToSnapshot(newWorkbook);							
					}

					if (newFileExtension == ".xls")
					{
						// save as xls workbook
						newWorkbook.SaveAs(newFileName, XlFileFormat.xlExcel8);
						// delete original (.xlsx) file									 
						File.Delete(fileNameXlsx);
					}
					else
					{
						// The copy is saved in the format it was written in by SaveCopyAs.
						newWorkbook.Save();                            
					}

					/* 
					not to fire any document events (save can trigger before close)
					 */
					newWorkbook.Saved = true;
					// Saved is set first so Close does not ask to save the changes again.
					newWorkbook.Close();

					// notify user about successful export
					string additionalInfoText = Notifications.ExportSuccessful 
						+ (!String.IsNullOrEmpty(updatingStatusError) ? (Environment.NewLine + Notifications.ExportStaticSnapshotError) : String.Empty);
					// A non-empty snapshot error still counts as a successful export; the user is
					// only told that the snapshot step failed on some sheets.
					new ExportSuccessful(Notifications.ExportStaticExcel, additionalInfoText, newFileName).ShowDialog();
				}
				return;
			}
			catch (Exception ex)
			{
				// Any failure, including in the dialog or SaveCopyAs, is logged and reported, and
				// nothing is rethrown.
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
				// notify user about unsuccessful export
				new MessageBox(Notifications.ExportUnsuccessful).ShowDialog();
			}
			finally
			{
				excelState.RestoreCalculationsAndScreenUpdating();
			}
		}

		/// <summary>
		/// Export visualizations and reports to existing excel workbook
		/// </summary>
		/// <param name="workbook">Excel document</param>
		private static void ExportToStaticWorkbook(Workbook workbook)
		{			
			object value;				
			foreach (Worksheet sheet in workbook.Worksheets)
			{
				Names names = sheet?.Names;
				if (names != null)
				{
					// iterate through all names in the worksheet
					foreach (Name name in names)
					{
						// export only visualization data and reports
						if (Helpers.Helpers.IsZebraVisualizationOrReportName(name, sheet.Name))
						{
							try
							{
								// Evaluating the name gives its current value: a 2-D array for a
								// range, or a scalar, an error code as int, or null.
								value = sheet.Evaluate(name.Name);

								// Only arrays of rank 2 or more are frozen as arrays; a 1-D array
								// matches neither branch and is left as it is.
								if (value is Array && ((Array)value).Rank > 1) 
								{   // matrix style of data
									Array valueAsArray = (Array)value;
									object[] valueArray = valueAsArray.Cast<Object>().ToArray();

									// fix cases where arrays contain CVErr and null values
									if (ArrayHasErrorCode(valueArray) || ArrayContainsNullValue(valueArray))
									{
										// this needs to start from 1, because excel arrays start from 1
										for (int i = 1; i <= valueAsArray.GetUpperBound(0); i++)
										{
											for (int j = 1; j <= valueAsArray.GetUpperBound(1); j++)
											{
												object element = valueAsArray.GetValue(i, j);
												if (element == null)
												{
													// Nulls are replaced with empty strings before the
													// array is written back into RefersTo.
													valueAsArray.SetValue(string.Empty, i, j);
												}
												else if (IsErrorCode(element))
												{
													// Set the same Excel-error (#N/A)												
													valueAsArray.SetValue(GetCVErr(CVErrEnum.ErrNA), i, j);
												}
											}
										}
									}

									// Assigning the array makes the name refer to a constant array
									// instead of the live cells, which fixes the data in the copy.
									name.RefersTo = valueAsArray;
								}
								else if (!(value is Array))
								{
									// A scalar error arrives as a boxed int such as 0x800A07FA and
									// is matched against CVErrEnum.
									if (IsErrorCode(value))
									{
										name.RefersTo = GetCVErr((CVErrEnum)(int)value);
									}
									else if (value is double || value is string)                                          
									{ 
									    // Other scalar types, such as bool or null, are neither
									    // frozen nor changed.
									    name.RefersTo = value;
									}
								}
							}
							catch (Exception ex)
							{
								// A name that fails to evaluate is logged and skipped so the other
								// names on the sheet are still exported.
								LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));									
							}
						}
					}
					WorksheetHelpers.UpdateWorksheetID(sheet);
                    // This worksheet-level marker is what IsStaticExportDocument looks for to
                    // recognise exported copies.
                    WorksheetHelpers.AddName(sheet, "ZBI_StaticExport", "\"" + bool.TrueString + "\"", true);
                }
			}                        
		}

		/// <summary>
		/// Replaces formulas with values in all worksheets of the workbook
		/// </summary>
		/// <returns>
		/// error message which occured during snapshot creation
		/// </returns>
		private static string ExportToSnapshot(Workbook wb)
		{			
			string updatingStatusError = String.Empty;
			// The active sheet and selection are captured first because every sheet is activated
			// and selected below.
			Worksheet activeWorksheet = wb.ActiveSheet as Worksheet;
			Range savedSelection = AddinModule.CurrentInstance.ExcelApp.Selection as Range;

			// go through all worksheets in the file, remove formulas and dynamic components
			foreach (Worksheet ws in wb.Worksheets)
			{
				try
				{
					//1. Activate the worksheet
					ws.Activate();

					//2. Remove all formulas (values only)
					Range usedRange = ws.UsedRange;
					// Copy followed by paste-values over the same range replaces formulas with
					// their results and keeps the layout.
					usedRange.Copy(Type.Missing);
					usedRange.PasteSpecial(XlPasteType.xlPasteValues, XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);

					//3. Select cell A1
					Range range_A1 = usedRange.Cells[1, 1] as Range;
					if (range_A1 != null)
					{
						range_A1.Select();
					}

				}
				catch (Exception ex)
				{
					// Errors are collected per sheet so one failing sheet does not stop the rest;
					// an empty result means every sheet succeeded.
					updatingStatusError += Environment.NewLine + "worksheet " + ws.Name + " error: " + ex.Message;
					LogHelper.Write(DebugLogger.LogOutput.Exceptions, "worksheet " + ws.Name + Helpers.Helpers.FormatExceptionMessage(ex));
				}
			}
			// go back to the worksheet which was active before calling the macro
			if (activeWorksheet != null)
			{
				activeWorksheet.Activate();
			}
			// restore original selection after everything else is done
			if (savedSelection != null)
			{
				savedSelection.Select();
			}
			return updatingStatusError;
		}

		/// <summary>
		/// Check if object values is Excel simple error like #NA, #N/A, #DIV/0!
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		private static bool IsErrorCode(object v)
		{
			// Only boxed ints equal to one of the CVErrEnum codes count, so ordinary numbers,
			// which come back as doubles, never match.
			return v is int && Enum.IsDefined(typeof(CVErrEnum), v);
		}

		/// <summary>
		/// Check if values array contains Excel simple error like #NA, #N/A, #DIV/0!
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		private static bool ArrayHasErrorCode(object[] values)
		{
			foreach (object v in values)
			{
				if (IsErrorCode(v))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as one element is null; an empty array gives false.
		/// </summary>
		private static bool ArrayContainsNullValue(object[] values)
		{
			foreach (object v in values)
			{
				if (v == null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Emun for Excel simple errors like #NA, #N/A, #DIV/0!
		/// </summary>
		private enum CVErrEnum
		{
			/// <summary>
			/// These are the HRESULT-style codes by which Excel hands cell errors to managed code
			/// as ints.
			/// </summary>
			ErrDiv0 = unchecked((int)0x800A07D7),
			ErrNA = unchecked((int)0x800A07FA),
			ErrName = unchecked((int)0x800A07ED),
			ErrNull = unchecked((int)0x800A07D0),
			ErrNum = unchecked((int)0x800A07F4),
			ErrRef = unchecked((int)0x800A07E7),
			ErrValue = unchecked((int)0x800A07DF)
		}

		/// <summary>
		/// Get error wrapper for error code
		/// </summary>
		/// <returns></returns>
		private static System.Runtime.InteropServices.ErrorWrapper GetCVErr(CVErrEnum error)
		{
			// ErrorWrapper makes COM interop marshal the code back as a cell error value instead
			// of a plain number.
			return new System.Runtime.InteropServices.ErrorWrapper((int)error);
		}

		/// <summary>
		/// Checks if the workbook contains a worksheet with "ZBI_StaticExport" name defined
		/// </summary>
		/// <param name="wb"></param>
		/// <returns></returns>
		public static bool IsStaticExportDocument(Workbook wb)
		{
			if (wb == null)
			{
				return false;
			}
			// Sheets is indexed from 1, and chart sheets are skipped because only worksheets carry
			// the marker name.
			for (int i = 1; i <= wb.Sheets.Count; i++)
			{
				if (wb.Sheets[i] is Worksheet worksheet && MimeRo.Helpers.WorksheetHelpers.GetName(worksheet, "ZBI_StaticExport") != null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
