using System;
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;

using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using cs_net_lib;

using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using Line = Tekla.Structures.Drawing.Line;
using View = Tekla.Structures.Drawing.View;
using TextAttributes = Tekla.Structures.Drawing.Text.TextAttributes;

namespace CS_Loads_On_Drawings_DR006
{
    public class LoadsDrawings
    {
        // Property list:
        // addLoadGroupName: add load group names to drawings
        // addLoadValue: add load value to drawings
        // excludeLoadGroup: exclude passed in load group from drawing creation
        // filterName: object group name that contains the filted to apply to objects
        // indexSymbolColor: index for the symbol color combobox
        // lineRangeList: list of ranges to use to determine line attributes for
        // lineWidth: width of the lines created on drawings
        // minLineWidth: minimum width of lines on drawings
        // model: the current model
        // namePolygonAttributes: attribute name that is paired with polygons
        // nameLineAttributes: attribute name that is paired with lines
        // nameSymbolAttributes: attribute name that is paired with symbols
        // nameTextAttributes: attribute name that is paired with text
        // numberSymbolAttributes: attribute number that is paired with the specified attribute name
        // onlySelectingView: only create loads if the selected objects are in the same view
        // polygonRangeList: list of ranges to use to determine plygon attributes for
        // symbolSize: drawing the symbols of loads of too small to see
        // useLineRanges: use the ranges specified by user or always use default attribute for lines
        // usePolygonRanges: use the ranges specified by user or always use default attribute for polygons

        public Model model; //current Model
        public DrawingHandler drawHandler; //current DrawingHandler
        public Drawing currentDrawing = null; //current drawing

        /// <summary>
        /// Scaled by the view scale, this gives half the horizontal size of the cross on paper.
        /// </summary>
        private const double lineWidthOffset = 6.0; //!< used to scale the size of the cross based on current view scale
        /// <summary>
        /// Scaled by the view scale, this gives half the vertical size of the cross on paper.
        /// </summary>
        private const double textLineWidthOffset = 6.0; //!< used to adjust the offset to see the load text
        private List<Load> vMainLoads = null; //ModelObjects of the loads within the view

        public string nameTextAttributes;      //!< name of text attributes file for text
        public string filterName;                  //!< filter name for loads
        public string nameLineAttributes;      //!< name of line attributes file for lines
        public List<RangeData> lineRangeList = null;        //!< a collection of ranges with min, max values
        public double minLineWidth = 10.0;              //!< the minimum thickness of the line, when multiplied by the scale of the view = smallest lineWidth
        public string namePolygonAttributes;   //!< name of line attributes file for the polygons
        public List<RangeData> polygonRangeList = null;     //!< a collection of ranges with min, max values
        public string nameSymbolAttributes;    //!< name of attributes file for symbol
        public int numberSymbolAttributes;
        public int indexSymbolColor = 0;              //!< index for the symbol color combobox
        public double symbolHeight;               //!< symbol size
        public string symbolSize;                  //!< if the symbol load is <= this value, symbol will be drawn
        public bool onlySelectingView = false;          //!< onlyy create loads if the objects are in the view being created
        public bool addLoadGroupName = false;           //!< add load group name to load label in drawings
        public bool addLoadValue = false;               //!< add load value number to drawings
        public bool useLineRanges = false;              //!< use the ranges specified by user or always use default attribute for lines
        public bool usePolygonRanges = false;           //!< use the ranges specified by user or always use default attribute for polygons
        public bool excludeLoadGroup = false;           //!< exclude selected load group from drawing creation
        public double lineWidth;                        //!< width of the load lines and polygons
        /// <summary>
        /// The order matches m_SymbolColorComboboxColorNames, so one combobox index picks both the
        /// swatch and its name.
        /// </summary>
        public Color[] m_SymbolColorComboboxColors =    //!< the color that will show for each system color
        {
	        Color.FromArgb(231,231,231),
	        Color.Black	,
	        Color.Red,
	        Color.FromArgb(0,255,0),
	        Color.FromArgb(0,0,255),
	        Color.FromArgb(0,255,255),
	        Color.FromArgb(224,224,0),
	        Color.FromArgb(255,0,255),
	        Color.FromArgb(128,64,64),
	        Color.FromArgb(0,143,0),
	        Color.FromArgb(51,51,153),
	        Color.FromArgb(0,128,128),
	        Color.FromArgb(255,102,0),
	        Color.FromArgb(150,150,150),
        };

        /// <summary>
        /// These names must be spelled exactly like DrawingColors members, because the colour is
        /// looked up by name.
        /// </summary>
        public string[] m_SymbolColorComboboxColorNames =    //!< the color that will show for each system color
        {
	        "White",
	        "Black",
	        "Red",
	        "Green",
	        "Blue",
	        "Cyan",
	        "Yellow",
	        "Magenta",
	        "Brown",
	        "DarkGreen",
	        "DarkBlue",
	        "DarkCyan",
	        "Orange",
	        "Grey"
        };
        public Size COLOR_COMBOBOX_ITEM_SIZE = new Size(47,5);
        private bool settingBackupCreated = false;
        /// <summary>
        /// This file in the model attributes folder is replaced for the run and restored
        /// afterwards.
        /// </summary>
        private const string MODEL_SBL_FILE_NAME = "standard.sbl";
        private const string MODEL_BACKUP_SBL_FILE_NAME = "standard.sbl_csdr006backup";

        private int progressBarCounter = 0;                 //!< used to track the progress bar value
        /// <summary>
        /// Every mark this class inserts gets this key and value. Deletion only removes items that
        /// carry both.
        /// </summary>
        private string UDAKeyName = "CS_LOADS_ON_DRAWING_KEY";          //!< user defined attribute key name
        private string UDAValueName = "CS_LOADS_ON_DRAWING";            //!< user defined attribute key name value pair
        private int maxProgressBarValue = 1000;                         //!< maximum value to be set on the progressbar, narrows the range between 0-base value
        

