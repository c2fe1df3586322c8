using System;
using System.ComponentModel;
using System.Drawing;

namespace CodeTaster
{
	public class Test : System.Windows.Forms.Form
	{
		public Test()
		{
			bool flag = false;
			// If InitializeComponent throws, the half-built form is disposed before the exception
			// leaves the constructor.
			try
			{
				this.InitializeComponent();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				IDisposable disposable = this.components;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			System.Drawing.Size size = new Size(300, 300);
			this.Size = size;
			this.Text = "Test";
			System.Windows.Forms.Padding padding = new System.Windows.Forms.Padding(0);
			this.Padding = padding;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

		protected override void Dispose(bool flag)
		{
			if (flag)
			{
				// The finally makes base.Dispose run even when disposing the components throws.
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

		private Container components;
	}
}
