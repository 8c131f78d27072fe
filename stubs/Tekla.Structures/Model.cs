// Stand-in for the CAD host's API, which cannot be had here: the open model, its work plane and
// its loads, kept in the folder that TEKLA_MODEL_PATH names. It is not the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>
    /// The open model. Its loads are the records of loads.txt in the model folder.
    /// </summary>
    public class Model
    {
        private WorkPlaneHandler workPlaneHandler = new WorkPlaneHandler();  //!< keeps the current work plane

        public ModelInfo GetInfo()
        {
            return new ModelInfo { ModelPath = HostFile.ModelPath };
        }

        public WorkPlaneHandler GetWorkPlaneHandler()
        {
            return workPlaneHandler;
        }

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector(this);
        }

        public bool CommitChanges()
        {
            return true;
        }
    }

    public class ModelInfo
    {
        public string ModelPath;  //!< folder of the model
    }

    /// <summary>
    /// A work plane: global, or local to a coordinate system.
    /// </summary>
    public class TransformationPlane
    {
        private CoordinateSystem coordinateSystem;  //!< the plane's system, in global coordinates

        public TransformationPlane() : this(new CoordinateSystem())
        {
        }

        public TransformationPlane(CoordinateSystem coordinateSystem)
        {
            this.coordinateSystem = coordinateSystem;
        }

        /// <summary>
        /// convert a global point into this plane's coordinates
        /// </summary>
        internal Point ToLocal(Point point)
        {
            Vector axisX = new Vector(coordinateSystem.AxisX);
            Vector axisY = new Vector(coordinateSystem.AxisY);
            axisX.Normalize();
            axisY.Normalize();
            Vector axisZ = axisX.Cross(axisY);
            Point offset = point - coordinateSystem.Origin;
            return new Point(Dot(offset, axisX), Dot(offset, axisY), Dot(offset, axisZ));
        }

        private static double Dot(Point first, Point second)
        {
            return first.X * second.X + first.Y * second.Y + first.Z * second.Z;
        }
    }

    public class WorkPlaneHandler
    {
        private TransformationPlane currentPlane = new TransformationPlane();  //!< the current work plane

        public TransformationPlane GetCurrentTransformationPlane()
        {
            return currentPlane;
        }

        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            currentPlane = plane;
            return true;
        }
    }

    public class ModelObjectSelector
    {
        private Model model;  //!< the model searched

        internal ModelObjectSelector(Model model)
        {
            this.model = model;
        }

        /// <summary>
        /// find the loads that have a position inside a box
        /// </summary>
        /// <param name="minPoint">smallest corner of the box, in the current plane</param>
        /// <param name="maxPoint">largest corner of the box, in the current plane</param>
        /// <returns>the loads found, with their positions in the current plane</returns>
        public ModelObjectEnumerator GetObjectsByBoundingBox(Point minPoint, Point maxPoint)
        {
            TransformationPlane plane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            List<ModelObject> found = new List<ModelObject>();
            foreach (ModelObject modelObject in HostFile.Read(Path.Combine(model.GetInfo().ModelPath, "loads.txt"), typeof(Model).Namespace))
            {
                List<Point> positions = new List<Point>();
                // Forces are vectors and stay as given; only the positions move into the plane.
                foreach (FieldInfo field in modelObject.GetType().GetFields())
                {
                    if (field.FieldType == typeof(Point))
                    {
                        positions.Add(plane.ToLocal((Point)field.GetValue(modelObject)));
                        field.SetValue(modelObject, positions.Last());
                    }
                }
                LoadUniform loadUniform = modelObject as LoadUniform;
                if (loadUniform != null)
                {
                    for (int index = 0; index < loadUniform.Polygon.Points.Count; index++)
                    {
                        positions.Add(plane.ToLocal((Point)loadUniform.Polygon.Points[index]));
                        loadUniform.Polygon.Points[index] = positions.Last();
                    }
                }
                if (positions.Any(p => p.X >= minPoint.X && p.Y >= minPoint.Y && p.Z >= minPoint.Z && p.X <= maxPoint.X && p.Y <= maxPoint.Y && p.Z <= maxPoint.Z))
                    found.Add(modelObject);
            }
            return new ModelObjectEnumerator(found);
        }
    }

    public class ModelObjectEnumerator : ObjectEnumerator<ModelObject>
    {
        internal ModelObjectEnumerator(IEnumerable<ModelObject> found) : base(found)
        {
        }
    }

    public class ModelObject
    {
        public bool Select()
        {
            return true;
        }
    }

    public class LoadGroup
    {
        public string GroupName = "";  //!< name of the load group
    }

    public class Load : ModelObject
    {
        public LoadGroup Group = new LoadGroup();  //!< group the load belongs to
    }

    /// <summary>
    /// A force P at one position, in N.
    /// </summary>
    public class LoadPoint : Load
    {
        public Point Position = new Point();
        public Vector P = new Vector();
    }

    /// <summary>
    /// A load from Position1 to Position2, P1 at the start and P2 at the end, in N/m.
    /// </summary>
    public class LoadLine : Load
    {
        public enum LineLoadFormEnum
        {
            LOAD_FORM_LINE_1,
            LOAD_FORM_LINE_2,
            LOAD_FORM_LINE_3,
            LOAD_FORM_LINE_4
        }

        public Point Position1 = new Point();
        public Point Position2 = new Point();
        public Vector P1 = new Vector();
        public Vector P2 = new Vector();
        public LineLoadFormEnum LoadForm = LineLoadFormEnum.LOAD_FORM_LINE_1;
    }

    /// <summary>
    /// A load P1 on the area that three corners give, in N/m2.
    /// </summary>
    public class LoadArea : Load
    {
        public Point Position1 = new Point();
        public Point Position2 = new Point();
        public Point Position3 = new Point();
        public Vector P1 = new Vector();
    }

    /// <summary>
    /// A load P1 on a polygon, in N/m2.
    /// </summary>
    public class LoadUniform : Load
    {
        public Polygon Polygon = new Polygon();
        public Vector P1 = new Vector();
    }

    public class Polygon
    {
        public ArrayList Points = new ArrayList();  //!< the corners, as Point
    }

    /// <summary>
    /// A beam; the stand-in keeps what it is given and nothing more.
    /// </summary>
    public class Beam : ModelObject
    {
        public Point StartPoint;
        public Point EndPoint;
        public Profile Profile = new Profile();
        public Material Material = new Material();
        public string Class;
        private Dictionary<string, int> userProperties = new Dictionary<string, int>();  //!< kept user properties

        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public bool SetUserProperty(string name, int value)
        {
            userProperties[name] = value;
            return true;
        }

        public bool Insert()
        {
            return true;
        }
    }

    public class Profile
    {
        public string ProfileString;
    }

    public class Material
    {
        public string MaterialString;
    }
}

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        /// <summary>
        /// show a text on the host's prompt line, which here is standard output
        /// </summary>
        public static void DisplayPrompt(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// tell whether a load's group is listed in the filter file of that name in the model's
        /// attributes folder; with no such file nothing matches
        /// </summary>
        public static bool ObjectMatchesToFilter(ModelObject modelObject, string filterName)
        {
            string fileName = Path.Combine(HostFile.ModelPath, "attributes", filterName);
            Load load = modelObject as Load;
            return load != null && File.Exists(fileName) && File.ReadAllLines(fileName).Any(line => line.Trim() == load.Group.GroupName);
        }
    }
}