        /// <summary>
        /// initialize the variables within the application that are universal
        /// </summary>
        /// <param name="drawHand">current active drawing handler</param>
        /// <param name="currentModel">current model</param>
        /// <param name="csLocalization">language file</param>
        public void LoadsDrawingsInit(DrawingHandler drawHand, Model currentModel, CSLocalization csLocalization)
        {
            model = currentModel;
            drawHandler = drawHand;
            // A null drawing is only reported here. Later commits use currentDrawing without
            // checking it.
            currentDrawing = drawHandler.GetActiveDrawing();

            if (currentDrawing == null)
                Operation.DisplayPrompt(csLocalization.GetText("DRAWING_NOT_OPEN"));
        }

        /// <summary>
        /// draw the loads on each view of the current drawing's sheet
        /// </summary>
        /// <param name="worker">used to update the progress bar on the datasheet</param>
        public void InitializeView(BackgroundWorker worker)
        {
            DrawingObjectEnumerator views = currentDrawing.GetSheet().GetAllViews();
            while (views.MoveNext())
            {
                if (views.Current is View)
                    InitializeViewImplementation(views.Current as View, worker);
            }
        }

        /// <summary>
        /// Main function, directs the application, picks pick, creates list of all loads that apply in the current view
        /// background worker will update progress bar for start of large view selection, get list of loads from view selection
        /// function: GetVMainLoads()
        /// 
        /// then method will see what loads are in the view and then handle each on per view basis
        /// ScaleLoadLines() if loads are found, handles drawing lines for loads, and updates progress bar
        /// function: CheckForLoadsNInitView()
        /// </summary>
        /// <param name="vw">current view that we are evaluating</param>
        /// <param name="worker">used to update the progress bar on the datasheet</param>
        private void InitializeViewImplementation(View vw, BackgroundWorker worker)
        {
            CoordinateSystem originalViewCS = vw.ViewCoordinateSystem; //orginal coordinate system, so we can change back at end of method
            WorkPlaneHandler workPlaneHandler = model.GetWorkPlaneHandler(); //object used to change model coordinatesystem to view
            TransformationPlane tempCoordinateSystem = workPlaneHandler.GetCurrentTransformationPlane(); //copy instance of the current model coordinate system so we can change it back at end method

            // Set the required tranformation plane into view coordinates. 
            // This simplifies the calculations within the drawing, as we are working in 2-D
            workPlaneHandler.SetCurrentTransformationPlane(new TransformationPlane(originalViewCS));

            // The load list is filled while the view's work plane is active, so every position
            // stored in it is in view coordinates.
            GetVMainLoads(vw, maxProgressBarValue, worker);

            worker.ReportProgress(0);
            vw.Select(); //select the view we are evaluating

            if (vMainLoads != null && vMainLoads.Count > 0)
            {
                // Marks are only added while the temporary settings file is in place. If it cannot
                // be written, the view is left unchanged and the work plane is put back.
                if (!CreateBackupModel())
                {
                    workPlaneHandler.SetCurrentTransformationPlane(tempCoordinateSystem);
                    return;
                }

                CheckForLoadsNInitView(vw, maxProgressBarValue, worker);

                // Restore the original settings file.
                RestoreBackupModel();
            }
            worker.ReportProgress(maxProgressBarValue);
            workPlaneHandler.SetCurrentTransformationPlane(tempCoordinateSystem); //put the tempCoordinateSystem back in place
        }

        /// <summary>
        /// collect the loads that lie within the bounding box of the view
        /// </summary>
        /// <param name="vw">view to evaluatate</param>
        /// <param name="updateMaxValue">max value of the load list we are going to parse through in the view</param>
        /// <param name="worker">used to update the progress bar component</param>
        private void GetVMainLoads(View vw, int updateMaxValue, BackgroundWorker worker)
        {
            vMainLoads = new List<Load>();
            ModelObjectEnumerator mo = null;

            int cnt;
            vw.Select(); //ensure our selection contains all parts withing the view
            cnt = 0;
            AABB aabb = vw.RestrictionBox;
            // Loads are taken from the view restriction box, so any load inside the box is drawn,
            // including loads hidden in the view.
            mo = model.GetModelObjectSelector().GetObjectsByBoundingBox(aabb.MinPoint, aabb.MaxPoint);
            mo.SelectInstances = false;
            int progressValue;
            int tempMaxValue = progressBarCounter;
            int selectedSize = mo.GetSize();
            if (mo != null)
            {
                while (mo.MoveNext())
                {
                    if (mo.Current is Load)
                    {
                        bool add = true;
                        // When excluding is on, loads that match the filter are left out. An empty
                        // filter name turns exclusion off.
                        if (excludeLoadGroup && filterName != "" && Operation.ObjectMatchesToFilter(mo.Current, filterName))
                            add = false;
                        if (add)
                        {
                            if (mo.Current is LoadPoint)
                                vMainLoads.Add(mo.Current as LoadPoint);
                            else if (mo.Current is LoadLine)
                                vMainLoads.Add(mo.Current as LoadLine);
                            else if (mo.Current is LoadArea)
                                vMainLoads.Add(mo.Current as LoadArea);
                            else if (mo.Current is LoadUniform)
                                vMainLoads.Add(mo.Current as LoadUniform);
                        }
                    }
                    // cnt is zero based, so the last report is slightly below the maximum. The
                    // offset carries on from where the previous stage left the bar.
                    progressValue = (int)((double)cnt / selectedSize * updateMaxValue);
                    progressBarCounter = progressValue + tempMaxValue;
                    worker.ReportProgress(progressBarCounter);        // update the progress bar with the value for the current view
                    cnt++;
                }
            }
        }

