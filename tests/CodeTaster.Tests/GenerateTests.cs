/*
 * Generates test benches through the Extract window's button1 and checks both the Verilog text and
 * that it compiles and runs under iverilog and vvp. A successful generation disposes the window
 * and sets Generated; a cancelled save, or a window with no file loaded, leaves it open and writes
 * no file. Which module is connected depends on the rows double-clicked before generating.
 */
using System;
using System.IO;
using Xunit;

namespace CodeTaster.Tests
{
    public class GenerateTests
    {
        /// <summary>Presses "generate test bench" and saves to bench.v beside the design.</summary>
        static string Generate(Extract form, string design)
        {
            // The bench goes into the design's temporary folder, where Simulate compiles it by the
            // plain name bench.v.
            string bench = Path.Combine(Path.GetDirectoryName(design), "bench.v");
            Ui.AnswerDialog(bench);
            Ui.Press(form, "button1");
            Assert.True(form.IsDisposed);
            Assert.True(form.Generated);
            return bench;
        }

        static string Simulate(string bench)
        {
            string dir = Path.GetDirectoryName(bench);
            string output;
            // The tools' printed output is the assertion message, so a compile or run failure
            // shows why.
            Assert.True(Ui.Run(dir, "iverilog", "-o sim bench.v", out output) == 0, output);
            Assert.True(Ui.Run(dir, "vvp", "sim", out output) == 0, output);
            return output;
        }

        [Fact]
        public void Generate_ClockFirstModuleCompilesAndRuns()
        {
            string design = Ui.WriteFile(Ui.TwoModules);
            Extract form = Ui.Open(design);
            // Rows 1 to 4 are counter's clk, rst, en and q; the first double-click keeps only
            // counter, whose rows keep their indexes since it comes first.
            for (int row = 1; row <= 4; row++)
            {
                Ui.DoubleClick(form, row);
            }
            string bench = Generate(form, design);
            string text = File.ReadAllText(bench);
            // clk connects to clock and the other ports to numbered wires, with inputs and outputs
            // counted apart.
            Assert.Contains("counter counter (.clk(clock),.rst(_in_0),.en(_in_1),.q(_out_0),.carry(_out_1));", text);
            Assert.Contains("assign module_out[3:0] = _out_0;", text);
            Assert.DoesNotContain("module mux", text);
            Assert.Contains("cycle 15 module_in", Simulate(bench));
        }

        [Fact]
        public void Generate_SecondModuleIsInstancedAndCopied()
        {
            string design = Ui.WriteFile(Ui.TwoModules);
            Extract form = Ui.Open(design);
            // Row 7 is mux's sel, so mux is the module under test and its source is copied into
            // the bench without counter.
            Ui.DoubleClick(form, 7);
            string bench = Generate(form, design);
            string text = File.ReadAllText(bench);
            Assert.Contains("mux mux (.sel(_in_0),.a(_in_1),.b(_in_2),.y(_out_0));", text);
            Assert.Contains("wire _in_0 = module_in[0];", text);
            Assert.Contains("module mux(sel, a, b, y, io);", text);
            Assert.DoesNotContain("module counter", text);
            Assert.Contains("cycle 0 module_in", Simulate(bench));
        }

        [Fact]
        public void Generate_WithNoModuleChosenConnectsOnlyTheFirstModule()
        {
            string design = Ui.WriteFile(Ui.TwoModules);
            // With nothing double-clicked, the bench still instances counter, the first module.
            string bench = Generate(Ui.Open(design), design);
            Assert.Contains("counter counter (.clk(clock),.rst(_in_0),.en(_in_1),.q(_out_0),.carry(_out_1));", File.ReadAllText(bench));
            Simulate(bench);
        }

        [Fact]
        public void Generate_ReadsTheTemplatesBesideTheProgramFromAnyWorkingFolder()
        {
            string design = Ui.WriteFile(Ui.TwoModules);
            Extract form = Ui.Open(design);
            Ui.DoubleClick(form, 7);
            string folder = Environment.CurrentDirectory;
            // The working folder is process-wide, so the finally block puts it back for the tests
            // that follow.
            Environment.CurrentDirectory = Path.GetDirectoryName(design);
            try
            {
                Assert.Contains("cycle 0 module_in", Simulate(Generate(form, design)));
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void Generate_WithNoFileLoadedWritesNothing()
        {
            // A unique name in the temporary folder, so the file's absence after the press shows
            // nothing was written.
            string bench = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".v");
            // Opening with null cancels the open dialog, so no file is loaded; disposing the
            // save-dialog timer stops it from waiting on a dialog that may never appear.
            using (Extract form = Ui.Open(null))
            using (Ui.AnswerDialog(bench))
            {
                Ui.Press(form, "button1");
                Assert.False(form.IsDisposed);
                Assert.False(File.Exists(bench));
            }
        }

        [Fact]
        public void Generate_CancelWritesNothing()
        {
            string design = Ui.WriteFile(Ui.TwoModules);
            using (Extract form = Ui.Open(design))
            {
                Ui.DoubleClick(form, 1);
                // Cancelling the save dialog leaves the window open and the folder holding only
                // the design.
                Ui.AnswerDialog(null);
                Ui.Press(form, "button1");
                Assert.False(form.IsDisposed);
                Assert.Equal(new[] { "design.v" }, Array.ConvertAll(Directory.GetFiles(Path.GetDirectoryName(design)), Path.GetFileName));
            }
        }
    }
}
