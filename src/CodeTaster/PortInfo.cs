using System;

namespace CodeTaster
{
	/// <summary>
	/// One port of Form1's input and output lists.
	/// </summary>
	public class PortInfo
	{
		public readonly string Name;
		public readonly int Msb;
		public readonly int Lsb;

		public PortInfo(string name, int msb, int lsb)
		{
			Name = name;
			Msb = msb;
			Lsb = lsb;
		}
	}
}
