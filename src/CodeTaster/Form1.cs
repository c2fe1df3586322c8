using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CodeTaster
{
	/// <summary>
	/// The program's start and the state that Extract shares: the folder of the chosen file and
	/// the input and output ports shown.
	/// </summary>
	public class Form1
	{
		public static string path_name;
		public static List<PortInfo> in_port_info = new List<PortInfo>();
		public static List<PortInfo> out_port_info = new List<PortInfo>();

		[STAThread]
		static void Main()
		{
			Application.Run(new Extract());
		}
	}
}
