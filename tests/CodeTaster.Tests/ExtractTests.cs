/*
 * Drives the Extract window through the Ui helpers on Ui.TwoModules and checks its rows, Form1's
 * static state and its buttons. Each test writes the design to its own temporary folder and opens
 * a window whose open dialog a timer answers. Row indexes count each module header as a row: 0 is
 * counter, 1 to 5 are its ports, 6 is mux and 7 to 11 are its ports.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CodeTaster.Tests
{
    public class ExtractTests
    {
        /// <summary>
        /// Rows for Ui.TwoModules: the commented-out hidden input gives no row, the shared rst, en
        /// declaration gives two rows, the bound 8 - 1 shows as 7, and clk comes already marked as
        /// the clock.
        /// </summary>
        static readonly string[] TwoModuleRows =
        {
            "module counter",
            "clk => input clk ",
            "       input rst ",
            "       input en ",
            "       output [3:0] q ",
            "       output carry ",
            "module mux",
            "       input sel ",
            "       input [7:0] a ",
            "       input [7:0] b ",
            "       output [7:0] y ",
            "       inout io ",
        };

        [Fact]
        public void Load_ListsModulesPortsAndSharedLists()
        {
            string path = Ui.WriteFile(Ui.TwoModules);
            using (Extract form = Ui.Open(path))
            {
                Assert.Equal(TwoModuleRows, Ui.Rows(form));
                Assert.Equal("design.v", Ui.Get<TextBox>(form, "fileName").Text);
                Assert.Equal(Path.GetDirectoryName(path), Form1.path_name);
                // Only the input and output ports of both modules reach the lists, in file order;
                // io is an inout and is in neither list, and a port without a range gets 0:0.
                Assert.Equal(new[] { "clk 0:0", "rst 0:0", "en 0:0", "sel 0:0", "a 7:0", "b 7:0" },
                    Form1.in_port_info.Select(p => p.Name + " " + p.Msb + ":" + p.Lsb));
                Assert.Equal(new[] { "q 3:0", "carry 0:0", "y 7:0" },
                    Form1.out_port_info.Select(p => p.Name + " " + p.Msb + ":" + p.Lsb));
            }
        }

        [Fact]
        public void Start_CancelLeavesTheWindowOpenAndEmpty()
        {
            string title = null;
            int rows = -1;
            // The cancel answer and the close callback are set up before Main, because Main blocks
            // in Application.Run until the callback closes the window.
            Ui.AnswerDialog(null);
            Ui.When(form => form is Extract, form =>
            {
                title = form.Text;
                rows = Ui.Rows((Extract)form).Length;
                form.Close();
            });
            typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.Equal("CodeTaster V1.00: Test Bench Generator", title);
            Assert.Equal(0, rows);
        }

        [Fact]
        public void Select_ShowsThePortModifier()
        {
            using (Extract form = Ui.Open(Ui.WriteFile(Ui.TwoModules)))
            {
                Assert.False(Ui.Get<GroupBox>(form, "groupBox1").Visible);
                // Row 8 is mux's input a, so the modifier shows its name and 7:0 range with no use
                // mark; row 1 is clk, which shows with the clock box checked.
                Ui.Select(form, 8);
                Assert.True(Ui.Get<GroupBox>(form, "groupBox1").Visible);
                Assert.Equal("a", Ui.Get<TextBox>(form, "portName").Text);
                Assert.Equal("7", Ui.Get<TextBox>(form, "msbBox").Text);
                Assert.Equal("0", Ui.Get<TextBox>(form, "lsbBox").Text);
                Assert.False(Ui.Get<CheckBox>(form, "useBox").Checked);
                Ui.Select(form, 1);
                Assert.True(Ui.Get<CheckBox>(form, "clockBox").Checked);
            }
        }

        [Fact]
        public void DoubleClick_TogglesUseAndKeepsOnlyThatModule()
        {
            using (Extract form = Ui.Open(Ui.WriteFile(Ui.TwoModules)))
            {
                // Marking a drops counter's rows, so mux's header becomes row 0 and a becomes row
                // 2, where a second double-click clears the mark again.
                Ui.DoubleClick(form, 8);
                Assert.Equal(new[] { "module mux", "       input sel ", "use => input [7:0] a ", "       input [7:0] b ", "       output [7:0] y ", "       inout io " }, Ui.Rows(form));
                Ui.DoubleClick(form, 2);
                Assert.Equal("       input [7:0] a ", Ui.Rows(form)[2]);
            }
        }

        [Fact]
        public void Modify_ShowsTheNewValues_UseAndClockExcludeEachOther()
        {
            using (Extract form = Ui.Open(Ui.WriteFile(Ui.TwoModules)))
            {
                CheckBox use = Ui.Get<CheckBox>(form, "useBox");
                CheckBox clock = Ui.Get<CheckBox>(form, "clockBox");
                // Row 4 is q, declared [3:0]; the checks below show that checking either box
                // unchecks the other.
                Ui.Select(form, 4);
                clock.Checked = true;
                use.Checked = true;
                Assert.False(clock.Checked);
                clock.Checked = true;
                Assert.False(use.Checked);
                use.Checked = true;
                Ui.Get<TextBox>(form, "msbBox").Text = "7";
                Ui.Get<TextBox>(form, "lsbBox").Text = "2";
                // Modify writes the boxes' range and mark into the row: 7 and 2 give [7:2] with
                // the use mark.
                Ui.Press(form, "modifyButton");
                Assert.Equal("use => output [7:2] q ", Ui.Rows(form)[4]);
                // With x as the msb, modify leaves the row as it was, both its mark and its range.
                Ui.Get<TextBox>(form, "msbBox").Text = "x";
                clock.Checked = true;
                Ui.Press(form, "modifyButton");
                Assert.Equal("use => output [7:2] q ", Ui.Rows(form)[4]);
            }
        }

        [Fact]
        public void Redo_ReadsTheEditedFileAgain()
        {
            string path = Ui.WriteFile(Ui.TwoModules);
            using (Extract form = Ui.Open(path))
            {
                // The file changes after loading; redo reads it again, and both old modules give
                // way to adder.
                File.WriteAllText(path, "module adder(a, s);\n\tinput [15:0] a;\n\toutput [16:0] s;\nendmodule\n");
                Ui.Press(form, "redoButton");
                Assert.Equal(new[] { "module adder", "       input [15:0] a ", "       output [16:0] s " }, Ui.Rows(form));
            }
        }

        [Fact]
        public void Close_ClosesTheWindow()
        {
            Extract form = Ui.Open(Ui.WriteFile(Ui.TwoModules));
            Ui.Press(form, "colseButton");
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void Callers_GetTheTestWindowAndExtractAsADialog()
        {
            using (Test test = new Test())
            {
                Assert.Equal("Test", test.Text);
                Assert.Equal(new System.Drawing.Size(300, 300), test.Size);
            }
            string path = Ui.WriteFile(Ui.TwoModules);
            Ui.AnswerDialog(path);
            // Built from a reader and shown as a dialog, the window lists the same rows, and
            // Generated stays false when it closes without generating.
            using (Extract form = new Extract(new StreamReader(path)))
            {
                string[] rows = null;
                Ui.When(f => f == form, f =>
                {
                    rows = Ui.Rows(form);
                    f.Close();
                });
                form.ShowDialog();
                Assert.Equal(TwoModuleRows, rows);
                Assert.False(form.Generated);
            }
        }
    }
}
