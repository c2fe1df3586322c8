/*
 * A minimal Windows Forms window: the constructor sets up its component container and size, and
 * disposal releases that container before the base form cleans up.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace CodeTaster
{
	public class Test : System.Windows.Forms.Form
	{
		public Test()
		{
			// If InitializeComponent throws, the finally block disposes the half-built form while
			// the exception propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.Size = new Size(300, 300);
			this.Text = "Test";
			this.Padding = new System.Windows.Forms.Padding(0);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The base disposal still runs even if disposing the components throws.
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Created in InitializeComponent and disposed only when Dispose is called with disposing
		/// true.
		/// </summary>
		private Container components;
	}
}