        /// <summary>
        /// add the load labels and symbols as well as load lines and polygons
        /// </summary>
        /// <param name="vw">current view to create lines on</param>
        /// <param name="updateMaxValue">max value that progress bar will be incremented into</param>
        /// <param name="worker">used to update the progress bar</param>
        private void CheckForLoadsNInitView(View vw, int updateMaxValue, BackgroundWorker worker)
        {
            double viewScale;
            string stringAttribute;

            progressBarCounter = 0;
            viewScale = vw.Attributes.Scale; // get the current view scale
            //
            // Get the lines/polygons and point loads
            GetViewObjectsNDelete(vw.GetAllObjects(), updateMaxValue, worker);
            // The counters are reset after deletion, so the drawing pass starts the bar again from
            // zero.
            progressBarCounter = 0;
            int tempProgressBarCounter = progressBarCounter;
            int vMainLoadCnt = vMainLoads.Count; //for progress bar, get size of loads to process in this view
            for (int cnt = 0; cnt < vMainLoads.Count; cnt++)
            {
                if (vMainLoads[cnt] is LoadPoint)
                {
                    vMainLoads[cnt].Select();
                    Point symbolTxtPosition = new Point((vMainLoads[cnt] as LoadPoint).Position); //get position of load point
                    // Only the Z part of the force is used for the label.
                    CreateSymbolTextLoad(vw, symbolTxtPosition, (vMainLoads[cnt] as LoadPoint).P.Z, (vMainLoads[cnt] as LoadPoint).Group.GroupName); //get position information
                }
                if (vMainLoads[cnt] is LoadLine)
                {
                    vMainLoads[cnt].Select();
                    LoadLine loadLine = vMainLoads[cnt] as LoadLine;
                    Point p1 = new Point(loadLine.Position1);
                    p1.Z = 0;
                    Point p2 = new Point(loadLine.Position2);
                    p2.Z = 0;
                    double width;
                    stringAttribute = UpdateLineParamsByLoadValue(loadLine, out width);           // get line params by ranges set by user
                    CreateLoadLines(vw, p1, p2, stringAttribute, width);    // create the polygon with new attributes
                    if (addLoadGroupName || addLoadValue)
                        CreateLoadLines_NumberLoad(vw, vMainLoads[cnt]);
                }
                if (vMainLoads[cnt] is LoadArea)
                {
                    vMainLoads[cnt].Select();
                    LoadArea loadArea = vMainLoads[cnt] as LoadArea;
                    //
                    // Create a list of the points that make up the Polygon.
                    // The points that make up the polygon must be in a clockwise
                    // direction in order for the hatches to display properly
                    PointList loadOutline = new PointList();
                    // Z is dropped because the work plane is the view plane, so X and Y are
                    // drawing coordinates and the polygon is flat in the view.
                    Point p1 = new Point(loadArea.Position1.X, loadArea.Position1.Y);
                    Point p2 = new Point(loadArea.Position2.X, loadArea.Position2.Y);
                    Point p3 = new Point(loadArea.Position3.X, loadArea.Position3.Y);
                    // The fourth corner completes a parallelogram from the three stored corners,
                    // so p1-p2-p3-p4 is a closed ring in drawing order. Example: p1 (0,0), p2
                    // (0,5), p3 (4,5) gives p4 = (0,0) + ((4,5) - (0,5)) = (4,0).
                    Point p4 = p1 + (p3 - p2);

                    loadOutline.Add(p1);
                    loadOutline.Add(p2);
                    loadOutline.Add(p3);
                    loadOutline.Add(p4);

                    stringAttribute = UpdatePolygonParamsByLoadValue(loadArea.P1.Z); // get polygon params by ranges set by user
                    CreateLoadPolygon(vw, loadOutline, stringAttribute);     //create the polygon with new attributes
                    if (addLoadGroupName || addLoadValue)
                        CreateLoadLines_NumberLoad(vw, loadArea.P1.Z, loadOutline, loadArea.Group.GroupName);
                }
                if (vMainLoads[cnt] is LoadUniform)
                {
                    vMainLoads[cnt].Select();
                    LoadUniform loadUniform = vMainLoads[cnt] as LoadUniform;

                    PointList loadOutline = new PointList();
                    foreach (Point x in loadUniform.Polygon.Points)
                    {
                        loadOutline.Add(new Point(x.X, x.Y));
                    }

                    stringAttribute = UpdatePolygonParamsByLoadValue(loadUniform.P1.Z); // get polygon params by ranges set by user
                    CreateLoadPolygon(vw, loadOutline, stringAttribute);     //create the polygon with new attributes
                    if (addLoadGroupName || addLoadValue)
                        CreateLoadLines_NumberLoad(vw, loadUniform.P1.Z, loadOutline, loadUniform.Group.GroupName); //create the text add new value
                }
                //this updates progress bar, ensuring loads are paired with proper progress bar
                int progressValue = (int)((double)cnt / vMainLoadCnt * updateMaxValue);
                progressBarCounter = progressValue + tempProgressBarCounter;
                worker.ReportProgress(progressBarCounter);        // update the progress bar with the value for the current view
            }
            // Setting 0 and then half before the commit shows progress while the commit, which can
            // take a while, is running.
            worker.ReportProgress(0);
            worker.ReportProgress(maxProgressBarValue / 2);
            // Note that the changes are only visible (in the drawing list) after commit.
            currentDrawing.CommitChanges();
            worker.ReportProgress(maxProgressBarValue);
        }

