using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CodeTaster.Tests
{
    /// <summary>
    /// Drives the real forms as a user would: dialogs are answered from a timer while they run
    /// modally, rows are selected and double-clicked on the list, buttons are pressed.
    /// </summary>
    static class Ui
    {
        public const string TwoModules =
            "// counter and mux\n" +
            "module counter(clk, rst, en, q, carry);\n" +
            "\tinput clk;\n" +
            "\tinput rst, en; // names sharing one declaration\n" +
            "\toutput [3:0] q;\n" +
            "\toutput carry;\n" +
            "\treg [3:0] q;\n" +
            "\t/* input [7:0] hidden; */\n" +
            "\tassign carry = &q;\n" +
            "\talways @(posedge clk)\n" +
            "\t\tif (rst) q <= 0;\n" +
            "\t\telse if (en) q <= q + 1;\n" +
            "endmodule\n" +
            "\n" +
            "module mux(sel, a, b, y, io);\n" +
            "\tinput sel;\n" +
            "\tinput [8 - 1:0] a, b;\n" +
            "\toutput [7:0] y;\n" +
            "\tinout io;\n" +
            "\tassign y = sel ? b : a;\n" +
            "endmodule\n";

        /// <summary>Writes a Verilog file into a new temporary folder and gives its path.</summary>
        public static string WriteFile(string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "codetaster-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "design.v");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Answers the next open or save dialog: types path into its file name box and presses
        /// Open or Save, or presses Cancel when path is null.
        /// </summary>
        public static Timer AnswerDialog(string path)
        {
            return When(form => !(form is Extract), form =>
            {
                if (path == null)
                {
                    ((Button)form.CancelButton).PerformClick();
                    return;
                }
                Controls(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)form.AcceptButton).PerformClick();
            });
        }

        /// <summary>Runs act once on the first visible form that matches, from a timer; disposing the timer gives up.</summary>
        public static Timer When(Func<Form, bool> match, Action<Form> act)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                {
                    return;
                }
                timer.Dispose();
                try
                {
                    act(form);
                }
                catch (Exception)
                {
                    // A dialog left open would hang the test; closing it lets the test fail.
                    form.Close();
                }
            };
            timer.Start();
            return timer;
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        /// <summary>Starts the window as the program does and loads path through the open dialog.</summary>
        public static Extract Open(string path)
        {
            AnswerDialog(path);
            Extract form = new Extract();
            form.Show();
            return form;
        }

        public static T Get<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static string[] Rows(Extract form)
        {
            return Get<ListBox>(form, "variableList").Items.Cast<string>().ToArray();
        }

        public static void Select(Extract form, int row)
        {
            Get<ListBox>(form, "variableList").SelectedIndex = row;
        }

        public static void DoubleClick(Extract form, int row)
        {
            ListBox list = Get<ListBox>(form, "variableList");
            list.SelectedIndex = row;
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        public static void Press(Extract form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        /// <summary>Runs a program to its end and gives its exit code and what it printed.</summary>
        public static int Run(string dir, string file, string args, out string output)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
