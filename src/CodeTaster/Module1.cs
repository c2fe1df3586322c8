using System;
using System.Data;

namespace CodeTaster
{
	public class Module1
	{
		/// <summary>
		/// The value of one range bound as written in the file, such as 7 or 8-1. A bound that
		/// cannot be worked out, such as a parameter name, gives 0, and the user sets the range
		/// with modify.
		/// </summary>
		public static int evaluate(string bound)
		{
			try{
				return Convert.ToInt32(new DataTable().Compute(bound, ""));
			}catch (Exception){
				return 0;
			}
		}
	}
}