        /// <summary>
        /// function creates the loads on the drawing as a symbol, or as a cross made of lines
        /// </summary>
        /// <param name="vw">view we add the load to</param>
        /// <param name="pt1">point of the Point load</param>
        /// <param name="loadValue">value of the load</param>
        /// <param name="groupName">name of the load group</param>
        private void CreateSymbolTextLoad(View vw, Point pt1, double loadValue, string groupName)
        {
            Symbol symbolLoad = null;
            // With an empty symbol file name a cross of two lines is drawn instead of a symbol.
            if (nameSymbolAttributes != "") //if user defined attribute file name set, iif not default to attributes of point
            {
                SymbolInfo symbolInfo = new SymbolInfo(nameSymbolAttributes, numberSymbolAttributes);  // create attributes
                Symbol.SymbolAttributes symbolAttributes = new Symbol.SymbolAttributes();
                symbolAttributes.Height = symbolHeight;

                symbolAttributes.Color = GetTeklaColourByComboboxIndex(indexSymbolColor);  // create and draw the point load symbol
                symbolAttributes.PreferredPlacing = PreferredSymbolPlacingTypes.PointPlacingType();
                symbolLoad = new Symbol(vw, pt1, symbolInfo, symbolAttributes);
                if (addLoadGroupName || addLoadValue)
                    CreateText_Load(vw, pt1, loadValue, groupName); //create load text
            }
            else
            {
                //
                // Set symbol size to a cross scaled by the view scale
                double halfLargestSymbolSize = textLineWidthOffset * vw.Attributes.Scale;
                double halfSmallestSymbolSize = lineWidthOffset * vw.Attributes.Scale;

                // The first line runs from top left to bottom right. Swapping the X values below
                // gives the second diagonal, and the label is placed at the end corner of that
                // second line.
                Point cornerPt1 = new Point(pt1.X - halfSmallestSymbolSize, pt1.Y + halfLargestSymbolSize);
                Point cornerPt2 = new Point(pt1.X + halfSmallestSymbolSize, pt1.Y - halfLargestSymbolSize);

                CreateLine(vw, cornerPt1, cornerPt2, DrawingColors.DarkGreen); // create the symbol for the load

                cornerPt1.X = pt1.X + halfSmallestSymbolSize;
                cornerPt2.X = pt1.X - halfSmallestSymbolSize;

                CreateLine(vw, cornerPt1, cornerPt2, DrawingColors.DarkGreen); // create the symbol for the load
                if (addLoadGroupName == true || addLoadValue == true)
                    CreateText_Load(vw, cornerPt1, loadValue, groupName); //create load text
            }
            // Only a symbol that inserted is tagged. The cross lines and labels are tagged inside
            // their own helpers.
            if (symbolLoad != null && symbolLoad.Insert())
                symbolLoad.SetUserProperty(UDAKeyName, UDAValueName);
        }

        /// <summary>
        /// creates line for a load
        /// </summary>
        /// <param name="vw">current view we evaluate</param>
        /// <param name="pt1">point 1 of the line</param>
        /// <param name="pt2">point 2 of the line</param>
        /// <param name="lineColor">color of the line</param>
        private void CreateLine(View vw, Point pt1, Point pt2, DrawingColors lineColor)
        {            
            // Create a new Line graphic and ensure it does not fail to insert
            Line line = new Line(vw, pt1, pt2);
            // With no line attribute name set, a solid line in the given colour with a start
            // arrowhead is used.
            if (nameLineAttributes != "") //load from sbl (supposedly) otherwise use default attributes
                line.Attributes.LoadAttributes(nameLineAttributes); //load attributes from the sbl
            else
            {
                line.Attributes.Line.Color = lineColor;
                line.Attributes.Line.Type = LineTypes.SolidLine; // set custum properties
                line.Attributes.Arrowhead.ArrowPosition = ArrowheadPositions.Start;
                line.Attributes.Arrowhead.Height = 2.0;
                line.Attributes.Arrowhead.Width = 3.0;
            }
            // Each item is tagged with the key and value pair after insert, so the next run can
            // find and delete only marks made by this class.
            if (line.Insert())
                line.SetUserProperty(UDAKeyName, UDAValueName);
        }

        /// <summary>
        /// function handles the drawing of load lines in the views 
        /// </summary>
        /// <param name="vw">current view we are working in</param>
        /// <param name="pt1">start point of the line</param>
        /// <param name="pt2">point two of the line</param>
        /// <param name="stringAttribute">attribute file name for the polygon</param>
        /// <param name="width">width of the load line</param>
        private void CreateLoadLines(View vw, Point pt1, Point pt2, string stringAttribute, double width)
        {
            //
            // Create corners to make up the "sides" of the Polygon.
            Vector vecDir = new Vector(pt2 - pt1);
            // Z is zeroed after normalising, so a line that is not flat in the view has an
            // in-plane direction shorter than one and a narrower band.
            vecDir.Normalize();
            vecDir.Z = 0;   // Zero out any Z value

            PointList loadSide = new PointList();

            // create coordinates
            Vector vecDown = new Vector(vecDir.Y, -vecDir.X, 0);
            // The band is offset by half the width on each side, so the full width of the hatched
            // band equals width. Example: width 10 along X gives corners at Y = -5 and Y = +5.
            vecDown = vecDown * (width / 2);

            // Draw out the polygon beam projection
            Point pointHold = new Point(pt1 + vecDown);
            loadSide.Add(pointHold);

            pointHold = new Point(pt2 + vecDown);
            loadSide.Add(pointHold);

            pointHold = new Point(pt2 - vecDown);
            loadSide.Add(pointHold);

            pointHold = new Point(pt1 - vecDown);
            loadSide.Add(pointHold);

            CreateLoadPolygon(vw, loadSide, stringAttribute);
        }

