// Stand-in for the CAD host's API, which cannot be had here: the open drawing, kept in
// drawing.txt in the folder that TEKLA_MODEL_PATH names. It is not the host.
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    public class DrawingHandler
    {
        /// <summary>
        /// get the open drawing
        /// </summary>
        /// <returns>the drawing of drawing.txt, or null when there is no such file</returns>
        public Drawing GetActiveDrawing()
        {
            string fileName = Path.Combine(HostFile.ModelPath, "drawing.txt");
            return File.Exists(fileName) ? new Drawing(fileName) : null;
        }
    }

    /// <summary>
    /// A drawing: its View records, each followed by the records of the objects in that view.
    /// </summary>
    public class Drawing
    {
        private string fileName;                         //!< file the drawing is kept in
        private ContainerView sheet = new ContainerView();  //!< holds the views

        internal Drawing(string fileName)
        {
            this.fileName = fileName;
            View view = null;
            foreach (DrawingObject drawingObject in HostFile.Read(fileName, typeof(Drawing).Namespace))
            {
                if (drawingObject is View)
                {
                    view = (View)drawingObject;
                    sheet.views.Add(view);
                }
                else
                {
                    drawingObject.view = view;
                    view.objects.Add(drawingObject);
                }
            }
        }

        public ContainerView GetSheet()
        {
            return sheet;
        }

        /// <summary>
        /// write the views and their objects back to the drawing's file
        /// </summary>
        public bool CommitChanges()
        {
            List<string> lines = new List<string>();
            foreach (View view in sheet.views)
            {
                lines.Add(view.Describe());
                foreach (DrawingObject drawingObject in view.objects)
                    lines.Add(drawingObject.Describe());
            }
            File.WriteAllLines(fileName, lines);
            return true;
        }
    }

    public class ContainerView
    {
        internal List<View> views = new List<View>();  //!< the views of the sheet

        public DrawingObjectEnumerator GetAllViews()
        {
            return new DrawingObjectEnumerator(views);
        }
    }

    public class DrawingObjectEnumerator : ObjectEnumerator<DrawingObject>
    {
        internal DrawingObjectEnumerator(IEnumerable<DrawingObject> found) : base(found)
        {
        }
    }

    /// <summary>
    /// An object of a view, with string user properties.
    /// </summary>
    public class DrawingObject
    {
        internal View view;  //!< view the object belongs to
        internal Dictionary<string, string> userProperties = new Dictionary<string, string>();  //!< user properties by name

        public bool Insert()
        {
            view.objects.Add(this);
            return true;
        }

        public bool Delete()
        {
            return view.objects.Remove(this);
        }

        public bool Select()
        {
            // This always returns true and reads nothing back, unlike Tekla, whose Select reloads
            // the object's values from the drawing.
            return true;
        }

        /// <summary>
        /// set a user property; only an inserted object has them
        /// </summary>
        public bool SetUserProperty(string name, string value)
        {
            if (view == null || !view.objects.Contains(this))
                return false;
            userProperties[name] = value;
            return true;
        }

        /// <summary>
        /// get a user property; without it the value is left as it is
        /// </summary>
        public bool GetUserProperty(string name, ref string value)
        {
            string found;
            if (!userProperties.TryGetValue(name, out found))
                return false;
            value = found;
            return true;
        }

        /// <summary>
        /// the object as a record of the drawing's file
        /// </summary>
        internal string Describe()
        {
            List<string> fields = new List<string> { GetType().Name };
            HostFile.Dump(this, "", fields);
            foreach (KeyValuePair<string, string> userProperty in userProperties)
                fields.Add("userProperties." + userProperty.Key + "=" + userProperty.Value);
            return string.Join("\t", fields);
        }
    }

    /// <summary>
    /// A view: its coordinate system in the model, its restriction box in view coordinates and
    /// its scale.
    /// </summary>
    public class View : DrawingObject
    {
        public CoordinateSystem ViewCoordinateSystem = new CoordinateSystem();
        public AABB RestrictionBox = new AABB();
        public ViewAttributes Attributes = new ViewAttributes();
        internal List<DrawingObject> objects = new List<DrawingObject>();  //!< objects of the view

        internal View()
        {
        }

        public DrawingObjectEnumerator GetAllObjects()
        {
            return new DrawingObjectEnumerator(objects);
        }

        public class ViewAttributes
        {
            public double Scale = 1.0;
        }
    }

    /// <summary>
    /// Attributes that can be read from a file of property=value lines in the model's attributes
    /// folder, each property a field path such as Font.Height.
    /// </summary>
    public class FileAttributes
    {
        public string AttributeFile;  //!< name of the attribute file loaded

        public bool LoadAttributes(string name)
        {
            string fileName = Path.Combine(HostFile.ModelPath, "attributes", name ?? "");
            if (!File.Exists(fileName))
                return false;
            foreach (string line in File.ReadAllLines(fileName))
                HostFile.SetField(this, line);
            AttributeFile = name;
            return true;
        }
    }

    public class LineTypeAttributes
    {
        public DrawingColors Color = DrawingColors.Black;
        public LineTypes Type = LineTypes.SolidLine;
    }

    public class ArrowheadAttributes
    {
        public ArrowheadPositions ArrowPosition;
        public double Height;
        public double Width;
    }

    public class HatchAttributes
    {
        public string Name;
        public DrawingHatchColors Color;
        public double Angle;
        public double ScaleX = 1.0;
        public double ScaleY = 1.0;
    }

    public class FontAttributes
    {
        public string Name = "Arial";
        public DrawingColors Color = DrawingColors.Black;
        public double Height = 2.5;
    }

    public class Frame
    {
        public FrameTypes Type = FrameTypes.None;
    }

    public class PlacingDistance
    {
        public double MinimalDistance;
        public double SearchMargin;
    }

    public class PlacingAttributes
    {
        public bool IsFixed;
        public PlacingDistance PlacingDistance = new PlacingDistance();
    }

    public class PlacingType
    {
        public string Kind;  //!< how the object is placed
    }

    public static class PreferredTextPlacingTypes
    {
        public static PlacingType PointPlacingType()
        {
            return new PlacingType { Kind = "PointPlacing" };
        }

        public static PlacingType AlongLinePlacingType()
        {
            return new PlacingType { Kind = "AlongLinePlacing" };
        }
    }

    public static class PreferredSymbolPlacingTypes
    {
        public static PlacingType PointPlacingType()
        {
            return new PlacingType { Kind = "PointPlacing" };
        }
    }

    /// <summary>
    /// Places a text along the line between two points.
    /// </summary>
    public class AlongLinePlacing
    {
        public Point StartPoint;
        public Point EndPoint;

        internal AlongLinePlacing()
        {
        }

        public AlongLinePlacing(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }

    public class Line : DrawingObject
    {
        public Point StartPoint;
        public Point EndPoint;
        public LineAttributes Attributes = new LineAttributes();

        internal Line()
        {
        }

        public Line(View view, Point startPoint, Point endPoint)
        {
            this.view = view;
            StartPoint = new Point(startPoint);
            EndPoint = new Point(endPoint);
        }

        public class LineAttributes : FileAttributes
        {
            public LineTypeAttributes Line = new LineTypeAttributes();
            public ArrowheadAttributes Arrowhead = new ArrowheadAttributes();
        }
    }

    public class Polygon : DrawingObject
    {
        public PointList Points;
        public PolygonAttributes Attributes = new PolygonAttributes();

        internal Polygon()
        {
        }

        public Polygon(View view, PointList points)
        {
            this.view = view;
            Points = points;
        }

        public class PolygonAttributes : FileAttributes
        {
            public LineTypeAttributes Line = new LineTypeAttributes();
            public HatchAttributes Hatch = new HatchAttributes();
        }
    }

    public class Text : DrawingObject
    {
        public Point InsertionPoint;
        public string TextString;
        public AlongLinePlacing Placing;  //!< null for a text placed at its point
        public TextAttributes Attributes = new TextAttributes();

        internal Text()
        {
        }

        public Text(View view, Point insertionPoint, string textString, TextAttributes attributes) : this(view, insertionPoint, textString, null, attributes)
        {
        }

        public Text(View view, Point insertionPoint, string textString, AlongLinePlacing placing, TextAttributes attributes)
        {
            this.view = view;
            InsertionPoint = new Point(insertionPoint);
            TextString = textString;
            Placing = placing;
            Attributes = attributes;
        }

        public class TextAttributes : FileAttributes
        {
            public PlacingType PreferredPlacing = PreferredTextPlacingTypes.PointPlacingType();
            public PlacingAttributes PlacingAttributes = new PlacingAttributes();
            public FontAttributes Font = new FontAttributes();
            public Frame Frame = new Frame();
        }
    }

    public class SymbolInfo
    {
        public string SymbolFile;  //!< symbol file name
        public int SymbolIndex;    //!< number of the symbol in the file

        internal SymbolInfo()
        {
        }

        public SymbolInfo(string symbolFile, int symbolIndex)
        {
            SymbolFile = symbolFile;
            SymbolIndex = symbolIndex;
        }
    }

    public class Symbol : DrawingObject
    {
        public Point InsertionPoint;
        public SymbolInfo SymbolInfo;
        public SymbolAttributes Attributes = new SymbolAttributes();

        internal Symbol()
        {
        }

        public Symbol(View view, Point insertionPoint, SymbolInfo symbolInfo, SymbolAttributes attributes)
        {
            this.view = view;
            InsertionPoint = new Point(insertionPoint);
            SymbolInfo = symbolInfo;
            Attributes = attributes;
        }

        public class SymbolAttributes
        {
            public double Height;
            public DrawingColors Color = DrawingColors.Black;
            public PlacingType PreferredPlacing = PreferredSymbolPlacingTypes.PointPlacingType();
        }
    }

    public class PointList : List<Point>
    {
    }

    public enum DrawingColors
    {
        White,
        Black,
        Red,
        Green,
        Blue,
        Cyan,
        Yellow,
        Magenta,
        Brown,
        DarkGreen,
        DarkBlue,
        DarkCyan,
        Orange,
        Grey
    }

    public enum DrawingHatchColors
    {
        Yellow
    }

    public enum LineTypes
    {
        SolidLine
    }

    public enum ArrowheadPositions
    {
        Start
    }

    public enum FrameTypes
    {
        None
    }
}
