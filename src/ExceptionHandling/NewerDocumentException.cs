/*
 * Exception type carrying only a message, passed to the base Exception.
 */
using System;

namespace MimeRo.src.ExceptionHandling
{
	internal class NewerDocumentException : Exception
	{
		public NewerDocumentException(string message)
			: base(message)
		{
		}
	}
}