        /// <summary>
        /// function creates a polygon based on the symbol list of points
        /// used to draw lines or area loads
        /// </summary>
        /// <param name="view"></param>
        /// <param name="points"></param>
        private void CreateLoadPolygon(View view, PointList loadSide, string stringAttribute)
        {
            //
            // Create the Polygon and store in database
            Tekla.Structures.Drawing.Polygon polygon = new Tekla.Structures.Drawing.Polygon(view, loadSide);

            // A null attribute name gives the fixed orange outline with yellow hatch. An empty
            // string is still passed on to LoadAttributes.
            if (stringAttribute != null) //new attributes, if the attributes are null, use default attributes
                polygon.Attributes.LoadAttributes(stringAttribute);
            else
            {
                polygon.Attributes.Line.Color = DrawingColors.Orange;
                polygon.Attributes.Line.Type = LineTypes.SolidLine;
                polygon.Attributes.Hatch.Angle = 0.0;
                polygon.Attributes.Hatch.Name = "GenericSteel";
                polygon.Attributes.Hatch.Color = DrawingHatchColors.Yellow;
                polygon.Attributes.Hatch.ScaleX = 1.0;
                polygon.Attributes.Hatch.ScaleY = 1.0;
            }
            // The tag can only be set once the object exists in the drawing, which is why it comes
            // after Insert.
            if (polygon.Insert())
                polygon.SetUserProperty(UDAKeyName, UDAValueName);
        }
        /// <summary>
        /// Creates the load text value on the drawing
        /// </summary>
        /// <param name="vw">current view we are evaluating</param>
        /// <param name="pt1">point load attached to text</param>
        /// <param name="loadValue">value of the load</param>
        private void CreateText_Load(View vw, Point pt1, double loadValue, string groupName)
        {
            // Loads are in N and labels in kN, so the value is divided by 1000. A value of -999 kN
            // is skipped and gets no label.
            if (Compare.NE(loadValue / 1000, -999))
            {
                TextAttributes txtAttribute = SetTextAttributes();  // set properties of the text

                string strValue = "";
                if (addLoadValue == true)
                    strValue = (Math.Abs(loadValue) / 1000).ToString() + "KN";

                if (addLoadGroupName == true)
                    strValue = strValue + " (" + groupName + ")";
                // create text attributes on the line
                Point txtPosition = new Point(pt1); //create a copy of the property value
                // The text starts to the right of the point by (font height + label length) times
                // the view scale. Example: height 3, 8 characters and scale 50 give 550.
                txtPosition.X += ((txtAttribute.Font.Height + strValue.Length) * vw.Attributes.Scale);

                Text loadValue_Text = new Text(vw, txtPosition, strValue, txtAttribute);
                if (loadValue_Text.Insert())
                    loadValue_Text.SetUserProperty(UDAKeyName, UDAValueName);
            }
        }

        /// <summary>
        /// function handles drawing the load text along the lines drawn on the drawings
        /// </summary>
        /// <param name="vw">current view that we are working in (each view gets evaulated seperately)</param>
        /// <param name="loadLin">line load to label</param>
        private void CreateLoadLines_NumberLoad(View vw, Load loadLin)
        {
            LoadLine loadLine = loadLin as LoadLine;
            Point basePoint = new Point(loadLine.Position1);
            Point insertPoint = new Point(loadLine.Position2);

            // Whichever end has the larger coordinate, this gives the midpoint on each axis.
            // Example: X1 = 10, X2 = 2 gives 10 - 8 / 2 = 6.
            if (Compare.GT(basePoint.X, insertPoint.X))
                basePoint.X = basePoint.X - (Math.Abs(basePoint.X - insertPoint.X) / 2.0);
            else
                basePoint.X = insertPoint.X - (Math.Abs(basePoint.X - insertPoint.X) / 2.0);

            if (Compare.GT(basePoint.Y, insertPoint.Y))
                basePoint.Y = basePoint.Y - (Math.Abs(basePoint.Y - insertPoint.Y) / 2.0);
            else
                basePoint.Y = insertPoint.Y - (Math.Abs(basePoint.Y - insertPoint.Y) / 2.0);

            TextAttributes textAttributes = SetTextAttributes(); // set the text characteristics

            // Now create the perpendicular vector.
            Vector lineDir = new Vector(loadLine.Position1 - loadLine.Position2);
            lineDir.Z = 0;
            Vector vector_base = new Vector(lineDir.Y, -lineDir.X, 0);
            vector_base.Normalize();

            textAttributes.PreferredPlacing = PreferredTextPlacingTypes.AlongLinePlacingType();
            AlongLinePlacing alongLinePlacing = new AlongLinePlacing(loadLine.Position1, loadLine.Position2);

            // The label is pushed off the midpoint by one scaled font height plus half the default
            // band width. Example: font height 3, scale 20 and lineWidth 10 give 3 * 20 + 5 = 65.
            basePoint = basePoint + (vector_base * ((textAttributes.Font.Height * vw.Attributes.Scale) + (lineWidth / 2.0))); //move point off the load line a little, so text is easier to view

            string tempStringAttribute = "";
            if (addLoadValue)
            {
                tempStringAttribute = (Math.Abs(loadLine.P1.Z) / 1000).ToString() + "kN/m";
                // Only the two-value line forms get a second value in the label, so the text
                // follows the same rule as the range test.
                if (loadLine.LoadForm == LoadLine.LineLoadFormEnum.LOAD_FORM_LINE_2 || loadLine.LoadForm == LoadLine.LineLoadFormEnum.LOAD_FORM_LINE_4)
                    tempStringAttribute = tempStringAttribute + " to " + (Math.Abs(loadLine.P2.Z) / 1000).ToString() + "kN/m";
            }

            if (addLoadGroupName)
                tempStringAttribute = tempStringAttribute + " (" + loadLin.Group.GroupName + ")";

            Text textLoad = new Text(vw, basePoint, tempStringAttribute, alongLinePlacing, textAttributes);
            if (textLoad.Insert())
                textLoad.SetUserProperty(UDAKeyName, UDAValueName);
        }

        private void CreateLoadLines_NumberLoad(View vw, double zPValue, PointList loadOutline, string groupName)
        {
            PointList polyline = GetRoofWallEquivalent(loadOutline);
            Point textPoint = new Point(polyline[0]);
            TextAttributes textAttributesInstance = SetTextAttributes();
            string strValue = "";
            if (addLoadValue == true)
                strValue = (Math.Abs(zPValue) / 1000).ToString() + "KN/m";

            if (addLoadGroupName == true)
                strValue = strValue + " (" + groupName + ")";

            Vector lineDir = new Vector(textPoint - polyline[1]);
            lineDir.Z = 0.0;
            Vector vector_base = new Vector(lineDir.Y, -lineDir.X, 0.0);
            vector_base.Normalize();

            // Normalize(2.0) gives the direction a length of 2, so the shift along the edge below
            // is twice distanceX or distanceY, while the perpendicular shift uses a unit vector.
            lineDir.Normalize(2.0);

            textAttributesInstance.PreferredPlacing = PreferredTextPlacingTypes.AlongLinePlacingType();
            AlongLinePlacing alongLinePlacing = new AlongLinePlacing(polyline[0], polyline[1]);


            // Offsets are in paper units times the view scale. Example: font height 3, a 10
            // character label and scale 50 give distanceX = (3 + 10) / 2 * 50 = 325 and distanceY
            // = 3 * 2 * 50 = 300.
            double distanceX = (textAttributesInstance.Font.Height + strValue.Length) / 2.0 * vw.Attributes.Scale;
            double distanceY = (textAttributesInstance.Font.Height * 2.0) * vw.Attributes.Scale;

            // X and Y use different distances, so the label is shifted diagonally away from the
            // chosen corner and not just along or across the edge.
            textPoint.X = textPoint.X + (lineDir.X * -distanceX) + (vector_base.X * distanceX);
            textPoint.Y = textPoint.Y + (lineDir.Y * -distanceY) + (vector_base.Y * distanceY);

            Text topText = new Text(vw, textPoint, strValue, alongLinePlacing, textAttributesInstance);
            if (topText.Insert())
            {
                topText.SetUserProperty(UDAKeyName, UDAValueName);
            }
        }

