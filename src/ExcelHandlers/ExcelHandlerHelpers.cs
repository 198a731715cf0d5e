/*
 * Wraps Excel application state for the add-in. StatusBar forces the status bar visible and later
 * hands it back. EventHandleWrapper runs an event handler only when an active workbook exists (if
 * one is required) and logs errors rather than throwing them. WorksheetCopyInfo takes a snapshot
 * of a worksheet's custom properties, id and name. CalculationEngineChecker finds, enables or adds
 * the calculation engine add-in once and shows a help dialog on failure, and ExcelState turns off
 * screen updating and automatic calculation and later puts back only what it changed.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using MimeRo.Forms;
using MimeRo.Forms.Help;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Logging;

namespace MimeRo.ExcelHandlers
{
	using Helpers = MimeRo.Helpers.Helpers;

	/// <summary>
	/// Construct before a long task and call RestoreStatusBar afterwards on the same instance,
	/// since only that instance holds the visibility setting recorded at construction.
	/// </summary>
	internal class StatusBar
	{
		private readonly bool displayStatusBar;

		public StatusBar()
		{
			// Read before forcing the bar on; reading it after the next line would always record
			// true.
			this.displayStatusBar = AddinModule.CurrentInstance.ExcelApp.DisplayStatusBar;
			AddinModule.CurrentInstance.ExcelApp.DisplayStatusBar = true;
		}

		public StatusBar(string message) : this()
		{
			SetMessage(message);
		}

		public void SetMessage(string message)
		{
			AddinModule.CurrentInstance.ExcelApp.StatusBar = message;
		}

		public void RestoreStatusBar()
		{
			AddinModule.CurrentInstance.ExcelApp.DisplayStatusBar = this.displayStatusBar;
			// Assigning false hands the status bar text back to Excel instead of leaving the last
			// message on screen.
			AddinModule.CurrentInstance.ExcelApp.StatusBar = false;
		}
	}

	internal class EventHandleWrapper
	{
		/// <summary>
		/// Exceptions from the handler or from logging are caught and logged, so no error reaches
		/// the caller, and the "exited" line is skipped in that case. With shouldHaveActiveWorkbook
		/// false the handler runs even when no workbook is active.
		/// </summary>
		public static void HandleEvent(Handle handle, bool shouldHaveActiveWorkbook, string eventText, bool shouldLog = true)
		{
			try
			{
				if (shouldLog)
				{
					LogHelper.Write(DebugLogger.LogOutput.Events, eventText + " entered");
				}
				Workbook workbook = WorkbookHelpers.GetActiveWorkbook();
				if (shouldHaveActiveWorkbook && workbook == null)
				{
					// in some cases, the activeworkbook is not available.
					LogHelper.Write(DebugLogger.LogOutput.Events, "Active Workbook not available.");
				}
				else
				{
					handle();
				}
				if (shouldLog)
				{
					LogHelper.Write(DebugLogger.LogOutput.Events, eventText + " exited");
				}
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}
		}
	}

	/// <summary>
	///     This class is used to temporary save visualized information to be used for replacing charts in VI01-04 files
	/// </summary>
	public class WorksheetCopyInfo
	{
		public readonly Dictionary<string, string> customProperties;
		public readonly string id;
		public readonly string name;

		public WorksheetCopyInfo(Worksheet worksheet)
		{
			customProperties = new Dictionary<string, string>();
			// Dictionary.Add throws if two properties share a name, and nothing here catches it.
			foreach (CustomProperty property in worksheet.CustomProperties)
			{
				customProperties.Add(property.Name, property.Value);
			}
			LogHelper.Write(
				DebugLogger.LogOutput.CurrentDevelopment,
				"Custom properties count in worksheetinfo " + customProperties.Count
			);
			// id is null when no worksheet id is found.
			id = WorksheetHelpers.GetWorksheetID(worksheet)?.Value;
			name = WorksheetHelpers.GetWorksheetName(worksheet);
		}
	}

	/// <summary>
	/// Call Check once the add-in list is available; later calls on the same instance return at
	/// once.
	/// </summary>
	public class CalculationEngineChecker
	{
		private readonly AddIns addIns;
		private bool checkDone;

		public CalculationEngineChecker(AddIns addIns)
		{
			this.addIns = addIns;
		}

		public void Check()
		{
			if (checkDone)
			{
				return;
			}

			// Built before the try block, so a failure here propagates and leaves checkDone false,
			// letting the next call try again.
			MessageBoxWithLink message = GenerateMessage();

			try
			{
				AddIn calculationEngineAddIn = GetCalculationEngineAddIn();

				if (calculationEngineAddIn != null)
				{
					LogHelper.Write(DebugLogger.LogOutput.Events, "CALCULATION ENGINE FOUND: "
						+ calculationEngineAddIn.Title);

					if (!calculationEngineAddIn.Installed)
					{
						LogHelper.Write(DebugLogger.LogOutput.Other, "Calculation engine disabled.");

						calculationEngineAddIn.Installed = true;

						// Installed is read back after setting it, because the assignment can
						// leave the add-in disabled without throwing.
						if (!calculationEngineAddIn.Installed)
						{
							LogHelper.Write(DebugLogger.LogOutput.Other, "Could not enable Calculation engine.");

							message.ShowDialog();
						}
					}
				}
				else
				{
					LogHelper.Write(DebugLogger.LogOutput.Other, "Calculation engine not found.");

					AddCalculationEngineAddIn();

					// AddCalculationEngineAddIn logs and swallows its own errors, so success is
					// judged only by looking the add-in up again.
					AddIn addIn = GetCalculationEngineAddIn();

					if (addIn == null || !addIn.Installed)
					{
						LogHelper.Write(DebugLogger.LogOutput.Other, "Could not add or enable Calculation engine.");

						message.ShowDialog();
					}
				}
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with checking for calculation engine.");
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}

			// Set even after a caught exception, so a failed check is not repeated by this
			// instance.
			checkDone = true;
		}

		/// <summary>
		/// Returns the first add-in whose title matches, or null when the list is null or nothing
		/// matches.
		/// </summary>
		public AddIn GetCalculationEngineAddIn()
		{
			if (addIns != null)
			{
				foreach (AddIn addIn in addIns)
				{
					if (AddinIsCalculationEngine(addIn.Title))
					{
						return addIn;
					}
				}
			}
			return null;
		}

		private static MessageBoxWithLink GenerateMessage()
		{
			MessageBoxWithLink message = new MessageBoxWithLink(
				Notifications.CalculationEngineTitle,
				Notifications.CalculationEngineMessage,
				"http://support.vendor.example/installation-troubleshooting/",
				Notifications.CalculationEngineLink,
				null
			)
			{
				Topmost = true
			};
			return message;
		}

		/// <summary>
		/// Compares the title, ignoring case, against four fixed names.
		/// </summary>
		private static bool AddinIsCalculationEngine(string addinName)
		{
			return addinName.ToUpperInvariant()
					.Equals("RALTETRA CALCULATION ENGINE", System.StringComparison.CurrentCultureIgnoreCase)
				|| addinName.ToUpperInvariant()
					.Equals("RALTETRA VIEWER CALCULATION ENGINE", System.StringComparison.CurrentCultureIgnoreCase)
				|| addinName.ToUpperInvariant()
					.Equals("ADXLOADER.RALTETRA", System.StringComparison.CurrentCultureIgnoreCase)
				|| addinName.ToUpperInvariant()
					.Equals("ADXLOADER64.RALTETRA", System.StringComparison.CurrentCultureIgnoreCase);
		}

		private static void AddCalculationEngineAddIn()
		{
			try
			{
				// The loader file is chosen to match the bitness of the running process.
				string calculationEngineFileName = System.Environment.Is64BitProcess ? "adxloader64.MimeRo.dll" : "adxloader.MimeRo.dll";
				string calculationEnginePath = System.IO.Path.Combine(FilesystemHelpers.GetInstallDirectoryPath(), calculationEngineFileName);
				LogHelper.Write(DebugLogger.LogOutput.Events,
					"try to add an Calculation engine addIn: " + calculationEnginePath);
				// The second argument to Add asks Excel to copy the file; Installed is then set so
				// the add-in loads.
				AddinModule.CurrentInstance.ExcelApp.AddIns
					.Add(calculationEnginePath, true)
					.Installed = true;
				LogHelper.Write(DebugLogger.LogOutput.Events, "CALCULATION ENGINE ADDED");
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}
		}
	}

	public class ExcelState
	{
		private XlCalculation calculation;
		private bool screenUpdating;
		/// <summary>
		/// Each saved flag records that this instance changed the setting, so restore touches only
		/// settings it changed itself.
		/// </summary>
		private bool screenUpdatingSaved;
		private bool calculationSaved;

		/// <summary>
		/// Pair with RestoreCalculationsAndScreenUpdating on the same instance.
		/// </summary>
		public void DisableCalulationsAndScreenUpdating()
		{
			DisableScreenUpdating();
			DisableCalculations();
		}

		public void DisableScreenUpdating()
		{
			try
			{
				screenUpdating = AddinModule.CurrentInstance.ExcelApp.ScreenUpdating;
				if (screenUpdating)
				{
					AddinModule.CurrentInstance.ExcelApp.ScreenUpdating = false;
					screenUpdatingSaved = true;
				}
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}
		}

		public void DisableCalculations()
		{
			try
			{
				calculation = AddinModule.CurrentInstance.ExcelApp.Calculation;
				// Only automatic mode is switched; semi-automatic, for example, stays as it is,
				// calculationSaved stays false and RestoreCalculations does nothing.
				if (calculation == XlCalculation.xlCalculationAutomatic)
				{
					AddinModule.CurrentInstance.ExcelApp.Calculation = XlCalculation.xlCalculationManual;
					calculationSaved = true;
				}
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}
		}

		public void RestoreCalculationsAndScreenUpdating()
		{
			// Restores in the reverse order of the disable calls.
			RestoreCalculations();
			RestoreScreenUpdating();
		}

		public void RestoreScreenUpdating()
		{
			try
			{
				// in some cases when something goes wrong it will be still set to false
				// so forcing the restore..
				if (screenUpdatingSaved)
				{
					AddinModule.CurrentInstance.ExcelApp.ScreenUpdating = screenUpdating;
				}
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}
		}

		public void RestoreCalculations()
		{
			try
			{
				if (calculationSaved)
				{
					AddinModule.CurrentInstance.ExcelApp.Calculation = calculation;
				}
			}
			catch (System.Exception e)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
			}
		}
	}
}
