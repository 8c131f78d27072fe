using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model;
using cs_net_lib;

namespace CS_Loads_On_Drawings_DR006
{
    /// <summary>
    /// The datasheet: the settings for LoadsDrawings, a progress bar and the Create button.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Resolved against the application's base folder rather than the working directory, so the
        /// file is found wherever the form is started from.
        /// </summary>
        private const string LANGUAGE_FILE_NAME = "language.txt";    //!< language file beside the exe
        /// <summary>
        /// Also the progress bar's Maximum. ProgressChanged clamps to it because setting
        /// ProgressBar.Value above Maximum throws.
        /// </summary>
        private const int MAX_PROGRESS_VALUE = 1000;                 //!< the largest progress LoadsDrawings reports for a view

        private LoadsDrawings loadsDrawings = new LoadsDrawings();   //!< draws the loads, and holds the symbol colors
        private TextBox textAttributesBox = new TextBox();          //!< name of text attributes file
        private TextBox lineAttributesBox = new TextBox();          //!< name of line attributes file
        private TextBox polygonAttributesBox = new TextBox();       //!< name of polygon attributes file
        private TextBox symbolFileBox = new TextBox();              //!< name of symbol file, empty for a cross
        private NumericUpDown symbolNumberBox = NewNumberBox(0);    //!< number of the symbol in the symbol file
        private NumericUpDown symbolHeightBox = NewNumberBox(2);    //!< symbol height
        private ComboBox symbolColorBox = new ComboBox();           //!< symbol color
        private NumericUpDown lineWidthBox = NewNumberBox(2);       //!< width of the load lines
        private CheckBox addLoadValueBox = new CheckBox();          //!< add load value to the labels
        private CheckBox addLoadGroupNameBox = new CheckBox();      //!< add load group name to the labels
        private TextBox filterNameBox = new TextBox();              //!< filter of the load groups to exclude
        private CheckBox excludeBox = new CheckBox();               //!< exclude the load groups of the filter
        private CheckBox useLineRangesBox = new CheckBox();         //!< use the line ranges
        private DataGridView lineRangesGrid = NewRangesGrid("Width");  //!< line ranges: attribute, min, max, width
        private CheckBox usePolygonRangesBox = new CheckBox();      //!< use the polygon ranges
        private DataGridView polygonRangesGrid = NewRangesGrid();   //!< polygon ranges: attribute, min, max
        private ProgressBar progressBar = new ProgressBar();        //!< progress of the drawing
        private Button createButton = new Button();                 //!< draws the loads

        public MainForm()
        {
            Text = "Loads on drawings";
            Size = new Size(520, 720);
            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = 2;
            table.Dock = DockStyle.Fill;
            table.AutoScroll = true;

            // DropDownList limits the choice to the listed colors, and OwnerDrawFixed is what
            // makes DrawItem fire.
            symbolColorBox.DropDownStyle = ComboBoxStyle.DropDownList;
            symbolColorBox.DrawMode = DrawMode.OwnerDrawFixed;
            // SymbolColorBox_DrawItem uses the item index on both the names and the colors, so the
            // two arrays must match in order and length.
            symbolColorBox.Items.AddRange(loadsDrawings.m_SymbolColorComboboxColorNames);
            // This must come after the items are added, since an index past the item count throws.
            symbolColorBox.SelectedIndex = loadsDrawings.indexSymbolColor;
            symbolColorBox.DrawItem += SymbolColorBox_DrawItem;
            progressBar.Maximum = MAX_PROGRESS_VALUE;
            progressBar.Name = "progressBar";
            createButton.Text = "Create";
            createButton.Name = "createButton";
            createButton.Click += CreateButton_Click;

            AddRow(table, "Text attributes", textAttributesBox);
            AddRow(table, "Line attributes", lineAttributesBox);
            AddRow(table, "Polygon attributes", polygonAttributesBox);
            AddRow(table, "Symbol file", symbolFileBox);
            AddRow(table, "Symbol number", symbolNumberBox);
            AddRow(table, "Symbol height", symbolHeightBox);
            AddRow(table, "Symbol color", symbolColorBox);
            AddRow(table, "Line width", lineWidthBox);
            AddRow(table, "Add load value", addLoadValueBox);
            AddRow(table, "Add load group name", addLoadGroupNameBox);
            AddRow(table, "Filter name", filterNameBox);
            AddRow(table, "Exclude", excludeBox);
            AddRow(table, "Use line ranges", useLineRangesBox);
            AddRow(table, "Line ranges", lineRangesGrid);
            AddRow(table, "Use polygon ranges", usePolygonRangesBox);
            AddRow(table, "Polygon ranges", polygonRangesGrid);
            AddRow(table, "Progress", progressBar);
            AddRow(table, "", createButton);
            Controls.Add(table);
        }

        /// <summary>
        /// add a label and its control as a row of the table
        /// </summary>
        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            // Each control fills its cell. With two columns, every label and control pair makes
            // one row, in the order added.
            control.Dock = DockStyle.Fill;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        private static NumericUpDown NewNumberBox(int decimalPlaces)
        {
            NumericUpDown numberBox = new NumericUpDown();
            // The symbol number gets no decimals because it is cast to int when copied to
            // LoadsDrawings.
            numberBox.DecimalPlaces = decimalPlaces;
            // The default Maximum of 100 would cap heights and widths. Minimum stays 0, so no
            // negative value can be entered.
            numberBox.Maximum = 100000;
            return numberBox;
        }