        /// <summary>
        /// set the desired text properties to the current component
        /// </summary>
        /// <returns>instance of the text attributes, dependent on the user</returns>
        private TextAttributes SetTextAttributes()
        {
            TextAttributes textAttributeInstance = new TextAttributes();
            // An empty attribute name gives magenta Arial text of height 3 with no frame.
            if (nameTextAttributes != "")  //load from sbl (supposedly) otherwise use default attributes
                textAttributeInstance.LoadAttributes(nameTextAttributes);
            else
            {
                textAttributeInstance.PreferredPlacing = PreferredTextPlacingTypes.PointPlacingType();
                textAttributeInstance.PlacingAttributes.IsFixed = true;
                textAttributeInstance.PlacingAttributes.PlacingDistance.MinimalDistance = 5.0;
                textAttributeInstance.PlacingAttributes.PlacingDistance.SearchMargin = 1.0;
                textAttributeInstance.Font.Color = DrawingColors.Magenta;
                textAttributeInstance.Font.Name = "Arial"; // set the font properties that we want
                textAttributeInstance.Font.Height = 3.0;
                textAttributeInstance.Frame.Type = FrameTypes.None;
            }
            return textAttributeInstance;
        }

        // Returns a polyline equivalent to
        // a roof or wall line along distributed
        // elements like roof or wall
        //
        // Here is an example image as a reference.
        //
        // LoadArea/LoadUniform                   Distibuted element
        //   pt2 (2)                                   pt1(3) 
        //    +---------------------------------------+  These 2 points
        //    |                                       |  make a distributed
        //    |                                       |  element like a
        //    |                                       |  wall or roof
        //     '--------------------------------------' 
        //  pt1 (1)                                  pt4 (4)
        //       \                                  /     
        //        \                                /            
        //         \ (pt1 + (pt3 - pt2))          /   
        //          +---------------------------+     
        //   (this is returned as pt2)            (pt3 is returned
        //                                     as pt1)
        // 
        //
        // The polyline returned is made up of 2
        // in the above image these would be 
        // pt2 and pt3.
        private PointList GetRoofWallEquivalent(PointList loadOutline)
        {
            Point closestP = loadOutline[0];
            Point origin = new Point(0.0, 0.0, 0.0);

            double closestDistance = Distance.PointToPoint(closestP, origin);
            int closestIdx = 0;
            for (int cnt = 1; cnt < loadOutline.Count; cnt++)
            {
                double tempDist = Distance.PointToPoint(loadOutline[cnt], origin);
                // This keeps the corner closest to the view origin, because the running value is
                // replaced whenever it is greater than the new distance. On equal distances the
                // earlier corner stays.
                if (Compare.GT(closestDistance, tempDist))
                {
                    closestP = loadOutline[cnt];
                    closestDistance = tempDist;
                    closestIdx = cnt;
                }
            }

            PointList pL = new PointList();
            pL.Add(closestP);

            // Find pt3 in the image above.
            int prevIdx;
            if (closestIdx == 0)
                prevIdx = loadOutline.Count - 1;
            else
                prevIdx = closestIdx - 1;

            int nextIdx;
            if (closestIdx == loadOutline.Count - 1)
                nextIdx = 0;
            else
                nextIdx = closestIdx + 1;

            // Of the two neighbours the lower one in Y is taken, and on equal Y the one with the
            // larger X. Together with the chosen corner it gives the edge the label is placed
            // along.
            if (Compare.LT(loadOutline[prevIdx].Y, loadOutline[nextIdx].Y))
                pL.Add(loadOutline[prevIdx]);
            else if (Compare.EQ(loadOutline[prevIdx].Y, loadOutline[nextIdx].Y))
            {
                if (Compare.GT(loadOutline[prevIdx].X, loadOutline[nextIdx].X))
                    pL.Add(loadOutline[prevIdx]);
                else
                    pL.Add(loadOutline[nextIdx]);
            }
            else
                pL.Add(loadOutline[nextIdx]);
            return pL;
        }

        /// <summary>
        /// gets the polygon attribute based on the Z (absolute value) point
        /// </summary>
        /// <param name="zPointValue">z value of the load</param>
        /// <returns>attribute file name</returns>
        private string UpdatePolygonParamsByLoadValue(double zPointValue)
        {
            if (polygonRangeList != null && polygonRangeList.Count > 0)
            {
                // The list is ignored unless ranges are enabled. With no match, or no ranges,
                // namePolygonAttributes is returned.
                if (usePolygonRanges)
                {
                    string stringAttribute = namePolygonAttributes;
                    double pValue = Math.Abs(zPointValue) / 1000;
                    for (int nIndex = 0; nIndex < polygonRangeList.Count; nIndex++)
                    {
                        RangeData rangeData = polygonRangeList[nIndex];
                        // The ranges are tested in list order and the first match wins, so setting
                        // the index to Count stops the loop. Ranges that overlap go to the earlier
                        // entry. Bounds are inclusive. Example: 5 kN matches both 0-5 and 5-10,
                        // and the first one is used.
                        if (Compare.GE(pValue, rangeData.min) && Compare.LE(pValue, rangeData.max))
                        {
                            stringAttribute = rangeData.nameAttribute;
                            nIndex = polygonRangeList.Count;
                        }
                    }
                    return stringAttribute;
                }
            }
            return namePolygonAttributes;
        }

