/*
 * Lets the user pick a Verilog file, reads the module and port declarations of every module in it,
 * and writes a test bench that wraps the module of the first entry found. redo turns the file into
 * space-separated tokens and walks them with a set of flags. It fills port_list with one entry per
 * module, followed by that module's ports. disp_list then mirrors port_list line for line into
 * variableList and copies the input and output ports into Form1.in_port_info and
 * Form1.out_port_info. The port modifier group lets the user mark ports for use or as the clock
 * and change their bit range, and generate_code joins template_1.ct, generated wires and an
 * instance line, template_2.ct and the module's own source into the chosen file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using Regression.Core;

namespace CodeTaster
{
	/// <summary>
	/// Extractの概要の説明です。
	/// </summary>
	public class Extract : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox variableList;
		private System.Windows.Forms.CheckBox useBox;
		private System.Windows.Forms.CheckBox clockBox;
		private System.Windows.Forms.TextBox portName;
		private System.Windows.Forms.TextBox msbBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox lsbBox;
		private System.Windows.Forms.Button modifyButton;
		private System.Windows.Forms.Button redoButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox fileName;
		private System.Windows.Forms.Button fileButton;
		private System.Windows.Forms.Button colseButton;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parsed entries in file order: a module entry with an empty Name, then that module's
		/// ports; positions match the lines of variableList.
		/// </summary>
		portList port_list;
		string   file_name;
		/// <summary>
		/// Index last read from variableList.SelectedIndex, used by modifyButton_Click; -1 means no
		/// line is selected.
		/// </summary>
		int      last_selected;
		/// <summary>
		/// Set by button1_Click and exposed through Generated.
		/// </summary>
		bool     generated;

		/// <summary>
		/// Opens the file dialog at once; if it is cancelled the form starts with an empty list.
		/// </summary>
		public Extract()
		{
			InitializeComponent();

			port_list = new portList();
			do_extract();
		}

		public Extract(System.IO.StreamReader file)
		{
			InitializeComponent();

			port_list = new portList();
			do_extract();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.variableList = new System.Windows.Forms.ListBox();
			this.useBox = new System.Windows.Forms.CheckBox();
			this.clockBox = new System.Windows.Forms.CheckBox();
			this.portName = new System.Windows.Forms.TextBox();
			this.msbBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lsbBox = new System.Windows.Forms.TextBox();
			this.modifyButton = new System.Windows.Forms.Button();
			this.redoButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.fileName = new System.Windows.Forms.TextBox();
			this.fileButton = new System.Windows.Forms.Button();
			this.colseButton = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// variableList
			// 
			this.variableList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.variableList.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.variableList.FormattingEnabled = true;
			this.variableList.ItemHeight = 18;
			this.variableList.Location = new System.Drawing.Point(3, 91);
			this.variableList.Name = "variableList";
			this.variableList.Size = new System.Drawing.Size(571, 238);
			this.variableList.TabIndex = 0;
			this.variableList.SelectedIndexChanged += new System.EventHandler(this.variableList_SelectedIndexChanged);
			this.variableList.DoubleClick += new System.EventHandler(this.variableList_DoubleClicked);
			// 
			// useBox
			// 
			this.useBox.AutoSize = true;
			this.useBox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.useBox.Location = new System.Drawing.Point(163, 20);
			this.useBox.Name = "useBox";
			this.useBox.Size = new System.Drawing.Size(57, 22);
			this.useBox.TabIndex = 1;
			this.useBox.Text = "use";
			this.useBox.UseVisualStyleBackColor = true;
			this.useBox.CheckedChanged += new System.EventHandler(this.useBox_CheckedChanged);
			// 
			// clockBox
			// 
			this.clockBox.AutoSize = true;
			this.clockBox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.clockBox.Location = new System.Drawing.Point(226, 20);
			this.clockBox.Name = "clockBox";
			this.clockBox.Size = new System.Drawing.Size(77, 22);
			this.clockBox.TabIndex = 2;
			this.clockBox.Text = "clock";
			this.clockBox.UseVisualStyleBackColor = true;
			this.clockBox.CheckedChanged += new System.EventHandler(this.clockBox_CheckedChanged);
			// 
			// portName
			// 
			this.portName.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.portName.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.portName.Location = new System.Drawing.Point(57, 18);
			this.portName.Name = "portName";
			this.portName.ReadOnly = true;
			this.portName.Size = new System.Drawing.Size(100, 26);
			this.portName.TabIndex = 3;
			// 
			// msbBox
			// 
			this.msbBox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.msbBox.Location = new System.Drawing.Point(338, 18);
			this.msbBox.Name = "msbBox";
			this.msbBox.Size = new System.Drawing.Size(52, 26);
			this.msbBox.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(303, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 18);
			this.label1.TabIndex = 5;
			this.label1.Text = "msb";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(396, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 18);
			this.label2.TabIndex = 7;
			this.label2.Text = "lsb";
			// 
			// lsbBox
			// 
			this.lsbBox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lsbBox.Location = new System.Drawing.Point(431, 18);
			this.lsbBox.Name = "lsbBox";
			this.lsbBox.Size = new System.Drawing.Size(52, 26);
			this.lsbBox.TabIndex = 6;
			// 
			// modifyButton
			// 
			this.modifyButton.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.modifyButton.Location = new System.Drawing.Point(489, 18);
			this.modifyButton.Name = "modifyButton";
			this.modifyButton.Size = new System.Drawing.Size(76, 25);
			this.modifyButton.TabIndex = 8;
			this.modifyButton.Text = "modify";
			this.modifyButton.UseVisualStyleBackColor = true;
			this.modifyButton.Click += new System.EventHandler(this.modifyButton_Click);
			// 
			// redoButton
			// 
			this.redoButton.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.redoButton.Location = new System.Drawing.Point(169, 12);
			this.redoButton.Name = "redoButton";
			this.redoButton.Size = new System.Drawing.Size(62, 25);
			this.redoButton.TabIndex = 9;
			this.redoButton.Text = "redo";
			this.redoButton.UseVisualStyleBackColor = true;
			this.redoButton.Click += new System.EventHandler(this.redoButton_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(3, 21);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 18);
			this.label3.TabIndex = 10;
			this.label3.Text = "port";
			// 
			// fileName
			// 
			this.fileName.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.fileName.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.fileName.Location = new System.Drawing.Point(67, 12);
			this.fileName.Name = "fileName";
			this.fileName.ReadOnly = true;
			this.fileName.Size = new System.Drawing.Size(99, 26);
			this.fileName.TabIndex = 11;
			// 
			// fileButton
			// 
			this.fileButton.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.fileButton.Location = new System.Drawing.Point(3, 10);
			this.fileButton.Name = "fileButton";
			this.fileButton.Size = new System.Drawing.Size(58, 28);
			this.fileButton.TabIndex = 12;
			this.fileButton.Text = "file";
			this.fileButton.UseVisualStyleBackColor = true;
			this.fileButton.Click += new System.EventHandler(this.fileButton_Click);
			// 
			// colseButton
			// 
			this.colseButton.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.colseButton.Location = new System.Drawing.Point(495, 12);
			this.colseButton.Name = "colseButton";
			this.colseButton.Size = new System.Drawing.Size(76, 25);
			this.colseButton.TabIndex = 13;
			this.colseButton.Text = "close";
			this.colseButton.UseVisualStyleBackColor = true;
			this.colseButton.Click += new System.EventHandler(this.colseButton_Click);
			// 
			// button1
			// 
			this.button1.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button1.Location = new System.Drawing.Point(260, 12);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(207, 25);
			this.button1.TabIndex = 14;
			this.button1.Text = "generate test bench";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox1.Controls.Add(this.modifyButton);
			this.groupBox1.Controls.Add(this.useBox);
			this.groupBox1.Controls.Add(this.clockBox);
			this.groupBox1.Controls.Add(this.portName);
			this.groupBox1.Controls.Add(this.msbBox);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.lsbBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(3, 44);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(568, 51);
			this.groupBox1.TabIndex = 15;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "port modifier";
			this.groupBox1.Visible = false;
			// 
			// Extract
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(575, 329);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.colseButton);
			this.Controls.Add(this.fileButton);
			this.Controls.Add(this.fileName);
			this.Controls.Add(this.redoButton);
			this.Controls.Add(this.variableList);
			this.Name = "Extract";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "CodeTaster V1.00: Test Bench Generator";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Leaves port_list and the display untouched when the dialog is cancelled.
		/// </summary>
		private void do_extract(){

			file_name = set_file();
			if (file_name == ""){
				return;
			}
			port_list = redo();
			disp_list();
		}

		/// <summary>
		/// Returns the full path of the chosen file, or "" when the dialog is not confirmed; also
		/// shows the bare file name and stores the folder in Form1.path_name.
		/// </summary>
		private string set_file()
		{
			string filename = null;
			OpenFileDialog ofile = null;
			ofile = new OpenFileDialog();
			ofile.Filter = "Verilog (*.v)|*.v|all files (*.*)|*.*";
			if (ofile.ShowDialog() != DialogResult.OK){
				return "";
			}

			filename = ofile.FileName;
			// For a path such as C:\work\top.v the substring from the last separator is \top.v,
			// and the next line drops that separator to show top.v.
			fileName.Text = filename.Substring( filename.LastIndexOf(Path.DirectorySeparatorChar));
			fileName.Text = fileName.Text.Substring(1);
			// Here C:\work, later the starting folder of the save dialog.
			Form1.path_name =  filename.Substring( 0, filename.LastIndexOf(Path.DirectorySeparatorChar));
			return filename;
		}

		/// <summary>
		/// Rebuilds port_list from file_name. Module entries come from the token after "module",
		/// port entries from names after input, output or inout up to the next semicolon, and clock
		/// flags from the token after posedge or negedge.
		/// </summary>
		private portList redo(){
			StreamReader file = null;
			string file_data = "";
			string s;
			string[] ss;
			string module_name = null;
			string io_key = null;
			portItem item;
			int msb = 0, lsb = 0;
			int i;
			bool get_module_name,get_msb,get_lsb,in_comment_block, comment_line, get_port_def, get_clock;
		
			// Clearing first means a redo replaces earlier results rather than adding to them.
			port_list.Items.Clear();
			file = new StreamReader(file_name);
			while ((s = file.ReadLine()) != null){
				s = s.Replace('\t',' ');
				// Spaces inside brackets are dropped, so a range such as [8 - 1:0] keeps one
				// token for each bound.
				s = Regex.Replace(s, @"\[[^\]]*\]", m => m.Value.Replace(" ", ""));
				// Commas and parentheses become separators, so "module m(input a, b)" yields the
				// tokens module, m, input, a, b.
				s = s.Replace(',',' ');
				s = s.Replace('(',' ');
				s = s.Replace(')',' ');
				// A semicolon becomes a marker token that ends a port declaration; brackets and
				// colons are padded so each is a token of its own.
				s = s.Replace(";"," _end_of_key_ ");
				s = s.Replace("["," [ ");
				s = s.Replace(":"," : ");
				s = s.Replace("]"," ] ");
				// The line-end marker lets a // comment stop at the end of its line after all
				// lines are joined into one string.
				file_data = file_data + s + " _end_of_line_ ";
			}
			file.Close();

			// Runs of spaces give empty tokens, which the loop skips. Example: "input [7:0] a, b;"
			// yields input, [, 7, :, 0, ], a, b, _end_of_key_.
			ss = file_data.Split(' ');

			in_comment_block = false;
			comment_line = false;
			get_module_name  = false;
			get_msb  = false;
			get_lsb  = false;
			get_port_def  = false;
			get_clock  = false;
			for ( i = 0; i < ss.Length; i++){
				if (ss[i] == ""){
					continue;
				}
				if (in_comment_block && !comment_line){
					if (ss[i] == "*/"){
						in_comment_block = false;
						continue;
					}
				}
				if (comment_line && !in_comment_block){
					if (ss[i] == "_end_of_line_"){
						comment_line = false;
						continue;
					}
				}
				if (in_comment_block || comment_line){
					continue;
				}
				if (ss[i] == "/*"){
					in_comment_block = true;
					continue;
				}
				if (ss[i] == "//"){
					comment_line = true;
					continue;
				}
				if (ss[i] == "_end_of_line_"){
					continue;
				}

				// The token after "module" is the module name; its entry has an empty io key and
				// port name, which disp_list uses to show it as a module line.
				if (get_module_name){
				item = new portItem(ss[i], "", "", 0, 0, false, false);
				port_list.Add( item);
				module_name = ss[i];
				get_module_name = false;
				continue;
				}

				// The token after "[" is always taken as the msb and the one after ":" as the lsb,
				// each passed through Module1.evaluate; for the example above msb is 7 and lsb 0.
				if (get_msb){
					get_msb = false;
					msb = Module1.evaluate( ss[i]);
					continue;
				}

				if (get_lsb){
					get_lsb = false;
					lsb = Module1.evaluate( ss[i]);
					continue;
				}

				if (ss[i] == "module"){
					get_module_name = true;
					continue;
				}

				if (ss[i] == "input" || ss[i] == "output" || ss[i] == "inout"){
					io_key = ss[i];
					// A declaration with no range keeps 0 and 0, and a range applies to every name
					// after it up to the semicolon, so a and b both get [7:0].
					msb = 0; lsb = 0;
					get_port_def = true;
					continue;
				}

				if (get_port_def){
					if (ss[i] == "_end_of_key_"){
						get_port_def = false;
						continue;
					}

					if (ss[i] == "["){
						get_msb = true;
						continue;
					}

					if (ss[i] == ":"){
						get_lsb = true;
						continue;
					}

					if (ss[i] == "]"){
						continue;
					}

					// Type words between the direction and the names are skipped; every other
					// token until the semicolon becomes a port of the current module.
					if (ss[i] == "reg" || ss[i] == "wire" || ss[i] == "signed" || ss[i] == "unsigned"){
						continue;
					}
					item = new portItem(module_name, io_key, ss[i], msb, lsb, false, false);
					port_list.Add( item);
					continue;
				}

				if (ss[i] == "posedge" || ss[i] == "negedge"){
					get_clock = true;
					continue;
				}

				// Marks the first port of the current module whose name matches the token after
				// the edge keyword; a name not yet in port_list for that module changes nothing.
				if (get_clock){
					foreach (portItem cur_item in port_list.Items){
						if (cur_item.Name == ss[i]){
							if (cur_item.Module_Name == module_name){
								cur_item.Is_clock = true;
								break;
							}
						}
					}
					get_clock = false;
					continue;
				}
			}
			return port_list;
	}

		/// <summary>
		/// Rebuilds variableList with one line per port_list entry in the same order, so a list
		/// index can be used directly as a port_list index.
		/// </summary>
		private void disp_list()
		{
			string mark;
			variableList.Items.Clear();
			Form1.in_port_info.Clear();
			Form1.out_port_info.Clear();
			foreach (portItem item in port_list.Items){
				if (item.Selected){
					mark = "use =>";
				}else{
					mark = "      ";
				}
				// The clock mark replaces the use mark when both flags are set.
				if (item.Is_clock){
					mark = "clk =>";
				}
				if (item.Name == ""){
					variableList.Items.Add(String.Format("module {0}",item.Module_Name));
				}else{
					// A port with msb and lsb both 0 is shown without a range, the same as a
					// one-bit port.
					if (item.Msb != 0 || item.Lsb != 0){
						variableList.Items.Add(String.Format("{0} {1} [{2}:{3}] {4} ", mark,item.Io_Key,item.Msb,item.Lsb,item.Name));
					}else{
						variableList.Items.Add(String.Format("{0} {1} {2} ",           mark,item.Io_Key,item.Name));
					}
					// Every input and output of every module is copied, marked or not; inout ports
					// are shown but go to neither list.
					PortInfo portinfo = new PortInfo( item.Name, item.Msb, item.Lsb);
					if (item.Io_Key == "input" ){
						Form1.in_port_info.Add( portinfo);
					}
					if (item.Io_Key == "output"){
						Form1.out_port_info.Add( portinfo);
					}
				}
			}
		}

		/// <summary>
		/// Writes the test bench for the module of port_list's first entry, then closes the form; a
		/// cancelled save dialog writes nothing.
		/// </summary>
		private void generate_code()
		{
			StreamWriter code_file = null;
			string code_line = null;
			int in_port_last_bit, in_port_index;
			int out_port_last_bit, out_port_index;
			string port_str;
			string[] file_words;

			StreamReader file2 = null;
			string file_str;
			bool found;
			bool get_module_name;
			bool in_comment_block, comment_line;

			System.Windows.Forms.SaveFileDialog sfile = null;

			file_str  = null;
			file2     = null;
			port_str  = null;
			code_line = null;
			file_words = null;

			// Nothing is generated, and no file is made, until a file with a module has been read.
			if (port_list.Items.Count == 0){
				return;
			}

			sfile = new SaveFileDialog();
			sfile.InitialDirectory = Form1.path_name;
			sfile.Filter = "Verilog(*.v)|*.v";
			sfile.FileName = "CodeTaster.v";
			sfile.Title = "file to save the Test Bench code";
			if (sfile.ShowDialog() != DialogResult.OK){
				return;
			}

			// Output order: template_1.ct, wires and the instance, template_2.ct, the module
			// source, and a closing endmodule.
			code_file = new StreamWriter(sfile.FileName);
			// The templates are read from beside the program, whatever the working folder is.
			string template_dir = Path.GetDirectoryName(typeof(Extract).Assembly.Location);
			file2     = new StreamReader(Path.Combine(template_dir, "template_1.ct"));
			while (true){
				code_line = file2.ReadLine();
				if (code_line == null){
					break;
				}
				code_file.WriteLine( code_line);
			}

			code_file.WriteLine("// ============================");
			code_file.WriteLine("// test module definition start");

			in_port_last_bit = -1;
			out_port_last_bit = -1;
			in_port_index = 0;
			out_port_index = 0;
			// The instance is given the same name as its module, e.g. "\tcounter counter (".
			port_str = String.Format("\t{0} {0} (",port_list.Items[0].Module_Name);
			foreach (portItem item in port_list.Items)
			{
				// Only the ports of the module under test are connected.
				if (item.Module_Name != port_list.Items[0].Module_Name){
					continue;
				}
				if (item.Io_Key == "input"){
					int	in_port_all = Math.Abs(item.Msb-item.Lsb)+1;
					// A clock port that is also marked for use stays a clock, as the list shows it.
					if (item.Selected && !item.Is_clock){
						int	in_port_first_bit;
						int	in_port_count = Math.Abs(item.Msb-item.Lsb)+1;
						// in_port_last_bit is the last bit of module_in used so far, starting at -1;
						// for a first selected port [3:0] the slice is module_in[3:0], and a
						// following one-bit port takes module_in[4].
						in_port_first_bit = in_port_last_bit + 1;
						in_port_last_bit = in_port_last_bit + in_port_count;
						
						if (in_port_count == 1){
							code_file.WriteLine( String.Format( "	wire _in_{0} = module_in[{1}];",in_port_index, in_port_last_bit));
						}else{
							code_file.WriteLine( String.Format( "	wire [{0}:0] _in_{1} = module_in[{2}:{3}];",in_port_count-1,in_port_index,in_port_last_bit,in_port_first_bit));
						}
					}else{
						// An unmarked input gets a wire that nothing drives; a clock input gets no
						// wire and is tied to clock below.
						if (!item.Is_clock){
							if (in_port_all == 1){
								code_file.WriteLine( String.Format( "	wire _in_{0};",in_port_index));
							}else{
								code_file.WriteLine( String.Format( "	wire [{0}:0] _in_{1};",in_port_all-1,in_port_index));
							}
						}
					}
					// A comma goes before every connection except the first, found by whether
					// port_str still ends with the opening parenthesis.
					if (!port_str.EndsWith("(")){
						port_str = port_str + ",";
					}

					if (item.Is_clock){
						port_str = port_str + String.Format(".{0}(clock)",item.Name);
					}else{
						port_str = port_str + String.Format(".{0}(_in_{1})",item.Name,in_port_index);
						in_port_index = in_port_index + 1;
					}
				}
				if (item.Io_Key == "output"){
					int	out_port_all = Math.Abs(item.Msb-item.Lsb)+1;

					// Marked outputs fill module_out upward from bit 0 like inputs: a first marked
					// [7:0] output drives module_out[7:0] and a following one-bit output drives
					// module_out[8]. Unmarked outputs get a wire that is left unused.
					if (item.Selected){
						int	out_port_first_bit;
						int	out_port_count = Math.Abs(item.Msb-item.Lsb)+1;
						out_port_first_bit = out_port_last_bit + 1;
						out_port_last_bit = out_port_last_bit + out_port_count;
						
						if (out_port_count == 1){
							code_file.WriteLine( String.Format( "	wire _out_{0};",out_port_index));
							code_file.WriteLine( String.Format( "	assign module_out[{0}] = _out_{1};",out_port_last_bit,out_port_index));
						}else{
							code_file.WriteLine( String.Format( "	wire [{0}:0] _out_{1};",out_port_count-1,out_port_index));
							code_file.WriteLine( String.Format( "	assign module_out[{0}:{1}] = _out_{2};",out_port_last_bit,out_port_first_bit,out_port_index));
						}
					}else{
						if (out_port_all == 1){
							code_file.WriteLine( String.Format( "	wire _out_{0};",out_port_index));
						}else{
							code_file.WriteLine( String.Format( "	wire [{0}:0] _out_{1};",out_port_all-1,out_port_index));
						}
					}
					if (!port_str.EndsWith("(")){
						port_str = port_str + ",";
					}
					port_str = port_str + String.Format(".{0}(_out_{1})",item.Name,out_port_index);
					out_port_index = out_port_index + 1;
				}
			}
			// Closes the instance line, e.g. "\tcounter counter
			// (.clk(clock),.en(_in_0),.q(_out_0));".
			code_file.WriteLine( port_str + ");");
			code_file.WriteLine("// test module definition end");
			code_file.WriteLine("// ==========================");


			file2.Close();
			file2 = new StreamReader(Path.Combine(template_dir, "template_2.ct"));
			while (true){
				code_line = file2.ReadLine();
				if (code_line == null){
					break;
				}
				code_file.WriteLine( code_line);
			}
			code_file.WriteLine("// ==========================");
			code_file.WriteLine("//  test module is following ");
			code_file.WriteLine("// ==========================");


			file2.Close();
			// Copies the source lines of the module under test, from its module line up to the
			// line before its endmodule.
			file2 = new StreamReader(file_name);
			found = false;
			get_module_name = false;
			in_comment_block = false;
			while (true){
				code_line = file2.ReadLine();
				file_str = code_line;
				if (file_str == null){
					break;
				}
				file_str = file_str.Replace('\t',' ');
				file_str = file_str.Replace('(',' ');
				file_words = file_str.Split(' ');
				comment_line = false;
				for ( int i=0; i < file_words.Length; i++){
					
					if (!in_comment_block && file_words[i] == "//"){
						comment_line = true;
						continue;
					}
					if (in_comment_block && file_words[i] == "*/"){
						in_comment_block = false;
					}
					if (!comment_line && file_words[i] == "/*"){
						in_comment_block = true;
					}
					if (comment_line || in_comment_block){
						continue;
					}

					// Clearing found here drops the endmodule line itself, which is why one is
					// written after the loop.
					if (file_words[i] == "endmodule"){
						found = false;
						continue;
					}
					// found turns on when the word after "module" matches the module name, so the
					// header line itself is copied.
					if (get_module_name){
						if (file_words[i] == port_list.Items[0].Module_Name){
							found = true;
						}
					}
					get_module_name = false;
					if (file_words[i] == "module"){
						get_module_name = true;
						continue;
					}
					get_module_name = false;
				}

				// A line is written exactly as read, tabs and parentheses included, while found is
				// true after its words are scanned.
				if (found){
					code_file.WriteLine( code_line);
				}
			}
			code_file.WriteLine("endmodule");
			code_file.Close();
			Close();
	}

		/// <summary>
		/// Tells the caller whether generate test bench was clicked; button1_Click sets it after
		/// generate_code returns.
		/// </summary>
		public bool Generated
		{
			get
			{
				return generated;
			}
			set
			{
				generated = value;
			}
		}

		/// <summary>
		/// Setting the check boxes here fires their CheckedChanged handlers, which keep use and
		/// clock from both being checked.
		/// </summary>
		private void disp_port( portItem item)
		{
			portName.Text = item.Name;
			useBox.Checked = item.Selected;
			clockBox.Checked = item.Is_clock;
			msbBox.Text = String.Format("{0}", item.Msb);
			lsbBox.Text = String.Format("{0}", item.Lsb);
		}

		/// <summary>
		/// Shows the clicked entry in the port modifier group and makes the group visible; a module
		/// line is shown too, with an empty port name.
		/// </summary>
		private void variableList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			last_selected = variableList.SelectedIndex;
			int select = last_selected;
			if (select < 0) return;
			portItem item = port_list.Items[select];
			disp_port( item);
			groupBox1.Visible = true;
		}

		/// <summary>
		/// Toggles the use mark of the double-clicked entry, passes its module name to
		/// port_list.Choose_module, and redraws the list.
		/// </summary>
		private void variableList_DoubleClicked(object sender, System.EventArgs e)
		{
			last_selected = variableList.SelectedIndex;
			int select = last_selected;
			if (select < 0) return;
			portItem item = port_list.Items[select];
			item.Selected = !item.Selected;
			disp_port( item);
			port_list.Choose_module( item.Module_Name);
			disp_list();
		}

		/// <summary>
		/// Same steps as do_extract, run again for a newly chosen file.
		/// </summary>
		private void fileButton_Click(object sender, System.EventArgs e)
		{
			file_name = set_file();
			if (file_name == ""){
				return;
			}
			port_list = redo();
			disp_list();
		}

		private void redoButton_Click(object sender, System.EventArgs e)
		{
			if (file_name == ""){
				return;
			}
			// redo refills port_list in place, so its result is not needed here.
			redo();
			disp_list();
		}

		private void colseButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Applies the group's check boxes and bounds to the entry at last_selected, then redraws;
		/// the group stays hidden until a line is clicked.
		/// </summary>
		private void modifyButton_Click(object sender, System.EventArgs e)
		{
			portItem item = null;
			int select = last_selected;
			int msb, lsb;
			if (select < 0) return;
			// msb or lsb text that is not a whole number leaves the port as it was.
			if (!int.TryParse(msbBox.Text, out msb) || !int.TryParse(lsbBox.Text, out lsb)) return;
			item = port_list.Items[select];
			item.Selected = useBox.Checked;
			item.Is_clock = clockBox.Checked;
			item.Msb = msb;
			item.Lsb = lsb;
			disp_list();

		}

		/// <summary>
		/// Clock and use exclude each other: checking one clears the other.
		/// </summary>
		private void clockBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (clockBox.Checked){
				useBox.Checked = false;
			}
		}

		private void useBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (useBox.Checked){
				clockBox.Checked = false;
			}
		}

		/// <summary>
		/// Sets generated after generate_code returns, including when it returned early without
		/// writing a file.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			generate_code();
			generated = true;
		}
	}
}
