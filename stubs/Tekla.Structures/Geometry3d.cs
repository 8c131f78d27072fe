// Stand-in for the CAD host's API, which cannot be had here: the geometry types that the program
// calls. It is not the host.
using System;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>
    /// A point, in the coordinates of the current work plane.
    /// </summary>
    public class Point
    {
        public double X;  //!< x coordinate
        public double Y;  //!< y coordinate
        public double Z;  //!< z coordinate

        public Point()
        {
        }

        public Point(double x, double y, double z = 0.0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point) : this(point.X, point.Y, point.Z)
        {
        }

        public static Point operator +(Point first, Point second)
        {
            return new Point(first.X + second.X, first.Y + second.Y, first.Z + second.Z);
        }

        public static Point operator -(Point first, Point second)
        {
            return new Point(first.X - second.X, first.Y - second.Y, first.Z - second.Z);
        }
    }

    /// <summary>
    /// A direction with a length.
    /// </summary>
    public class Vector : Point
    {
        public Vector()
        {
        }

        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }

        public Vector(Point point) : base(point)
        {
        }

        /// <summary>
        /// scale the vector to length one
        /// </summary>
        public void Normalize()
        {
            Normalize(1.0);
        }

        /// <summary>
        /// scale the vector to the given length; a zero vector stays as it is
        /// </summary>
        /// <param name="length">new length of the vector</param>
        public void Normalize(double length)
        {
            double oldLength = Math.Sqrt(X * X + Y * Y + Z * Z);
            if (oldLength > 0.0)
            {
                X = X / oldLength * length;
                Y = Y / oldLength * length;
                Z = Z / oldLength * length;
            }
        }

        /// <summary>
        /// cross product of this vector and the other
        /// </summary>
        public Vector Cross(Vector other)
        {
            return new Vector(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        public static Vector operator *(Vector vector, double factor)
        {
            return new Vector(vector.X * factor, vector.Y * factor, vector.Z * factor);
        }
    }

    /// <summary>
    /// A coordinate system given by its origin and its X and Y axes, with Z = X x Y.
    /// </summary>
    public class CoordinateSystem
    {
        public Point Origin = new Point();             //!< origin, in global coordinates
        public Vector AxisX = new Vector(1, 0, 0);     //!< direction of X
        public Vector AxisY = new Vector(0, 1, 0);     //!< direction of Y
    }

    /// <summary>
    /// An axis aligned box.
    /// </summary>
    public class AABB
    {
        public Point MinPoint = new Point();  //!< corner with the smallest coordinates
        public Point MaxPoint = new Point();  //!< corner with the largest coordinates
    }

    public static class Distance
    {
        public static double PointToPoint(Point first, Point second)
        {
            Point difference = first - second;
            return Math.Sqrt(difference.X * difference.X + difference.Y * difference.Y + difference.Z * difference.Z);
        }
    }
}
