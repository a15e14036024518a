/*
 * Carries one exception, given at construction and exposed read-only, as event data.
 */
using System;

namespace DevAge
{
	public class ExceptionEventArgs : System.EventArgs
	{
		private Exception mException;
		public ExceptionEventArgs(Exception ex)
		{
			this.mException = ex;
		}

		public Exception Exception
		{
			get
			{
				return mException;
			}
		}
	}
}