        /// <summary>
        /// get the line attribute based on the load value range the load falls into
        /// </summary>
        /// <param name="loadLine">current load being evaluated</param>
        /// <returns>attribute file name</returns>
        private string UpdateLineParamsByLoadValue(LoadLine loadLine, out double width)
        {
            // The width stays at lineWidth unless a range matches, and then the width of that
            // range is used.
            width = lineWidth; //set to default
            if (lineRangeList != null && lineRangeList.Count > 0)
            {
                if (useLineRanges)
                {
                    string stringAttribute = nameLineAttributes;
                    double p1_Value = Math.Abs(loadLine.P1.Z) / 1000;
                    double p2_Value;
                    // A single-value line form uses P1 for both ends.
                    if (loadLine.LoadForm == LoadLine.LineLoadFormEnum.LOAD_FORM_LINE_2 || loadLine.LoadForm == LoadLine.LineLoadFormEnum.LOAD_FORM_LINE_4)
                        p2_Value = Math.Abs(loadLine.P2.Z) / 1000;
                    else
                        p2_Value = p1_Value;
                    for (int pIndex = 0; pIndex < lineRangeList.Count; pIndex++)
                    {
                        RangeData rangeData = lineRangeList[pIndex];
                        // Both end values must lie inside one range. A varying load that crosses a
                        // range bound keeps the default attribute and width.
                        if (Compare.GE(p1_Value, rangeData.min) && Compare.GE(p2_Value, rangeData.min) &&
                                 Compare.LE(p1_Value, rangeData.max) && Compare.LE(p2_Value, rangeData.max))
                        {
                            stringAttribute = rangeData.nameAttribute;
                            pIndex = lineRangeList.Count;
                            width = rangeData.width;
                        }
                    }
                    return stringAttribute;
                }
            }
            return nameLineAttributes;
        }

        /// <summary>
        /// go through all the objects on the drawing and remove items that were created by this program
        /// </summary>
        /// <param name="drawObjectEnum">all objects on a this drawing</param>
        /// <param name="updateMaxValue">max value of the progress bar</param>
        /// <param name="worker">used to update the progress bar</param>
        private void GetViewObjectsNDelete(DrawingObjectEnumerator drawObjectEnum, int updateMaxValue, BackgroundWorker worker)
        {
            //
            // Select all the Line types on the drawing
            List<DrawingObject> deleteObjects = new List<DrawingObject>();

            int viewCount;
            // The total is taken before enumerating, so the progress fraction stays fixed while
            // objects are found.
            int numOfObjects = drawObjectEnum.GetSize(); //have a copy, of the total, since it will change as objects are deleted
            int tempProgressBarCounter = progressBarCounter;
            int cnt = 0;
            drawObjectEnum.SelectInstances = false; // Turn off selecting the instances.

            // Objects are gathered first and deleted only after the loop ends, so the drawing is
            // not changed while it is being enumerated.
            while (drawObjectEnum.MoveNext())
            {
                // Each object is judged by its own user property.
                string outValue = "";
                if (drawObjectEnum.Current is Line) //lines were created by this program
                {
                    Line line = drawObjectEnum.Current as Line;
                    line.GetUserProperty(UDAKeyName, ref outValue);
                    if (UDAValueName.Equals(outValue))
                        deleteObjects.Add(line);
                }
                if (drawObjectEnum.Current is Tekla.Structures.Drawing.Polygon) //polygons were created by this program
                {
                    Tekla.Structures.Drawing.Polygon polygon = drawObjectEnum.Current as Tekla.Structures.Drawing.Polygon;
                    polygon.GetUserProperty(UDAKeyName, ref outValue);
                    if (UDAValueName.Equals(outValue))
                        deleteObjects.Add(polygon);
                }
                if (drawObjectEnum.Current is Text) //text was created by this program
                {
                    Text text = drawObjectEnum.Current as Text;
                    text.GetUserProperty(UDAKeyName, ref outValue);
                    if (UDAValueName.Equals(outValue))
                        deleteObjects.Add(text);
                }
                if (drawObjectEnum.Current is Symbol) //symbols were created by this program
                {
                    Symbol symbol = drawObjectEnum.Current as Symbol;
                    symbol.GetUserProperty(UDAKeyName, ref outValue);
                    if (UDAValueName.Equals(outValue))
                        deleteObjects.Add(symbol);
                }
                // Progress runs from 0 to updateMaxValue over the objects. Example: 250 of 1000
                // objects with a maximum of 1000 gives 250.
                viewCount = (int)((double)cnt / numOfObjects * updateMaxValue);
                progressBarCounter = viewCount + tempProgressBarCounter;
                worker.ReportProgress(progressBarCounter);        // update the progress bar with the value for the current view
                cnt++;
            }
            if (deleteObjects != null)
            {
                cnt = 0;
                numOfObjects = deleteObjects.Count;
                progressBarCounter = viewCount = 0;
                tempProgressBarCounter = viewCount;
                foreach (DrawingObject obj in deleteObjects)
                {
                    obj.Delete();
                    viewCount = (int)((double)cnt / numOfObjects * updateMaxValue);
                    progressBarCounter = viewCount + tempProgressBarCounter;
                    worker.ReportProgress(progressBarCounter);        // update the progress bar with the value for the current view
                    cnt++;
                }
                deleteObjects = null;
                // The deletions are committed before any new marks are added, so marks from an
                // earlier run never sit next to the new ones.
                currentDrawing.CommitChanges();
            }
        }
        /// <summary>
        ///converts combobox values (by array index) to the appropriate drawingColor
        /// </summary>
        /// <param name="colourComboboxSelectedIndex">index of the combobox item</param>
        /// <returns>drawingColor</returns>
        public DrawingColors GetTeklaColourByComboboxIndex(int colourComboboxSelectedIndex)
        {
            DrawingColors defaultTeklaColor = DrawingColors.Black;
            var drawingColorsValues = Enum.GetValues(typeof(DrawingColors));
            // The colour is matched by its name in DrawingColors. A name that is not found gives
            // Black. The index must be within the 14 entries of the names array.
            var index = Array.FindIndex(Enum.GetNames(typeof(DrawingColors)), a => a.Equals(m_SymbolColorComboboxColorNames[colourComboboxSelectedIndex]));
            if (index >= 0 && Enum.IsDefined(typeof(DrawingColors), (DrawingColors)drawingColorsValues.GetValue(index)))
                defaultTeklaColor = (DrawingColors)drawingColorsValues.GetValue(index);
            return defaultTeklaColor;
        }

