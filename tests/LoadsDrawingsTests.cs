using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CS_Loads_On_Drawings_DR006;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model;
using cs_net_lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the program's drawing on a model folder that each test writes. The tests share the
    /// environment variable that names the model, so they run one after another.
    /// </summary>
    public class LoadsDrawingsTests : IDisposable
    {
        /// <summary>
        /// Marks filters on this tag, so objects the user placed in the drawing are never counted.
        /// </summary>
        private const string MARK = "userProperties.CS_LOADS_ON_DRAWING_KEY=CS_LOADS_ON_DRAWING";  //!< the tag of the program's marks
        /// <summary>
        /// Its restriction box spans ±10000 in X and Y, so the second LoadPoint, at X=50000 (49000
        /// in the view), is never drawn.
        /// </summary>
        private const string VIEW = "View\tViewCoordinateSystem.Origin=1000,0,0\tRestrictionBox.MinPoint=-10000,-10000,-1000\tRestrictionBox.MaxPoint=10000,10000,1000\tAttributes.Scale=10\n";
        private const string LOADS =
            "LoadPoint\tGroup.GroupName=G1\tPosition=2000,1000,0\tP=0,0,-5000\n" +
            "LoadLine\tGroup.GroupName=G2\tPosition1=1000,2000,0\tPosition2=5000,2000,0\tP1=0,0,-2000\tP2=0,0,-4000\tLoadForm=LOAD_FORM_LINE_2\n" +
            "LoadArea\tGroup.GroupName=G3\tPosition1=1000,0,0\tPosition2=1000,5000,0\tPosition3=5000,5000,0\tP1=0,0,-3000\n" +
            "LoadUniform\tGroup.GroupName=G4\tPolygon.Points=7000,0,0;9000,0,0;9000,2000,0\tP1=0,0,-1000\n" +
            "LoadPoint\tGroup.GroupName=G1\tPosition=50000,0,0\tP=0,0,-5000\n";
        /// <summary>
        /// A random folder name per test instance keeps leftovers from one test out of the next.
        /// </summary>
        private string modelPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());  //!< the model folder
        /// <summary>
        /// Read from the folder the test binaries run in, so language.txt must be copied there.
        /// </summary>
        private string languageFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "language.txt");

        public LoadsDrawingsTests()
        {
            Directory.CreateDirectory(Path.Combine(modelPath, "attributes"));
            File.WriteAllText(Path.Combine(modelPath, "loads.txt"), LOADS);
            File.WriteAllText(Path.Combine(modelPath, "drawing.txt"), VIEW);
            // The variable is shared by the whole process, which is why the tests must not run in
            // parallel.
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", modelPath);
        }

        public void Dispose()
        {
            // Recursive, so the attribute and settings files each test writes go with it.
            Directory.Delete(modelPath, true);
        }

        /// <summary>
        /// draw the loads with the datasheet's empty settings and a line width of 10, as the
        /// test changes them
        /// </summary>
        private LoadsDrawings Run(Action<LoadsDrawings> settings = null, Model model = null)
        {
            // An empty filterName makes ObjectMatchesToFilter look for a file at the attributes
            // folder's own path, which File.Exists does not report, so no load matches the filter.
            LoadsDrawings loadsDrawings = new LoadsDrawings { nameTextAttributes = "", nameLineAttributes = "", namePolygonAttributes = "", nameSymbolAttributes = "", filterName = "", lineWidth = 10.0 };
            if (settings != null)
                settings(loadsDrawings);
            // Init must come first: it opens the drawing and model that InitializeView then draws
            // into.
            loadsDrawings.LoadsDrawingsInit(new DrawingHandler(), model ?? new Model(), new CSLocalization(languageFile));
            // Progress reporting is switched on because the drawing reports progress through this
            // worker.
            loadsDrawings.InitializeView(new BackgroundWorker { WorkerReportsProgress = true });
            return loadsDrawings;
        }

        /// <summary>
        /// the program's marks of one kind in the drawing
        /// </summary>
        private string[] Marks(string kind)
        {
            // The tab after the kind stops a kind from also matching longer kind names that begin
            // with it.
            return File.ReadAllLines(Path.Combine(modelPath, "drawing.txt")).Where(line => line.StartsWith(kind + "\t") && line.Contains(MARK)).ToArray();
        }

        [Fact]
        public void DrawsEachKindOfLoadInTheViewCoordinates()
        {
            Run();

            string[] lines = Marks("Line");
            Assert.Equal(2, lines.Length);
            // The point load at 2000,1000 lands at 1000,1000 in the view and is drawn as a cross
            // of two diagonals.
            Assert.Contains("StartPoint=940,1060,0\tEndPoint=1060,940,0\tAttributes.Line.Color=DarkGreen", lines[0]);
            Assert.Contains("StartPoint=1060,1060,0\tEndPoint=940,940,0", lines[1]);
            string[] polygons = Marks("Polygon");
            Assert.Equal(3, polygons.Length);
            // The line load from X 1000 to 5000 becomes a band from 0 to 4000, lineWidth 10 wide,
            // so Y runs 1995 to 2005.
            Assert.Contains("Points=0,1995,0;4000,1995,0;4000,2005,0;0,2005,0", polygons[0]);
            // The area load's fourth corner, 4000,0, completes the parallelogram of its three
            // given corners.
            Assert.Contains("Points=0,0,0;0,5000,0;4000,5000,0;4000,0,0", polygons[1]);
            Assert.Contains("Points=6000,0,0;8000,0,0;8000,2000,0\t", polygons[2]);
            Assert.Empty(Marks("Text"));
        }

        [Fact]
        public void LabelsShowValueAndGroupName()
        {
            Run(l => l.addLoadValue = l.addLoadGroupName = true);

            string[] labels = Marks("Text").Select(line => line.Split('\t')[2]).ToArray();
            // Forces arrive in N and are shown in kN; the line load shows its start and end
            // values.
            Assert.Equal(new[] { "TextString=5KN (G1)", "TextString=2kN/m to 4kN/m (G2)", "TextString=3KN/m (G3)", "TextString=1KN/m (G4)" }, labels);
        }

        [Fact]
        public void RangesChooseAttributeAndLineWidth()
        {
            // The added load runs from 0.5 to 3 kN/m, a span that no line range is expected to
            // take.
            File.AppendAllText(Path.Combine(modelPath, "loads.txt"), "LoadLine\tGroup.GroupName=G5\tPosition1=1000,3000,0\tPosition2=5000,3000,0\tP1=0,0,-500\tP2=0,0,-3000\tLoadForm=LOAD_FORM_LINE_2\n");
            foreach (string name in new[] { "mid", "late", "p1", "p2" })
                File.WriteAllText(Path.Combine(modelPath, "attributes", name), "Line.Color=Red\n");

            Run(l =>
            {
                l.useLineRanges = l.usePolygonRanges = true;
                // mid and late cover the same 1 to 5 span; the G2 load (2 to 4) is expected to get
                // mid, the earlier one, and its width of 20.
                l.lineRangeList = new[] { new RangeData("low", 0, 1, 4), new RangeData("mid", 1, 5, 20), new RangeData("late", 1, 5, 30) }.ToList();
                l.polygonRangeList = new[] { new RangeData("p1", 0, 3), new RangeData("p2", 3, 10) }.ToList();
            });

            string[] polygons = Marks("Polygon");
            // Width 20 widens the band to Y 1990 to 2010.
            Assert.Contains("Points=0,1990,0;4000,1990,0;4000,2010,0;0,2010,0\t", polygons[0]);
            Assert.Contains("AttributeFile=mid\t", polygons[0]);
            Assert.Contains("AttributeFile=p1\t", polygons[1]);
            // The area load of 3 falls on the border of p1 and p2 and is expected in p1; the
            // uniform load of 1 is in p1 too.
            Assert.Contains("AttributeFile=p1\t", polygons[2]);
            Assert.Contains("Points=0,2995,0;4000,2995,0;4000,3005,0;0,3005,0\t", polygons[3]);
            // With no range taken, the G5 band keeps the default width of 10 and no attribute
            // file.
            Assert.DoesNotContain("AttributeFile", polygons[3]);
        }

        [Fact]
        public void FilterLeavesOutItsGroupAndEmptyNameLeavesOutNothing()
        {
            File.WriteAllText(Path.Combine(modelPath, "attributes", "skip"), "G9\nG2\n");

            Run(l => { l.excludeLoadGroup = true; l.filterName = "skip"; });
            Assert.Equal(2, Marks("Polygon").Length);
            // 1995 appears only in the G2 band, so its absence shows G2 was left out.
            Assert.DoesNotContain(Marks("Polygon"), line => line.Contains("1995"));

            // Same folder, no filter name: all three polygons come back.
            Run(l => l.excludeLoadGroup = true);
            Assert.Equal(3, Marks("Polygon").Length);
        }

        [Fact]
        public void SymbolFileGivesSymbolInChosenColour()
        {
            Run(l => { l.nameSymbolAttributes = "loads.sym"; l.numberSymbolAttributes = 3; l.symbolHeight = 2.5; l.indexSymbolColor = 2; });

            Assert.Empty(Marks("Line"));
            // With a symbol file set, the point load becomes one symbol at its view position
            // instead of a cross; colour index 2 is expected as Red.
            Assert.Contains("InsertionPoint=1000,1000,0\tSymbolInfo.SymbolFile=loads.sym\tSymbolInfo.SymbolIndex=3\tAttributes.Height=2.5\tAttributes.Color=Red", Marks("Symbol").Single());
        }

        [Fact]
        public void SettingsFileIsPutBackOrRemoved()
        {
            string settingsFile = Path.Combine(modelPath, "attributes", "standard.sbl");
            File.WriteAllText(settingsFile, "original");

            // A standard.sbl that existed before the run must come back unchanged, with no other
            // file left beside it.
            Run();
            Assert.Equal("original", File.ReadAllText(settingsFile));
            Assert.Equal(new[] { settingsFile }, Directory.GetFiles(Path.GetDirectoryName(settingsFile)));

            File.Delete(settingsFile);
            Run();
            // When there was none, the run still draws but leaves no settings file behind.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(settingsFile)));
            Assert.Equal(3, Marks("Polygon").Length);
        }

        [Fact]
        public void NoDrawingOpenGivesPrompt()
        {
            File.Delete(Path.Combine(modelPath, "drawing.txt"));
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured because the prompt is written to standard output.
            Console.SetOut(output);
            LoadsDrawings loadsDrawings = new LoadsDrawings();
            try
            {
                loadsDrawings.LoadsDrawingsInit(new DrawingHandler(), new Model(), new CSLocalization(languageFile));
            }
            finally
            {
                // Restored in finally so a failing Init cannot leave other tests writing into this
                // writer.
                Console.SetOut(console);
            }

            Assert.Null(loadsDrawings.currentDrawing);
            Assert.StartsWith("No drawing is open", output.ToString());
        }

        [Fact]
        public void RerunDeletesOldMarksAndKeepsUsersOwnObjects()
        {
            // The tagged line stands for a mark from an earlier run; the untagged text stands for
            // the user's own object.
            File.WriteAllText(Path.Combine(modelPath, "drawing.txt"), VIEW + "Line\tStartPoint=1,1,0\tEndPoint=2,2,0\t" + MARK + "\nText\tInsertionPoint=5,5,0\tTextString=mine\n");

            Run();

            Assert.DoesNotContain("StartPoint=1,1,0", File.ReadAllText(Path.Combine(modelPath, "drawing.txt")));
            // Only the two new cross lines remain, so the old mark was deleted, not kept.
            Assert.Equal(2, Marks("Line").Length);
            Assert.Contains("TextString=mine", File.ReadAllText(Path.Combine(modelPath, "drawing.txt")));
        }

        [Fact]
        public void WithNoAttributesFolderNothingIsDrawnAndWorkPlaneIsPutBack()
        {
            Directory.Delete(Path.Combine(modelPath, "attributes"));
            // The model is made here so the test can compare its work plane before and after the
            // run.
            Model model = new Model();
            TransformationPlane before = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            Run(null, model);

            // Same instance, not just an equal plane.
            Assert.Same(before, model.GetWorkPlaneHandler().GetCurrentTransformationPlane());
            // Equal length shows nothing was added to the drawing.
            Assert.Equal(VIEW.Length, File.ReadAllText(Path.Combine(modelPath, "drawing.txt")).Length);
        }

        [Fact]
        public void FormCreateDrawsTheLoads()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                ((Button)form.Controls.Find("createButton", true)[0]).PerformClick();
                ProgressBar progressBar = (ProgressBar)form.Controls.Find("progressBar", true)[0];
                // At most 1000 rounds of 10 ms, about ten seconds, before giving up.
                for (int wait = 0; wait < 1000 && progressBar.Value < progressBar.Maximum; wait++)
                {
                    // Pumps the form's messages so the worker's progress updates reach the bar
                    // while the test waits.
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            Assert.Equal(3, Marks("Polygon").Length);
        }
    }
}
