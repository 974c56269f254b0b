#region Using directives

using System;

#endregion






namespace DRAVEVIO.PCM.ObjectTypes.FI.RET
{

	/// <summary>
	/// Static helper class
	/// </summary>
	public class Helper
	{
		
		/// <summary>
		/// Returns all exceptions (message string) in one string
		/// 
		/// parameters:
		/// 
		///		exception:		Exception data
		///		
		/// returns:	string containing the exceptions in format:
		/// 
		/// "Exception 1. message \n
		///  Exception 2. message \n
		///  ......."
		/// 
		/// </summary>
		static public string GetInnerErrors(System.Exception exception) 
		{
			string errorMessageList = "";

			// A null exception returns an empty string; an outer-to-inner chain is walked in
			// order.
			while(exception != null)
			{
				// Empty messages are skipped.
				if(errorMessageList.Equals("") && !exception.Message.Equals(""))
				{
					errorMessageList = exception.Message + "\n";
				}
				// check that there is the actual error message
				else if(!exception.Message.Equals(""))
				{
					// The first message already ends in a newline, so messages "A" then "B" give
					// "A\n\nB"; later ones are separated by a single newline.
					errorMessageList = errorMessageList + "\n" + exception.Message;

				}
				exception = exception.InnerException;
			}

			return errorMessageList;
		
		}	
		
	}
}