        /// <summary>
        /// create the backup sbl file, so if an error occurs during program execution, we may restore it without user knowing
        /// </summary>
        /// <returns></returns>
        private Boolean CreateBackupModel()
        {
            Boolean success = true;
            StreamWriter sW = null;
            string pathStr = GetPathToModelAttributesDirectory();
            try
            {
                FileInfo fInfo = new FileInfo(pathStr + MODEL_SBL_FILE_NAME);
                if (fInfo.Exists == true)
                {
                    // If the file standard.sbl exists, we need to make copy (backup) of that,
                    // but with different name (at least on NT you can have any number of different file names
                    // point to same file). This allows us to restore standard.sbl from backup
                    // even just by renaming the backup copy.
                    fInfo.CopyTo(pathStr + MODEL_BACKUP_SBL_FILE_NAME, true);

                    // Opening the file with CreateText truncates it, and the three lines written
                    // below replace its contents while the view is being processed.
                    sW = fInfo.CreateText();

                    sW.WriteLine("XS_NDRAWINGS = 1");
                    sW.WriteLine("XS_DRAWING1_NVIEWS = 1");
                    sW.WriteLine("XS_DRAWING1_VIEW1 = VC");
                    // False means an original existed, so the restore step copies the backup back.
                    // True means the file was made here, so the restore step deletes it.
                    settingBackupCreated = false; // the original file will be restored from the backup later
                }
                else
                {
                    // If there is no original standard.sbl, we temporarily create one. While
                    // there is an instance of standard.sbl, we can open only view from view list.
                    // This prevents user for mdifying more than one view at a time, which
                    // would result very hard situations for the program to handle.
                    sW = fInfo.CreateText();
                    sW.WriteLine("XS_NDRAWINGS = 1");
                    sW.WriteLine("XS_DRAWING1_NVIEWS = 1");
                    sW.WriteLine("XS_DRAWING1_VIEW1 = VC");
                    settingBackupCreated = true;
                }
            }
            catch
            {
                success = false;
            }
            finally
            {
                // The writer is flushed and closed even when a write fails, so the file is not
                // held open.
                if (sW != null)
                {
                    sW.Flush();
                    sW.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// restore the back sbl file if one was created
        /// </summary>
        private void RestoreBackupModel()
        {
            string pathStr = GetPathToModelAttributesDirectory();
            try
            {
                // The settings file is only deleted when this class created it. Otherwise the
                // backup is copied back and then removed.
                if (settingBackupCreated == true)
                {
                    File.Delete(pathStr + MODEL_SBL_FILE_NAME);
                }
                else
                {
                    if (settingBackupCreated == false)
                    {
                        FileInfo fInfo = new FileInfo(pathStr + MODEL_BACKUP_SBL_FILE_NAME);
                        if (fInfo.Exists == true)
                        {
                            // This is else case, so there definitely was an original standard.sbl
                            // and we need to restore from the backup created and then remove the backup.
                            fInfo.CopyTo(pathStr + MODEL_SBL_FILE_NAME, true);
                            fInfo.Delete();
                        }
                    }
                }


            }
            catch (Exception) { }
        }

        /// <summary>
        /// get the current path to the slb folder
        /// </summary>
        /// <returns>string to the slb folder</returns>
        public String GetPathToModelAttributesDirectory()
        {
            string pathStr = "";

            try
            {
                // The file names are added straight after this, so the path ends with a separator.
                // On failure the path is empty and the names resolve relative to the working
                // directory.
                pathStr = model.GetInfo().ModelPath + @"\attributes\";
            }
            catch (Exception)
            {
                pathStr = "";
            }
            return pathStr;
        }

        
        private void CreateBeamsForPluginInformation()
        {
            CoordinateSystem cs = new CoordinateSystem();

            Vector vecZ = cs.AxisX.Cross(cs.AxisY);
            cs.AxisX.Normalize(4000);
            cs.AxisY.Normalize(2000);
            vecZ.Normalize(1200);
            Model newModel = new Model();

            Point ptOriginX = new Point(cs.Origin + cs.AxisX);
            Point ptOriginY = new Point(cs.Origin + cs.AxisY);
            Point ptOriginZ = new Point(cs.Origin + vecZ);

            Tekla.Structures.Model.Beam BeamX = new Tekla.Structures.Model.Beam(cs.Origin, ptOriginX);
            BeamX.Profile.ProfileString = "HEM650";
            BeamX.Material.MaterialString = "S420";
            BeamX.Class = "SE";
            BeamX.SetUserProperty("BeamInformation", 1);
            BeamX.Insert();

            Tekla.Structures.Model.Beam BeamY = new Tekla.Structures.Model.Beam(cs.Origin, ptOriginY);
            BeamY.Profile.ProfileString = "HEM650";
            BeamY.Material.MaterialString = "S420";
            BeamY.Class = "TOP";
            BeamY.SetUserProperty("BeamInformation", 1);
            BeamY.Insert();

            Tekla.Structures.Model.Beam BeamZ = new Tekla.Structures.Model.Beam(cs.Origin, ptOriginZ);
            BeamZ.Profile.ProfileString = "HEM650";
            BeamZ.Material.MaterialString = "S420";
            BeamZ.Class = "POS";
            BeamZ.SetUserProperty("BeamInformation", 1);
            BeamZ.Insert();

            newModel.CommitChanges();
        }
    }
}