        /// <summary>
        /// create a grid of ranges with the columns attribute, min, max and the extra ones given
        /// </summary>
        private static DataGridView NewRangesGrid(params string[] extraColumns)
        {
            DataGridView grid = new DataGridView();
            grid.Height = 110;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("attribute", "Attribute");
            foreach (string column in new[] { "Min", "Max" }.Concat(extraColumns))
                grid.Columns[grid.Columns.Add(column, column)].ValueType = typeof(double);
            return grid;
        }

        /// <summary>
        /// read the ranges of a grid; a grid with a width column gives ranges with width
        /// </summary>
        private static List<RangeData> GetRanges(DataGridView grid)
        {
            List<RangeData> ranges = new List<RangeData>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Without this, the blank row at the bottom for new entries would become a range
                // of empty cells.
                if (row.IsNewRow)
                    continue;
                // An empty cell is null, and Convert turns it into an empty name or a bound of 0.
                string name = Convert.ToString(row.Cells[0].Value);
                double min = Convert.ToDouble(row.Cells[1].Value);
                double max = Convert.ToDouble(row.Cells[2].Value);
                // Only the line ranges grid has a fourth column, Width.
                if (grid.ColumnCount > 3)
                    ranges.Add(new RangeData(name, min, max, Convert.ToDouble(row.Cells[3].Value)));
                else
                    ranges.Add(new RangeData(name, min, max));
            }
            return ranges;
        }

        /// <summary>
        /// draw a color item: its swatch, then its name
        /// </summary>
        private void SymbolColorBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index is -1 when there is no item to draw, as for an empty edit area. The background
            // and focus rectangle are still drawn.
            if (e.Index >= 0)
            {
                Size swatchSize = loadsDrawings.COLOR_COMBOBOX_ITEM_SIZE;
                // The swatch is centered vertically: in a 16-pixel item, a 10-pixel swatch starts
                // 3 pixels down.
                Rectangle swatch = new Rectangle(new Point(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - swatchSize.Height) / 2), swatchSize);
                // The brush is disposed here. Pens.Black is a shared system pen and is not
                // disposed.
                using (SolidBrush brush = new SolidBrush(loadsDrawings.m_SymbolColorComboboxColors[e.Index]))
                    e.Graphics.FillRectangle(brush, swatch);
                e.Graphics.DrawRectangle(Pens.Black, swatch);
                TextRenderer.DrawText(e.Graphics, loadsDrawings.m_SymbolColorComboboxColorNames[e.Index], e.Font, new Point(swatch.Right + 4, e.Bounds.Y), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// draw the loads on the open drawing with the settings of the datasheet
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            CSLocalization csLocalization = new CSLocalization(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LANGUAGE_FILE_NAME));
            loadsDrawings.LoadsDrawingsInit(new DrawingHandler(), new Model(), csLocalization);
            if (loadsDrawings.currentDrawing == null)
                return;

            loadsDrawings.nameTextAttributes = textAttributesBox.Text;
            loadsDrawings.nameLineAttributes = lineAttributesBox.Text;
            loadsDrawings.namePolygonAttributes = polygonAttributesBox.Text;
            loadsDrawings.nameSymbolAttributes = symbolFileBox.Text;
            // NumericUpDown values are decimal, and these casts convert them to the types
            // LoadsDrawings holds.
            loadsDrawings.numberSymbolAttributes = (int)symbolNumberBox.Value;
            loadsDrawings.symbolHeight = (double)symbolHeightBox.Value;
            loadsDrawings.indexSymbolColor = symbolColorBox.SelectedIndex;
            loadsDrawings.lineWidth = (double)lineWidthBox.Value;
            loadsDrawings.addLoadValue = addLoadValueBox.Checked;
            loadsDrawings.addLoadGroupName = addLoadGroupNameBox.Checked;
            loadsDrawings.filterName = filterNameBox.Text;
            loadsDrawings.excludeLoadGroup = excludeBox.Checked;
            loadsDrawings.useLineRanges = useLineRangesBox.Checked;
            loadsDrawings.lineRangeList = GetRanges(lineRangesGrid);
            loadsDrawings.usePolygonRanges = usePolygonRangesBox.Checked;
            loadsDrawings.polygonRangeList = GetRanges(polygonRangesGrid);

            // The drawing runs off the UI thread. ProgressChanged comes back on the clicking
            // thread, so its handler may set the progress bar.
            BackgroundWorker worker = new BackgroundWorker();
            // Without this, reporting progress from InitializeView throws
            // InvalidOperationException.
            worker.WorkerReportsProgress = true;
            worker.DoWork += delegate { loadsDrawings.InitializeView(worker); };
            // Later views report past the maximum, and those show as a full bar.
            worker.ProgressChanged += delegate (object s, ProgressChangedEventArgs args) { progressBar.Value = Math.Min(args.ProgressPercentage, MAX_PROGRESS_VALUE); };
            worker.RunWorkerAsync();
        }
    }
}
