/*
 * Reports a failure raised while inserting a chart. An InsertionException is logged and its
 * prepared dialog text is shown to the user. Any other exception is logged in the general
 * exception format, and a wrong-input dialog opens on the help topic chosen from the chart task
 * and orientation.
 */
using System;
using System.Text;
using MimeRo.Forms;
using MimeRo.Forms.Help;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;

namespace MimeRo.ExceptionHandling
{
	internal class ExceptionHandler
	{
		internal static void HandleInsertionException(ChartTask chartTask, ChartOrientation chartOrientation, Exception e)
		{
			InsertionException insertionException = e as InsertionException;
			if (insertionException != null)
			{
				LogHelper.Write(DebugLogger.LogOutput.InsertionException, insertionException.ToString());
				new MessageBox(
					insertionException.DialogMessage,
					null
				).ShowDialog();
			}
			else
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
				new WrongInputData(HelpTopicsHelper.GetHelpTopicForChart(chartTask, chartOrientation)).ShowDialog();
			}
		}
	}

	internal class InsertionException : Exception
	{
		public string DialogMessage;

		public InsertionException(string dialogMessage)
			: base("Problem when inserting a chart")
		{
			this.DialogMessage = dialogMessage;
		}

		/// <summary>
		/// Joins the fixed base message and the dialog text on separate lines for the log.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder(Message);
			sb.Append(Environment.NewLine);
			sb.Append(DialogMessage);
			return sb.ToString();
		}
	}
}
